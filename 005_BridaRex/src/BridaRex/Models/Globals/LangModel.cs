/*
 * Tracks the product language as a three-letter id in LangId and raises change notification when
 * it changes. InitializeEx reads the id from an install registry key. When that value is missing
 * or empty, it falls back to the current culture's three-letter ISO name. It then subscribes a
 * GenericListener to "ChangeProductLang", so each notification re-reads the registry. FinalizeEx
 * removes that subscription, so it pairs with InitializeEx.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NdkCoreApiLib;
using System.Windows.Threading;
using Microsoft.Win32;
using PSCCGUIUtilsLib;
using BridaRex;
using System.Security.Cryptography;
using BridaRex.Utils;
using System.Globalization;
using BridaRex.Models.Listeners;

namespace BridaRex.Models.Globals {
    public class LangModel : ModelBase {

        /// <summary>
        /// Language id that WhiteMarkModel uses for the fallback set of branded strings.
        /// </summary>
        public static string DefaultLangId = "eng";

        private GenericListener changeLanglistener = new GenericListener();
        #region Variables
        private String langId = "";
        #endregion

        public LangModel() {

        }

        #region Virtual Methods
        public override void InitializeEx() {
            base.InitializeEx();
            LangId = getLanguage();

            if (LangId == null || LangId.Length == 0)
                LangId = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;
                
            changeLanglistener.NotifCallback += (NotificationChangeLanguage);

            SubscribeTochangeLanguage();

        }

        /// <summary>
        /// Chooses the 64- or 32-bit install key by OS bitness. It returns "" when the key is
        /// absent, and null when the value is missing or not a string.
        /// </summary>
        public String getLanguage() {
            RegistryKey rk = null;
            String val = "";
            if (System.Environment.Is64BitOperatingSystem)
                rk = Registry.LocalMachine.OpenSubKey(BridaRex.Utils.RegistryKeys.InstalationPath64);
            else
                rk = Registry.LocalMachine.OpenSubKey(BridaRex.Utils.RegistryKeys.InstalationPath32);

            if (rk != null) {
                val = rk.GetValue(BridaRex.Utils.RegistryKeys.Language) as string;
                rk.Close();
            }
            return val;
        }

        public override void FinalizeEx() {
            UnsubscribeTochangeLanguage();

        }
        #endregion

        #region Properties
        public String LangId {
            get { return langId; }
            set {Set(()=>LangId, ref langId, value); }
        }
        #endregion

        private void SubscribeTochangeLanguage() {
            SubscriptorUtils.registerSuscription("ChangeProductLang", changeLanglistener);
        }

        private void UnsubscribeTochangeLanguage() {
            SubscriptorUtils.unRegisterSuscription("ChangeProductLang", changeLanglistener);
        }

        public void NotificationChangeLanguage(INDKEvent ndkEvent) {
            LangId = getLanguage();
        }
    }
}
