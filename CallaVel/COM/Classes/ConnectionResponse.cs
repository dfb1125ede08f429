/*
 * Declares an empty subclass of BaseApiResult that adds no members.
 */
using Hydra.Sdk.Backend.Response;

namespace CallaVel.COM.Classes
{
    internal class ConnectionResponse : BaseApiResult
    {
    }
}
