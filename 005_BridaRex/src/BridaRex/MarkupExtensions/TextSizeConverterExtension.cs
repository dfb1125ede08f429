using System;
using BridaRex.Converters;
using BridaRex.Utils;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace BridaRex.MarkupExtensions
{
    /// <summary>
    /// MarkupExtension that defines the adapter to get the real str resource and change the text width APP_LANG_CONSOLE language
    /// </summary>
    public class TextSizeConverterExtension : MarkupExtension
    {
        #region Atributes

        /// <summary>
        /// Value of font size
        /// </summary>
        private double fontSizeValue = 4;

        /// <summary>
        /// Binding of the font size to the language
        /// </summary>
        private Binding myBinding = null;

        /// <summary>
        /// Store the value type: Undefined, resource or value
        /// </summary>
        private VALUE_TYPE valueType = VALUE_TYPE.UNDEFINED;

        /// <summary>
        /// Store a resource value
        /// </summary>
        private string _staticResourceValue;

        #endregion

        #region constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public TextSizeConverterExtension()
        {
        }

        /// <summary>
        /// Constructor that supports passing a staticResourceValue param
        /// </summary>
        /// <param name="staticResourceValue">Resource key or font size value</param>
        public TextSizeConverterExtension(string staticResourceValue)
        {
            _staticResourceValue = staticResourceValue;
        }

        #endregion

        #region public propeties

        /// <summary>
        /// Resource key or font size value
        /// </summary>
        [ConstructorArgument("staticResourceValue")]
        public string StaticResourceValue
        {
            get
            {
                return _staticResourceValue;
            }
            set
            {
                _staticResourceValue = value;
            }
        }

        /// <summary>
        /// Value type: Undefined, resource or value
        /// </summary>
        private enum VALUE_TYPE
        {
            /// <summary>
            /// Undefined
            /// </summary>
            UNDEFINED = 0,
            /// <summary>
            /// Resource
            /// </summary>
            RESOURCE,
            /// <summary>
            /// Value
            /// </summary>
            VALUE,
        }

        #endregion

        #region public methods

        /// <summary>
        /// <see cref="MarkupExtension.ProvideValue(IServiceProvider)"/>
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            //Creates a valid converter if needed
            //test to get a double: value for convertion. If no, get a resource
            if(valueType == VALUE_TYPE.UNDEFINED)
            {
                // Parsing happens only while the type is UNDEFINED, so the result is cached for
                // later ProvideValue calls on this instance.
                try
                {
                    // Invariant culture with only AllowDecimalPoint, so "12.5" is a value. "-1",
                    // "1,000", " 12" and "1e2" all fail and are treated as resource keys. A failed
                    // parse sets fontSizeValue to 0, but it is only read for VALUE.
                    bool resultParse = double.TryParse(_staticResourceValue, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out fontSizeValue);
                    if (!resultParse)
                    {
                        // A null or empty argument leaves the type UNDEFINED, so no binding is set
                        // and the default size 4 is returned.
                        if ((_staticResourceValue != null) && _staticResourceValue.Length > 0)
                            valueType = VALUE_TYPE.RESOURCE;
                    }
                    else
                    {
                        valueType = VALUE_TYPE.VALUE;
                    }
                }
                catch (System.Exception)
                {
                    Utils.Logger.GetLogger().TraceMessage("MARKUP_EXTENSIONS", Logger.LogLevel.Critical, "Error parsing value", _staticResourceValue.ToString());
                } 
            }

            // Call default. This converts the target to a IProvideValueTarget. 
            System.Windows.Markup.IProvideValueTarget target = serviceProvider.GetService(typeof(System.Windows.Markup.IProvideValueTarget)) as System.Windows.Markup.IProvideValueTarget;

            // If the targetObject is actually a DependencyObject the MarkupExtension was called in XAML. 
            if (target.TargetObject is System.Windows.DependencyObject)
            {
                object targetObject = target.TargetObject;
                object targetProperty = target.TargetProperty;
                // Default size used when the resource is missing or is not a double.
                double resourceValue = 4;

                if (valueType != VALUE_TYPE.UNDEFINED)
                {

                    // A DependencyObject that is not a FrameworkElement gets no binding here.
                    if (targetObject is System.Windows.FrameworkElement)
                    {
                        System.Windows.FrameworkElement configElement = targetObject as System.Windows.FrameworkElement;

                        if (valueType == VALUE_TYPE.RESOURCE)
                        {
                            object resource = configElement.TryFindResource(_staticResourceValue);
                            // Only a boxed double is accepted. An int or string resource leaves
                            // the default of 4.
                            if ((resource is double))
                                resourceValue = (double)resource;
                        }
                        else resourceValue = fontSizeValue;

                        //Creates the converter
                        if (myBinding == null)
                        {
                            // Built once per extension instance, so the base size captured here is
                            // the one the converter keeps for every later target.
                            myBinding = new Binding();
                            // OneWay from LangData.LangId, so the size is recomputed whenever the
                            // language changes.
                            myBinding.Source = GlobalDataModel.Instance.LangData;
                            myBinding.Path = new System.Windows.PropertyPath("LangId");
                            myBinding.Mode = BindingMode.OneWay;
                            myBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                            myBinding.Converter = new TextSizeConverter(serviceProvider, resourceValue);
                            // The binding is also applied to the element's FontSize directly,
                            // whatever property the markup targets.
                            configElement.SetBinding(Control.FontSizeProperty, myBinding);
                        }
                    }
                }

                if (myBinding != null)
                    return myBinding.ProvideValue(serviceProvider);

                return resourceValue;
            }

            // Returning the extension itself when the target is not a DependencyObject, as inside
            // templates, lets WPF evaluate it again on each real element.
            return this;
        }
        #endregion
    }

}
