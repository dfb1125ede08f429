/*
 * A FontFamily subclass whose constructors forward unchanged to the base class, tagged so values
 * are parsed through ApplicationFontFamilyTypeConverter.
 */
using ConsoleCommonWpfLib.Converters;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace BridaRex.Utils
{
    [TypeConverter(typeof(ApplicationFontFamilyTypeConverter))]
    public class ApplicationFontFamily : FontFamily
    {
        public ApplicationFontFamily() : base() { }
        public ApplicationFontFamily(string familyName) : base(familyName) { }
        public ApplicationFontFamily(Uri baseUri, string familyName) : base(baseUri, familyName) { }
    }
}
