namespace BridaRex.Models.Globals
{
    /// <summary>
    /// The console theme. GlobalDataModel creates, initializes and finalizes it; it holds no data
    /// of its own yet.
    /// </summary>
    public class ThemeModel : ModelBase
    {
    }
}
