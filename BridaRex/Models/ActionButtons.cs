namespace BridaRex.Models
{
    /// <summary>
    /// One toast button: its caption and the action string it hands back when clicked.
    /// </summary>
    public class ActionButtons
    {
        public string text;
        public string action;
    }
}
