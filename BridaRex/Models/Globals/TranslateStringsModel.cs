/*
 * Translates text through the console COM object and caches the results in a static dictionary
 * shared by all instances. InitializeEx subscribes to the language data, so any property change on
 * it clears the cache and raises a change for TranslateString, which makes bound text re-read
 * after a language switch.
 */
using System;
using System.ComponentModel;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using BridaRex.Utils;

namespace BridaRex.Models.Globals
{
    public class TranslateStringsModel : ModelBase
    {
        private static NDKProxy ndk = null;
        private string translateString = "";
        private static DictionaryEx<string, string> cacheStrings = new DictionaryEx<string, string>();

        public TranslateStringsModel()
        {
        }

        public override void InitializeEx()
        {
            GlobalDataModel.Instance.LangData.PropertyChanged += new PropertyChangedEventHandler(PropertyChangedEventLang);
        }

        public string Translate(string stringToTranslate)
        {
            // A cache hit returns without any COM call; for example, the same text translated
            // twice reaches TranslateText once until the language changes.
            if((cacheStrings.Count > 0) && (cacheStrings.ContainsKey(stringToTranslate)))
            {
                return cacheStrings[stringToTranslate];
            }            
            else
            {
                if (ndk == null)
                {
                    ndk = NDKProxy.getInstance("PSUAConsole.dat");
                }
                string ret = stringToTranslate;
                // The console object is fetched on every cache miss; if it is missing, the input
                // is returned unchanged and nothing is cached.
                ICCGUIConsole consoleUtils = ndk.getObject("PSCCGUIUtils.Console") as ICCGUIConsole;
                if (consoleUtils != null)
                {
                    int e = COMUtils.CallMethod(() => { ret = consoleUtils.TranslateText(stringToTranslate); });
                    if (COMUtils.FAILED(e))
                    {
                        Logger.GetLogger().TraceMessage(Logger.CONSOLE_AREAS.CONVERTERS_AREA, Logger.LogLevel.Error, "Error translating text {0}. Error {1}", stringToTranslate, e);
                    }
                    else
                    {
                        // Only successful results are cached, so a text that failed is tried again
                        // on its next request.
                        cacheStrings.Add(stringToTranslate, ret);
                    }
                }
                return ret;
            }

        }
        public string TranslateString
        {
            get { return translateString; }
            set
            {
                Set(() => TranslateString, ref translateString, value);
            }
        }
        private void PropertyChangedEventLang(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            cacheStrings.Clear();
            RaisePropertyChanged("TranslateString");
        }

    }
}
