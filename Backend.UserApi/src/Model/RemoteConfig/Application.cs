/*
 * Holds application settings read by data-contract serialization, including support addresses and
 * the purchase page URL. A debug version and debug download URL sit beside the regular pair, so
 * both pairs can be read from the same object.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal sealed class Application
    {
        [DataMember(Name = "support")]
        internal List<string> SupportEmails { get; set; }

        [DataMember(Name = "current_version")]
        internal string CurrentVersion { get; set; }

        [DataMember(Name = "download_url")]
        internal string DownloadUrl { get; set; }

        [DataMember(Name = "current_version_debug")]
        internal string CurrentVersionDebug { get; set; }

        [DataMember(Name = "download_url_debug")]
        internal string DownloadUrlDebug { get; set; }

        [DataMember(Name = "purchase_page_url")]
        internal string PurchasePageUrl { get; set; }

        /// <summary>
        /// Each entry wraps one URL string, taken from its own "url" key.
        /// </summary>
        [DataMember(Name = "backend_urls")]
        internal List<BackendAdress> BackendAddresses { get; set; }
    }
}
