using System;
using System.Linq;
using BridaRex.Utils;
using System.Xml;
using System.Windows.Media;
using System.IO;
using BridaRex.Models.Listeners;
using NdkCoreApiLib;
using ALNEROApiLib;
using PSCCGUIUtilsLib;
using System.Xml.Schema;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BridaRex.Models {
    public class WhiteMarkModel : ModelBase {
        /// <summary>
        /// The property name raised once the branding has been reloaded.
        /// </summary>
        public const string WhiteMarkRefreshed = "WhiteMarkRefreshed";

        #region Variables
        private DictionaryEx<string, Brush> colors = new DictionaryEx<string, Brush>();
        private DictionaryEx<string, string> strings = new DictionaryEx<string, string>();
        private DictionaryEx<string, double> opacities = new DictionaryEx<string, double>();
        private DictionaryEx<string, string> translationSubs = null;
        private DrawingImage images;
        private DictionaryEx<string, Object> imagesCache = new DictionaryEx<string, Object>();
        #endregion

        private GenericListener changeProductlistener = new GenericListener();

        public WhiteMarkModel() {
            
        }

        private  void ChangeProductlistener_NotifCallback(INDKEvent data)
        {
            resetCache();
            InternalLoadXmlData(null);
        }

        #region Virtual Methods
        public override void InitializeEx()
        {
            changeProductlistener.NotifCallback += ChangeProductlistener_NotifCallback;
         
            SubscriptorUtils.registerSuscription("WhiteLabel", changeProductlistener);

            InternalLoadXmlData(null);

            GlobalDataModel.Instance.LangData.PropertyChanged += PropertyChangedEventLang;

            RaisePropertyChanged("Images");
        }

        public override void FinalizeEx() {
            changeProductlistener.NotifCallback -= ChangeProductlistener_NotifCallback;

            GlobalDataModel.Instance.LangData.PropertyChanged -= PropertyChangedEventLang;

            SubscriptorUtils.unRegisterSuscription("WhiteLabel", changeProductlistener);
        }
        #endregion

        #region Variables
        private int whiteMarkRefreshVersion = 0;
        public int WhiteMarkRefreshVersion {
            get { return whiteMarkRefreshVersion; }
            private set {  Set(() => WhiteMarkRefreshVersion, ref whiteMarkRefreshVersion, value); }
        }

        #endregion

        #region Properties

        public DictionaryEx<string, Brush> Colors {
            get { return colors; }
            set {Set(() => Colors, ref colors, value); }
        }
        public DictionaryEx<string, string> Strings {
            get { return strings; }
            set {Set(() => Strings, ref strings, value); }
        }

        public DictionaryEx< string, double> Opacities {            
            get { return opacities; }
            set {Set(() => Opacities, ref opacities, value); }
        }

        public DictionaryEx<string, string> TranslationSubs {
            get { return translationSubs; }
            set {Set(() => TranslationSubs, ref translationSubs, value); }
        }

        public DrawingImage Images {
            get { return images; }
            set { Set(() => Images, ref images, value); }
        }
        public string WhitemarkVersion { get; set; } = "";
        public bool IsWhiteMarkSupported { get; set; } = false;

        #endregion

        public void AddImageToCache(string key,Object image) {
            imagesCache.Add(key,image);
        }

        public Object GetImageFromCache(string key) {
            if (imagesCache.ContainsKey(key))
                return imagesCache[key];
            return null;
        }
        private void resetCache() {
            imagesCache.Clear();
            RaisePropertyChanged("Images");
        }
        private void PropertyChangedEventLang(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            InternalLoadXmlData(null);
        }



        private void InternalLoadXmlData(string productId ) {
            try {
                Stream productInfoStream = null;

                var  _ndkProxy=NDKProxy.getInstance("BridaRex.dat", true);
                var ptrConsole=_ndkProxy.getObject("PSCCGUIUtils.Console") as ICCGUIConsole;
                if (ptrConsole!=null) {
                    byte[] bufferProductInfo = null;
                    COMUtils.CallMethod(() => {
                        bufferProductInfo = ptrConsole.GetWhiteMarkContent(productId, 0u) as byte[];
                    }, false);
                    if (bufferProductInfo != null) {
                        productInfoStream  = new MemoryStream(bufferProductInfo);
                    }
                }



                if (productInfoStream == null||AESCrypt.GetAESCrypt().IsEncrypted(productInfoStream))
                {
                    productInfoStream?.Close();
#if !NOENCRYPTION
                    AESCrypt a = AESCrypt.GetAESCrypt();
                    string configPath = ProductPaths.getConfigPath(productId);

                    productInfoStream = a.GetDecryptedFileStream(configPath);
#endif
                }
                using (productInfoStream) {
                    using (XmlReader reader = XmlReader.Create(productInfoStream)) {
                        if (reader.ReadToFollowing("version")) {
                            WhitemarkVersion = reader.ReadString();
                            Logger.GetLogger().TraceMessage("WHITEMARK_AREA", Logger.LogLevel.Verbose, "Whitemark version: {0} ", WhitemarkVersion);

                            if (!string.IsNullOrWhiteSpace(WhitemarkVersion)) {
                                System.Version requiredVersion = new System.Version(WhitemarkVersion);
                                IsWhiteMarkSupported = requiredVersion.Major >= 2; // affter 2.0 version ,need White Mark support.
                            }
                        }
                        DictionaryEx<string,Brush> tempColors = new DictionaryEx<string, Brush>();
                        if (reader.ReadToFollowing("color")) {
                            do {
                                string name = reader.GetAttribute("name");
                                string type = reader.GetAttribute("type");
                                string color = reader.GetAttribute("value");
                                if (color.Contains("#"))
                                    tempColors.Add(name, new BrushConverter().ConvertFromString(color) as SolidColorBrush);
                                else {
                                    tempColors.Add(name, new BrushConverter().ConvertFromString("#" + Convert.ToInt32(color).ToString("X06")) as SolidColorBrush);
                                }
                            } while (reader.ReadToNextSibling("color"));
                        }

                        Colors = tempColors;

                        DictionaryEx<string, double> tempOpacities  = new DictionaryEx<string, double>();
                        if (reader.ReadToFollowing("opacity")) {
                            do {
                                string name = reader.GetAttribute("name");
                                string type = reader.GetAttribute("type");
                                string value = reader.GetAttribute("value");
                                System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo {
                                    CurrencyDecimalSeparator =","
                                };
                                tempOpacities.Add(name,(double.Parse(value, System.Globalization.NumberStyles.Currency, provider))) ;
                            } while (reader.ReadToNextSibling("opacity"));
                        }

                        Opacities = tempOpacities;

                        DictionaryEx<string, string> tempStrings =new DictionaryEx<string, string>();
                        DictionaryEx<string, string> tempStringsDefault = new DictionaryEx<string, string>();
                        //Look for String
                        if (reader.ReadToFollowing("strings")) {
                            XmlReader stringsReader = reader.ReadSubtree();
                            while (stringsReader.ReadToFollowing("language")) {
                                stringsReader.MoveToFirstAttribute();


                                string lang = stringsReader.GetAttribute("name");
                                if (lang == Globals.LangModel.DefaultLangId) {
                                    stringsReader.ReadToFollowing("property");
                                    do {
                                        string name = reader.GetAttribute("name");
                                        string type = reader.GetAttribute("type");
                                        string value = reader.GetAttribute("value");
                                        tempStringsDefault.Add(name, value);
                                    } while (stringsReader.ReadToNextSibling("property"));
                                } else if (lang == GlobalDataModel.Instance.LangData.LangId) {
                                    stringsReader.ReadToFollowing("property");
                                    do {
                                        string name = stringsReader.GetAttribute("name");
                                        string type = stringsReader.GetAttribute("type");
                                        string value = stringsReader.GetAttribute("value");
                                        tempStrings[name] = value;
                                    } while (stringsReader.ReadToNextSibling("property"));
                                }
                                foreach (var item in tempStringsDefault) {
                                    if (!tempStrings.ContainsKey(item.Key))
                                        tempStrings.Add(item.Key, item.Value);
                                }
                                    
                            }
                        }
                        Strings=tempStrings;
                        
                        DictionaryEx<string, string> tempSubs = null;
                        if (reader.ReadToFollowing("translationSubs")) {
                            tempSubs = new DictionaryEx<string, string>();
                            while (reader.ReadToFollowing("translation")) {
                                string minTranslation = null;
                                string subTranslation = null;
                                var translation = reader.ReadSubtree();
                                if (translation.ReadToFollowing("native")) {
                                    minTranslation = translation.ReadElementContentAsString();
                                }
                                if (translation.ReadToFollowing("nativeSub")) {
                                    subTranslation = translation.ReadElementContentAsString();
                                }
                                if (!string.IsNullOrWhiteSpace(minTranslation) && subTranslation!=null)
                                    tempSubs[minTranslation] = subTranslation;
                            }
                        }
                        TranslationSubs = tempSubs;


                    }
                }
                WhiteMarkRefreshVersion++;
                RaisePropertyChanged("WhiteMarkRefreshed");
            }
            catch (Exception e) {
                Logger.GetLogger().TraceMessage("WHITEMARK_AREA", Logger.LogLevel.Critical, "Error parsing whitemark catalog: {0} ", e.ToString());
            }
            
        }
    }
}
