namespace BridaRex.Views.Dashboards
{
    /// <summary>
    /// Lógica de interacción para DashboardDarkWebScannerView.xaml
    /// </summary>
    public partial class DashboardDarkWebScannerView
    {
        /// <summary>
        /// The XAML root element determines the base type; this partial leaves it unstated.
        /// </summary>
        public DashboardDarkWebScannerView()
        {
            InitializeComponent();
        }
    }
}
