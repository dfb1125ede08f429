namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for QuarantineDialogView.xaml
    /// </summary>
    public partial class QuarantineDialogView
    {
        /// <summary>
        /// The base type comes from the XAML root element, since this partial declares none.
        /// </summary>
        public QuarantineDialogView()
        {
            InitializeComponent();
        }
    }
}
