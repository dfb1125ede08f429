/*
 * Binding subclass that fixes the converter culture and a whole-number display format, for use in
 * markup in place of a plain Binding.
 */
namespace BridaRex.Utils
{
    using System.Security.Permissions;
    using System.Threading;
    using System.Windows.Data;
    using System.Windows;
    using System.Windows.Markup;

    [Localizability(LocalizationCategory.None, Modifiability = Modifiability.Modifiable, Readability = Readability.Unreadable)]
    [MarkupExtensionReturnType(typeof(object))]
    public class LocalizedBinding : Binding
    {
        public LocalizedBinding()
        {
            // Culture is captured from the constructing thread's UI culture; later culture changes
            // don't affect bindings already built.
            this.ConverterCulture = Thread.CurrentThread.CurrentUICulture;
            // Three sections: positives grouped without decimals (1234.6 shows as 1,235 in en-US),
            // negatives in parentheses without a sign (-5 shows as (5)), zero as 0.
            this.StringFormat = "{0:#,#.;(0);0}";
        }

        public LocalizedBinding(string path)
            : base(path)
        {
            this.ConverterCulture = Thread.CurrentThread.CurrentUICulture;
            this.StringFormat = "{0:#,#.;(0);0}";
        }
    }
}
