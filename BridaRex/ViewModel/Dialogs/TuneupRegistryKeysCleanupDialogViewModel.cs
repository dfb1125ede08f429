using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.ViewModel.Dialogs
{
    /// <summary>
    /// Picks the registry keys to clean from those TuneupRegistryCleanInitMessage carries; the
    /// picked ones and their count go back to the Receptor in TuneupRegistryCleanResponseMessage.
    /// </summary>
    public class TuneupRegistryKeysCleanupDialogViewModel : WinCommonCommandsViewModel
    {
        private object receptor = null;
        private IEnumerable regData = null;

        public IEnumerable RegData
        {
            get { return regData; }
            set { Set(() => RegData, ref regData, value); }
        }

        /// <summary>Takes the list box of keys; its selected items are the answer.</summary>
        public ICommand AcceptCommand { get; private set; }

        public TuneupRegistryKeysCleanupDialogViewModel() : base(Messenger.Default)
        {
            MessengerInstance.Register<TuneupRegistryCleanInitMessage>(this, msg => { receptor = msg.Receptor; RegData = msg.regData as IEnumerable; });
            AcceptCommand = new RelayCommand<ListBox>(Accept);
        }

        private void Accept(ListBox list)
        {
            var selected = list.SelectedItems.Cast<object>().ToList();
            MessengerInstance.Send(new TuneupRegistryCleanResponseMessage() { Receptor = receptor, regSelected = selected, selRegCount = selected.Count });
            Window window = Window.GetWindow(list);
            if (window != null) window.Close();
        }
    }
}
