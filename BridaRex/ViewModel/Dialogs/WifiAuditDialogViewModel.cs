using GalaSoft.MvvmLight.Messaging;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.ViewModel.Dialogs
{
    /// <summary>
    /// The Wi-Fi audit dialog: the network (SSID) and whether the cached audit is shown, as
    /// WifiAuditInitMessage gives them.
    /// </summary>
    public class WifiAuditDialogViewModel : WinCommonCommandsViewModel
    {
        private string ssid = string.Empty;
        private bool cached = false;

        public string SSID
        {
            get { return ssid; }
            set { Set(() => SSID, ref ssid, value); }
        }

        public bool Cached
        {
            get { return cached; }
            set { Set(() => Cached, ref cached, value); }
        }

        public WifiAuditDialogViewModel() : base(Messenger.Default)
        {
            MessengerInstance.Register<WifiAuditInitMessage>(this, msg => { SSID = msg.SSID; Cached = msg.Cached; });
        }
    }
}
