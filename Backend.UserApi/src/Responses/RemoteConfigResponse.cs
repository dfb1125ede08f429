using System.Collections.Generic;
using System.Runtime.Serialization;
using Backend.UserApi.Model.RemoteConfig;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Only "application" and "files" are data members; the public properties are lifted from them
    /// after deserialization.
    /// </summary>
    [DataContract]
    public class RemoteConfigResponse : BaseBackendResponse
    {
        /// <summary>
        /// Data contract serialization reads non-public members marked DataMember, so these
        /// internal properties are still filled.
        /// </summary>
        [DataMember(Name = "application")]
        internal Application Application { get; set; }

        [DataMember(Name = "files")]
        internal Files Files { get; set; }

        /// <summary>
        /// These have no DataMember, so they stay null until set from Application and Files. The
        /// internal setters keep callers from changing them.
        /// </summary>
        public string PatchData { get; internal set; }

        public List<string> SupportEmails { get; internal set; }

        public string CurrentVersion { get; internal set; }

        public string DownloadAddress { get; internal set; }

        public string CurrentVersionDebug { get; internal set; }

        public string DownloadAddressDebug { get; internal set; }

        public string PurchasePageAddress { get; internal set; }

        public List<string> BackendAddresses { get; internal set; }

        public string ByPassHash { get; internal set; }

        public string ClientNetworksListHash { get; internal set; }
    }
}
