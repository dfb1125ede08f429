/*
 * Shared enums for choosing the list kind and the allow/deny filter.
 */
namespace BridaRex.Models.Common.ParentalControl
{
    public class CommonTypes
    {
        public enum ListType { CATEGORIES = 0, DOMAINS = 1 };
        public enum TYPES { ALL, ALLOW, DENY }
     
    }
}
