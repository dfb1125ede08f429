/*
 * Enums that choose placement, alignment, cropping and stacking for adaptive content. Members with
 * EnumString map to that lowercase string, while Default and Inline carry none.
 */
using Microsoft.VisualStudio.OLE.Interop;

namespace NotificationsExtensions
{
    /// <summary>
    /// Internal only: Inline has no string and Attribution maps to attribution.
    /// </summary>
    internal enum AdaptiveTextPlacement
    {
        Inline,
        [EnumString("attribution")]
        Attribution,
    }

    public enum AdaptiveImageAlign
    {
        Default,
        [EnumString("stretch")]
        Stretch,
        [EnumString("left")]
        Left,
        [EnumString("center")]
        Center,
        [EnumString("right")]
        Right,
    }

    /// <summary>
    /// Image crop choices: none or circle, besides Default.
    /// </summary>
    public enum AdaptiveImageCrop
    {
        Default,
        [EnumString("none")]
        None,
        [EnumString("circle")]
        Circle,
    }

    public enum AdaptiveSubgroupTextStacking
    {
        Default,
        [EnumString("top")]
        Top,
        [EnumString("center")]
        Center,
        [EnumString("bottom")]
        Bottom,
    }

    public enum AdaptiveTextAlign
    {
        Default,
        [EnumString("auto")]
        Auto,
        [EnumString("left")]
        Left,
        [EnumString("center")]
        Center,
        [EnumString("right")]
        Right,
    }
}
