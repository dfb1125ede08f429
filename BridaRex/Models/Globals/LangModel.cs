/*
 * Keeps the product language identifier. It reads a value under the installation key in the local
 * machine registry, and falls back to the current culture's three-letter ISO name when that value
 * is empty or null. InitializeEx sets the first value and registers for "ChangeProductLang", whose
 * callback re-reads the registry. FinalizeEx removes that registration.
 */
using BridaRex.Models.Listeners;
using BridaRex.Utils;
using System;
using System.Globalization;
using Microsoft.Win32;

namespace BridaRex.Models.Globals
{
    public class LangModel : ModelBase
    {
        public static string DefaultLangId = "eng";

        private GenericListener changeLanglistener = new GenericListener();

        private string langId = "";

        public LangModel() : base()
        {
        }

        public override void InitializeEx()
        {
            base.InitializeEx();
            LangId = getLanguage();
            if ((this.LangId == null) || (this.LangId.Length == 0))
            {
                this.LangId = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;
            }
            changeLanglistener.NotifCallback += NotificationChangeLanguage;
            SubscribeTochangeLanguage();
        }

        public string getLanguage()
        {
            RegistryKey localKey = null;
            string iStr = "";
            // Chooses the 64-bit or 32-bit installation path by operating system bitness. If the
            // key cannot be opened, an empty string is returned.
            if (Environment.Is64BitOperatingSystem)
            {
                localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64);
            }
            else
            {
                localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32);
            }

            if (localKey != null)
            {
                // The as cast yields null when the value is absent or not a string, so callers see
                // either null or empty for a missing language.
                iStr = localKey.GetValue(RegistryKeys.Language) as string;
                localKey.Close();
            }

            return iStr;
        }

        public override void FinalizeEx()
        {
            UnsubscribeTochangeLanguage();
        }

        public string LangId
        {
            get
            {
                return langId;
            }
            set
            {
                Set(() => LangId, ref langId, value);
            }
        }
        private void SubscribeTochangeLanguage()
        {
            SubscriptorUtils.registerSuscription("ChangeProductLang", changeLanglistener);
        }
        private void UnsubscribeTochangeLanguage()
        {
            SubscriptorUtils.unRegisterSuscription("ChangeProductLang", changeLanglistener);
        }

        public void NotificationChangeLanguage(NdkCoreApiLib.INDKEvent ndkEvent)
        {
            // No culture fallback is applied here, so a missing registry value leaves LangId null
            // or empty.
            LangId = getLanguage();
        }
    }
}
