namespace BridaRex.Views.Dashboards
{
    /// <summary>
    /// Lógica de interacción para DashboardAppControlView.xaml
    /// </summary>
    public partial class DashboardAppControlView
    {
        /// <summary>
        /// The base type is taken from the XAML root element in the generated partial.
        /// </summary>
        public DashboardAppControlView()
        {
            InitializeComponent();
        }
    }
}
