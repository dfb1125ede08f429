/*
 * Login reply: the access token and subscriber are data members read from the reply, while name,
 * user id, device and session counts and carrier fields have none and must be set separately.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Model.UserInfo;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public class LoginResponse : BaseBackendResponse
    {
        #region Members

        /// <summary>
        /// The token from a successful login.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; internal set; }

        public string Name { get; internal set; }

        public long UserId { get; internal set; }
        
        public int DevicesLimit { get; internal set; }
        
        public int ActivatedDevices { get; internal set; }
        
        public int ActiveSessions { get; internal set; }
        
        public int SessionsLimit { get; internal set; }

        public string CarrierName { get; internal set; }
        
        public string CarrierId { get; internal set; }

        [DataMember(Name = "subscriber")]
        public Subscriber Subscriber { get; internal set; }

        #endregion
    }
}
