namespace BridaRex.Models.Globals
{
    /// <summary>
    /// Properties of the machine the console runs on. GlobalDataModel creates, initializes and
    /// finalizes it; nothing reads a property of it yet (OSUtils answers and caches each one).
    /// </summary>
    public class SystemPropertiesModel : ModelBase
    {
    }
}
