/*
 * Holds the VPN access token, refresh token and expiration as notifying properties.
 */
namespace BridaRex.Models.Globals
{
    /// <summary>
    /// The VPN account tokens of the last login.
    /// </summary>
    public class VPNModel : ModelBase
    {
        private string token = "";
        private string refreshToken = "";
        private double expiration;

        public string Token
        {
            get { return token; }
            set { Set(() => Token, ref token, value); }
        }

        public string RefreshToken
        {
            get { return refreshToken; }
            set { Set(() => RefreshToken, ref refreshToken, value); }
        }

        public double Expiration
        {
            get { return expiration; }
            set { Set(() => Expiration, ref expiration, value); }
        }

        /// <summary>
        /// Sets the three properties in turn, so each raises its own change notification, Token
        /// first; the expiration is stored as given, without conversion.
        /// </summary>
        public void UpdateTokens(string token, string refreshToken, double expiration)
        {
            Token = token;
            RefreshToken = refreshToken;
            Expiration = expiration;
        }
    }
}
