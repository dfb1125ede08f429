/*
 * Holds constant server base addresses and the authorize and token endpoint paths for an OAuth
 * exchange.
 */
namespace CallaVel.Utils
{
    public class AuthorizationPaths
    {
        public const string AuthorizationServerBaseAddress = "https://auth-server.example";
        /// <summary>
        /// Both base addresses hold the same value, so both servers resolve to one host.
        /// </summary>
        public const string ResourceServerBaseAddress = "https://auth-server.example";
        /// <summary>
        /// Paths start with a slash and the base addresses lack a trailing one, so plain
        /// concatenation gives a single separator.
        /// </summary>
        public const string AuthorizePath = "/OAuth/Authorize";
        public const string TokenPath = "/OAuth/Token";

        public AuthorizationPaths()
        {
        }
    }
}
