/*
 * Relays the proxy prompt's answer. The constructor keeps the Receptor of each
 * ProxyConfigInitMessage. Ok or Cancel sends ProxyConfigResponseMessage with that receptor, then
 * closes the window given as the command parameter. Until an init message arrives, the receptor is
 * null.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.ViewModel.Dialogs
{
    /// <summary>
    /// The proxy configuration prompt: opened by ProxyConfigInitMessage, answered Ok or Cancel
    /// with ProxyConfigResponseMessage to the init message's Receptor.
    /// </summary>
    public class ProxyConfigDialogViewModel : WinCommonCommandsViewModel
    {
        private object receptor = null;

        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public ProxyConfigDialogViewModel() : base(Messenger.Default)
        {
            MessengerInstance.Register<ProxyConfigInitMessage>(this, msg => receptor = msg.Receptor);
            OkCommand = new RelayCommand<Window>(w => Respond(ProxyConfigResponseMessage.ResponseTypes.Ok, w));
            CancelCommand = new RelayCommand<Window>(w => Respond(ProxyConfigResponseMessage.ResponseTypes.Cancel, w));
        }

        private void Respond(ProxyConfigResponseMessage.ResponseTypes response, Window window)
        {
            MessengerInstance.Send(new ProxyConfigResponseMessage() { Receptor = receptor, Response = response });
            // Sending comes before closing, so the answer is already out when the window goes. A
            // null window just skips the close.
            if (window != null) window.Close();
        }
    }
}
