/*
 * Holds a numeric result code, an API response and text defaulting to empty.
 */
using Hydra.Sdk.Backend.Response;

namespace CallaVel.COM.Classes
{
    internal class ResultOperations
    {
        public uint Result;
        public BaseApiResult ResponseObject;
        public string ExtendedResult = string.Empty;
    }
}
