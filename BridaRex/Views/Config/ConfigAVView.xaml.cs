using System.Windows;
using System.Windows.Controls;

namespace BridaRex.Views.Config;

/// <summary>
/// The code behind class of ConfigAVView.xaml.
/// </summary>
public partial class ConfigAVView
{

   #region The constructors

   public ConfigAVView()
   {
      // Parses the markup and wires its events; named controls need this first.
      InitializeComponent();
   }
   #endregion
}
