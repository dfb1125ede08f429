using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Asks for a path. It takes its texts from the ShellDialogInitMessage sent after it is
    /// created, and on OK answers the sender with ShellDialogResponseMessage (the path in
    /// ListSelectPaths, the sender's SenderTag in ReceptorTag). Cancel answers nothing.
    /// </summary>
    public partial class FolderDialogView : Window
    {
        private ShellDialogInitMessage init = null;

        public FolderDialogView()
        {
            InitializeComponent();
            Messenger.Default.Register<ShellDialogInitMessage>(this, msg =>
            {
                init = msg;
                Caption.TitleText = msg.CaptionText;
                txtTitle.Text = msg.TitleText;
            });
            Closed += (s, e) => Messenger.Default.Unregister(this);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            string path = txtPath.Text.Trim();
            if (init == null || path.Length == 0)
                return;
            ShellDialogResponseMessage response = new ShellDialogResponseMessage(this, init.Sender);
            response.ListSelectPaths.Add(path);
            response.ReceptorTag = init.SenderTag;
            Messenger.Default.Send(response);
            Close();
        }
    }
}
