using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using BridaRex.Models.Notifications;
using BridaRex.ViewModel.Notifications;

namespace BridaRex.Views.Notifications
{
    /// <summary>
    /// One product notification on the home panel: the item the shared view model held when
    /// this view was created, and its action and close buttons.
    /// </summary>
    public partial class NotifGenericActions : UserControl
    {
        public NotifGenericAdiagModel Item { get; private set; }
        public ICommand PrimaryActionCommand { get; private set; }
        public ICommand CloseActionCommand { get; private set; }

        public NotifGenericActions(NotifGenericAdiagViewModel viewModel)
        {
            Item = viewModel.Data;
            PrimaryActionCommand = new RelayCommand(() => viewModel.PrimaryAction(Item));
            CloseActionCommand = new RelayCommand(() => viewModel.CloseAction(Item));
            InitializeComponent();
            DataContext = this;
        }
    }
}
