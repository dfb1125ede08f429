namespace BridaRex.Utils.Constants
{
    /// <summary>
    /// Ids of values the console keeps in the GUI config (ICCGUIConfig).
    /// </summary>
    public enum ConfigValues
    {
        UserName = 0x04020010
    }
}
