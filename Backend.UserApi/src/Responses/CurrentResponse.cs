/*
 * Reply for the current user; only Subscriber is a data member, so the name, ids, limits and
 * carrier fields are not read from the reply by the contract.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Model.UserInfo;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public class CurrentResponse : BaseBackendResponse
    {
        /// <summary>
        /// Without a data member these stay at their defaults, null or zero, unless set after
        /// deserialization.
        /// </summary>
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
    }
}
