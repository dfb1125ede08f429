/*
 * Gives each configuration frame a fixed integer id, 0 to 12, through an enum nested in
 * ConfigFramesIds, so code refers to them as ConfigFramesIds.CONFIG_FRAMES.
 */
namespace BridaRex.Models.Common
{
    public class ConfigFramesIds
    {
        public enum CONFIG_FRAMES
        {
            /// <summary>
            /// Value 0 is SEPARATOR, so default(CONFIG_FRAMES) and any unset field of this type
            /// read as SEPARATOR.
            /// </summary>
            SEPARATOR   = 0,
            GENERAL     = 1,
            AV          = 2,
            USB         = 3,
            FIREWALL    = 4,
            PROCESS_MONITOR     = 5,
            PARENTAL_CONTROL    = 6,
            WIFI                = 7,
            DATASHIELD          = 8,
            TUNEUP              = 9,
            SAFE_BROWSING       = 10,
            APP_CONTROL         = 11,
            ANTITHEFT           = 12,
        };
    }
}
