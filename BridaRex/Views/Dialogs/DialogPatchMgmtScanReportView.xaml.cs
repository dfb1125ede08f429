/*
 * WPF window code-behind; the constructor loads the XAML layout and no further logic is defined in
 * this class part.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;


using GalaSoft.MvvmLight.Messaging;



using BridaRex.Controls;
using BridaRex.Utils;




namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Logica de interaccion para DialogPatchMgmtScanReportView.xaml
    /// </summary>
    public partial class  DialogPatchMgmtScanReportView : Window
    {
        public DialogPatchMgmtScanReportView()
        {
            // Creates the controls from markup.
            InitializeComponent();
        }
    }
}
