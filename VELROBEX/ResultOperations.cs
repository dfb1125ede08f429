/*
 * Holds a numeric result code, extended text and an RPC response object.
 */
using UnifiedSDK.Core.RPC;

namespace VELROBEX
{
    class ResultOperations
    {
        public uint Result = 0;
        public string ExtendedResult = string.Empty;
        public MethodResponse ResponseObject;

    }
}
