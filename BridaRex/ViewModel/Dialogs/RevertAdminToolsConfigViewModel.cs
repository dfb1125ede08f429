/*
 * Asks when to revert the admin tools configuration and reports the choice back. The init message
 * handler keeps the object the revert applies to and whether Cancel is shown. Accept sends the
 * selected item of Responses and Cancel sends CANCEL, both in a ReverTimerDialogResponseMessage
 * built on that object. The window passed as the command parameter is then closed, after the
 * response has been sent.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.ViewModel.Dialogs
{
    /// <summary>
    /// When to revert the admin tools configuration: now or after a delay, or cancel. Opened by
    /// ReverTimerDialogInitMessage; the choice goes back in ReverTimerDialogResponseMessage,
    /// whose Sender is the init message's Instance (the object the revert applies to).
    /// </summary>
    public class RevertAdminToolsConfigViewModel : WinCommonCommandsViewModel
    {
        private object instance = null;
        private bool showCancel = true;
        /// <summary>
        /// REVERT_NOW is preselected and is also the first entry of Responses, so Accept with no
        /// other selection answers revert now.
        /// </summary>
        private ReverTimerDialogResponseMessage.ResponseType selectedResponse = ReverTimerDialogResponseMessage.ResponseType.REVERT_NOW;

        public ICommand AcceptCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// The choices are offered in this order. CANCEL is left out because it has its own
        /// command.
        /// </summary>
        public List<ReverTimerDialogResponseMessage.ResponseType> Responses { get; } = new List<ReverTimerDialogResponseMessage.ResponseType>
        {
            ReverTimerDialogResponseMessage.ResponseType.REVERT_NOW,
            ReverTimerDialogResponseMessage.ResponseType.REVERT_AFTER_1_HOUR,
            ReverTimerDialogResponseMessage.ResponseType.REVERT_AFTER_4_HOURS,
            ReverTimerDialogResponseMessage.ResponseType.REVERT_AFTER_8_HOURS,
            ReverTimerDialogResponseMessage.ResponseType.REVERT_AFTER_24_HOURS
        };

        public ReverTimerDialogResponseMessage.ResponseType SelectedResponse
        {
            get { return selectedResponse; }
            set { Set(() => SelectedResponse, ref selectedResponse, value); }
        }

        public bool ShowCancel
        {
            get { return showCancel; }
            set { Set(() => ShowCancel, ref showCancel, value); }
        }

        public RevertAdminToolsConfigViewModel() : base(Messenger.Default)
        {
            // Each init message replaces the stored instance and the Cancel visibility, so the
            // last one received before a command is the one answered.
            MessengerInstance.Register<ReverTimerDialogInitMessage>(this, msg => { instance = msg.Instance; ShowCancel = msg.ShowCancel; });
            AcceptCommand = new RelayCommand<Window>(w => Respond(SelectedResponse, w));
            CancelCommand = new RelayCommand<Window>(w => Respond(ReverTimerDialogResponseMessage.ResponseType.CANCEL, w));
        }

        private void Respond(ReverTimerDialogResponseMessage.ResponseType response, Window window)
        {
            MessengerInstance.Send(new ReverTimerDialogResponseMessage(instance) { Response = response });
            if (window != null) window.Close();
        }
    }
}
