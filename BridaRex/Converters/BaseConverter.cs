/*
 * Lets a subclass serve directly as a XAML markup extension by returning itself.
 */
using System;
using System.Windows.Markup;

namespace BridaRex.Converters
{
    public abstract class BaseConverter : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
