namespace BridaRex.Views.Dashboards
{
    /// <summary>
    /// Lógica de interacción para DashboardMainView.xaml
    /// </summary>
    public partial class DashboardMainView
    {
        /// <summary>
        /// The base class is declared only by the XAML root element, not here.
        /// </summary>
        public DashboardMainView()
        {
            this.InitializeComponent();
        }
    }
}
