/*
 * Lets XAML give an ApplicationFontFamily as a string, and turns one back into a string.
 * ConvertFrom takes a base URI from the parser's IUriContext, replaces the product path
 * placeholder, and builds the family from the base URI and the text. ConvertTo returns the
 * family's Source when there is one. Otherwise it picks a name from FamilyNames by culture, then
 * parent culture, then the language-neutral entry, and finally from FamilyMaps.
 */
using System;
using System.Linq;
using BridaRex.Utils;
using System.ComponentModel;
using System.Windows.Media;

namespace ConsoleCommonWpfLib.Converters
{
    /// <summary>
    /// Adapter class to use ApplicationFontFamily in xaml source
    /// </summary>
    public class ApplicationFontFamilyTypeConverter : TypeConverter
    {
        /// <summary>
        /// Indicates if the conversion is possible from the type specified
        /// </summary>
        /// <param name="td">Context of xaml</param>
        /// <param name="t">Type to convert</param>
        /// <returns>True if the convertion is possible. False in other case</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext td, Type t)
        {
            return t == typeof(string);
        }

        /// <summary>
        /// The converter can convert TO fontFamily
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // With a descriptor context, string output is offered only when the instance being
            // converted has a non-empty Source. Without a context, string output is always
            // offered.
            if (destinationType == typeof(string))
            {
                if (context != null)
                {
                    ApplicationFontFamily fontApp = context.Instance as ApplicationFontFamily;
                    return (fontApp != null && fontApp.Source != null && fontApp.Source.Length > 0);
                }
                return true;
            }

            if (destinationType == typeof(ApplicationFontFamily))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// <see cref="TypeConverter.ConvertFrom"/>
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo cultureInfo, object o)
        {
            // Only exact string inputs are handled here; anything else goes to the base
            // TypeConverter. An empty string throws the standard convert-from exception.
            if ((o != null) && o.GetType() == typeof(string))
            {
                string tmpValue = o as string;
                if (tmpValue == null || tmpValue.Length == 0)
                {
                    throw GetConvertFromException(tmpValue);
                }

                Uri baseUri = null;
                if (context != null)
                {
                    System.Windows.Markup.IUriContext service = (System.Windows.Markup.IUriContext)context.GetService(typeof(System.Windows.Markup.IUriContext));
                    if (service != null)
                    {
                        if (service.BaseUri != (Uri)null)
                        {
                            baseUri = service.BaseUri;
                            if (!baseUri.IsAbsoluteUri)
                            {
                                baseUri = new Uri(System.IO.Packaging.PackUriHelper.Create(new Uri("application://")), baseUri);
                            }
                        }
                        else
                        {
                            baseUri = System.IO.Packaging.PackUriHelper.Create(new Uri("application://"));
                        }
                    }
                }

                //Replace [PRODUCT_PATH] automatically
                tmpValue = tmpValue.Replace("[PRODUCT_PATH]", ProductPaths.getProductPath());

                //Return the created object
                return new ApplicationFontFamily(baseUri, tmpValue);
            }
            return base.ConvertFrom(context, cultureInfo, o);
        }

        /// <summary>
        /// <see cref="TypeConverter.ConvertTo"/>
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Arguments are checked in this order, each throwing: a null value, a value that is
            // not an ApplicationFontFamily, then a null destination type.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            ApplicationFontFamily font = value as ApplicationFontFamily;
            if (font == null)
            {
                throw new ArgumentException("Unexspected value", "value");
            }

            if (null == destinationType)
            {
                throw new ArgumentNullException("destinationType");
            }

            if (destinationType == typeof(string))
            {
                // A non-null Source is returned as is, even when empty; the culture lookup below
                // runs only when Source is null.
                if (font.Source != null)
                {
                    return font.Source;
                }

                //  resolve culture as we need very specific language match to choose the right name
                string result = null;
                System.Globalization.CultureInfo parentCulture = null;
                if (culture != null)
                {
                    // The invariant culture counts as no culture, and a parent that is invariant
                    // or equal to the culture itself is dropped. For example, fr-CA tries fr next,
                    // while fr tries no parent.
                    if (culture.Equals(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        culture = null;
                    }
                    else
                    {
                        parentCulture = culture.Parent;
                        if (parentCulture != null
                            && (parentCulture.Equals(System.Globalization.CultureInfo.InvariantCulture)
                                || parentCulture == culture))
                        {
                            parentCulture = null;
                        }
                    }
                }

                System.Windows.Media.LanguageSpecificStringDictionary names = font.FamilyNames;

                // Lookup order is the exact culture tag, then the parent tag, then the
                // XmlLanguage.Empty entry. The empty branches only stop the chain at the first
                // TryGetValue that fills result.
                if (culture != null && names.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage(culture.IetfLanguageTag), out result))
                {

                }
                else if (parentCulture != null && names.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage(parentCulture.IetfLanguageTag), out result))
                {

                }
                else if (names.TryGetValue(System.Windows.Markup.XmlLanguage.Empty, out result))
                {

                }
                else
                {
                    // As a last resort, the first family map whose language maps to the same
                    // culture supplies the target. If nothing matches, including when culture was
                    // cleared to null, the method returns null.
                    foreach (System.Windows.Media.FontFamilyMap map in font.FamilyMaps)
                    {
                        if (map.Language.GetEquivalentCulture().Equals(culture))
                        {
                            result = map.Target;
                            break;
                        }
                    }
                }

                return result;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
