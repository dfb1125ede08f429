/*
 * Supplies a font size from XAML that rescales itself per language and font family. ProvideValue
 * classifies its argument once as a plain number or a resource key, resolves the base size on the
 * target element, then binds the element's FontSize to GlobalDataModel.Instance.LangData.LangId
 * through the nested LangDetectConverter. Each LangId change makes that converter multiply the
 * base size by scale-factor resources named after the element's font family and the current
 * language.
 */
using BridaRex.Utils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace BridaRex.MarkupExtensions
{
    public class TextSizeConverterExtension : MarkupExtension
    {
        /// <summary>
        /// Either an invariant-culture number or the key of a double resource.
        /// </summary>
        private string _staticResourceValue;

        [ConstructorArgument("staticResourceValue")] public string StaticResourceValue
        {
            get { return _staticResourceValue; } 
            set { _staticResourceValue = value; }
        }

        /// <summary>
        /// UNDEFINED means not yet classified, or the argument was null or empty.
        /// </summary>
        private enum VALUE_TYPE
        {
            UNDEFINED,
            RESOURCE,
            VALUE
        }
        
        // Valor por defecto
        double fontSizeValue = 4.0;
        /// <summary>
        /// Created on the first FrameworkElement target and reused afterwards, so later targets
        /// keep the first element's converter and base size.
        /// </summary>
        Binding myBinding = null;

        VALUE_TYPE valueType = VALUE_TYPE.UNDEFINED;

        public TextSizeConverterExtension() : base()
        {
 
        }

        public TextSizeConverterExtension(string staticResourceValue) : this()
        {
            _staticResourceValue = staticResourceValue;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Classification runs only while UNDEFINED, so a null or empty argument is retried on
            // every call.
            if (valueType == VALUE_TYPE.UNDEFINED)
            {
                try
                {
                    // AllowDecimalPoint alone accepts digits with an optional point: "12.5" gives
                    // VALUE 12.5, while "-3" or "1,000" fail and become resource keys; a failed
                    // parse leaves fontSizeValue at 0.
                    bool isNumber = Double.TryParse(_staticResourceValue, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out fontSizeValue);
                    if (!isNumber)
                    {
                        if (_staticResourceValue != null && _staticResourceValue.Length > 0)
                            valueType = VALUE_TYPE.RESOURCE;
                    }
                    else
                    {
                        valueType = VALUE_TYPE.VALUE;
                    }
                }
                catch (Exception)
                {
                    Logger.GetLogger().TraceMessage("MARKUP_EXTENSIONS", Logger.LogLevel.Critical, "Error parsing value", _staticResourceValue.ToString());
                }
            }

            IProvideValueTarget targetProvider = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

            // A target that is not a DependencyObject gets the extension itself back.
            if (targetProvider.TargetObject is DependencyObject)
            {
                object targetObject = targetProvider.TargetObject;
                object targetProperty = targetProvider.TargetProperty;
                double fontSize = 4.0;

                if (valueType != VALUE_TYPE.UNDEFINED)
                {
                    if (targetObject is FrameworkElement)
                    {
                        FrameworkElement fe = targetObject as FrameworkElement;

                        if (valueType == VALUE_TYPE.RESOURCE)
                        {
                            object localFontSize = fe.TryFindResource(_staticResourceValue);
                            if (localFontSize is double)
                                fontSize = (double)localFontSize;
                        } else 
                            fontSize = fontSizeValue;
                        
                        // SetBinding attaches to Control.FontSizeProperty whatever property the
                        // markup targets.
                        if (myBinding == null)
                        {
                            myBinding = new System.Windows.Data.Binding();
                            myBinding.Source = GlobalDataModel.Instance.LangData;
                            myBinding.Path = new PropertyPath("LangId");
                            myBinding.Mode = BindingMode.OneWay;
                            myBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                            myBinding.Converter = new LangDetectConverter(serviceProvider, fontSize);
                            fe.SetBinding(System.Windows.Controls.Control.FontSizeProperty, myBinding);
                        }
                    }
                }
                if (myBinding != null)
                    return myBinding.ProvideValue(serviceProvider);
                else
                    return fontSize;
            } else 
                return this;
        }

        /// <summary>
        /// Ignores the incoming LangId and rescales the captured base size for the captured target
        /// element.
        /// </summary>
        private class LangDetectConverter : IValueConverter
        {
            object _targetObject;
            object _targetProperty;
            double valueToConvert;
            //Hash de cache con los sufijos usados:
            static DictionaryEx<string, double> cacheScale = new DictionaryEx<string, double>();
            /// <summary>
            /// Language seen on the previous Convert call, shared by all instances; a change
            /// empties the shared factor cache.
            /// </summary>
            static string oldLang = "";


            public LangDetectConverter(IServiceProvider serviceProvider, double value)
            {
                // Without an IProvideValueTarget service both fields stay null, and Convert
                // reaches its catch block and returns the unscaled size.
                IProvideValueTarget targetProvider = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
                if (targetProvider != null)
                {
                    _targetObject = targetProvider.TargetObject;
                    _targetProperty = targetProvider.TargetProperty;
                }
                this.valueToConvert = value;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                
                double convertedValue = valueToConvert;

                try
                {
                    //Check reset:
                    if (oldLang != GlobalDataModel.Instance.LangData.LangId)
                    {
                        oldLang = GlobalDataModel.Instance.LangData.LangId;
                        cacheScale.Clear();
                    }

                    // Reflection accepts any target type with a FontFamily property; a type
                    // without one throws and is logged below.
                    object fontFamily = _targetObject.GetType().GetProperty("FontFamily").GetValue(_targetObject, null);
                    FrameworkElement fe = _targetObject as FrameworkElement;
                    if (fontFamily != null)
                    {
                        // Keys drop only spaces: family "My Font" under LangId "FR" gives
                        // FontMyFontScaleFactor and FontFRScaleFactor. The static cache is shared
                        // by all converters, so a factor found through one element's resources
                        // serves every element until the language changes.
                        string currentFontSuffix = "Font" + fontFamily.ToString().Replace(" ", "") + "ScaleFactor";      //FontSegoeUIScaleFactor
                        string currentLangSuffix = "Font" + oldLang + "ScaleFactor";                                    //FontESScaleFactor

                        //Prioridad font:
                        if (cacheScale.ContainsKey(currentFontSuffix))
                        {
                            // Font factor applies before the language factor: base 12, font factor
                            // 1.25 and language factor 0.8 give 12 × 1.25 × 0.8 = 12.
                            convertedValue = convertedValue * cacheScale[currentFontSuffix];
                        }
                        else if (fe != null)
                        {
                            object localFontSize = fe.TryFindResource(currentFontSuffix);
                            // Only positive double resources are applied and cached; a missing one
                            // is looked up again on each call.
                            if (localFontSize is double && (double)localFontSize > 0)
                            {
                                convertedValue = convertedValue * (double)localFontSize;
                                cacheScale[currentFontSuffix] = (double)localFontSize;
                            }
                        }

                        //Después lang:
                        if (cacheScale.ContainsKey(currentLangSuffix))
                        {
                            convertedValue = convertedValue * cacheScale[currentLangSuffix];
                        }
                        else if(fe != null)
                        {
                            object localFontSize = fe.TryFindResource(currentLangSuffix);
                            if (localFontSize is double && (double)localFontSize > 0)
                            {
                                convertedValue = convertedValue * (double)localFontSize;
                                cacheScale[currentLangSuffix] = (double)localFontSize;
                            }
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    Logger.GetLogger().TraceMessage("MARKUP_EXTENSIONS", Logger.LogLevel.Critical, "Error getting family from component. Error {0}", ex.ToString());
                }

                return convertedValue;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }
        }
    }
}
