namespace BridaRex.Models.Globals
{
    /// <summary>
    /// The background images of the console. GlobalDataModel creates, initializes and finalizes
    /// it; it holds no data of its own yet.
    /// </summary>
    public class BackgroundImagesModel : ModelBase
    {
    }
}
