using System.Windows;
using System.Windows.Controls;

namespace BridaRex.Views.Config;

/// <summary>
/// Interaction logic for ConfigAppControlView.xaml.
/// </summary>
public partial class ConfigAppControlView
{

   #region The constructor

   public ConfigAppControlView()
   {
      // Instantiates the XAML-defined controls; nothing named exists until this returns.
      InitializeComponent();
   }

   #endregion
}
