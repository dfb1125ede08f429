/*
 * Credentials reply: address, login, country, name and certificate fields, each read from the
 * named JSON key, plus a typed protocol that has no data member.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public class CredentialsResponse : BaseBackendResponse
    {
        #region Members

        [DataMember(Name = "ip")]
        public string Ip { get; internal set; }

        /// <summary>
        /// Kept as the string from the reply; it is not parsed into a number.
        /// </summary>
        [DataMember(Name = "port")]
        public string Port { get; internal set; }

        [DataMember(Name = "username")]
        public string UserName { get; internal set; }

        [DataMember(Name = "password")]
        public string Password { get; internal set; }

        [DataMember(Name = "country")]
        public string Country { get; internal set; }

        [DataMember(Name = "name")]
        public string Name { get; internal set; }

        /// <summary>
        /// A flag that is separate from the two certificate text fields below.
        /// </summary>
        [DataMember(Name = "cert")]
        public bool Cert { get; internal set; }

        [DataMember(Name = "openvpn_cert")]
        public string OpenVpnCertificate { get; internal set; }

        [DataMember(Name = "hydra_cert")]
        public string HydraCertificate { get; internal set; }
        
        /// <summary>
        /// Has no DataMember, so deserialization does not fill it; only the raw "protocol" string
        /// below is read, and this value must be set from it separately.
        /// </summary>
        public ProtocolType ProtocolType { get; internal set; }

        [DataMember(Name = "protocol")]
        public string Protocol { get; internal set; }

        #endregion
    }
}
