namespace BridaRex.Views.Dashboards
{
    /// <summary>
    /// Lógica de interacción para DashboardAntiTheftView.xaml
    /// </summary>
    public partial class DashboardAntiTheftView
    {
        /// <summary>
        /// No base class here; the XAML root element supplies it through the generated partial.
        /// </summary>
        public DashboardAntiTheftView()
        {
            this.InitializeComponent();
        }
    }
}
