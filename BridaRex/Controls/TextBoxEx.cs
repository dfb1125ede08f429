using System.Windows.Controls;

namespace BridaRex.Controls
{
    /// <summary>
    /// The text box of the dialogs. The dialogs use it only by name, so it adds nothing to
    /// TextBox and takes TextBox's own style.
    /// </summary>
    public class TextBoxEx : TextBox
    {
    }
}
