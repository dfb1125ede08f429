using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace BridaRex.ViewModel
{
    /// <summary>
    /// Base of the dialog view models: the command every window has (close) and
    /// WindowClosed, which the window's Closed event reaches through WindowClosedCommand.
    /// </summary>
    public class WinCommonCommandsViewModel : ViewModelBase
    {
        public ICommand CloseWindowCommand { get; private set; }
        public ICommand WindowClosedCommand { get; private set; }

        public WinCommonCommandsViewModel(IMessenger messenger) : base(messenger)
        {
            CloseWindowCommand = new RelayCommand<Window>(w => { if (w != null) w.Close(); });
            WindowClosedCommand = new RelayCommand(WindowClosed);
        }

        public virtual void WindowClosed()
        {
            MessengerInstance.Unregister(this);
        }
    }
}
