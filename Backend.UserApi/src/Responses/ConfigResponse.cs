/*
 * Config reply that holds its settings as string pairs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public class ConfigResponse: BaseBackendResponse
    {
        /// <summary>
        /// Runs before members are read, so RawResult starts as "OK" and Config is an empty
        /// dictionary, not null.
        /// </summary>
        [OnDeserializing]
        internal void Initialize(StreamingContext ctx)
        {
            RawResult = "OK";
            Config = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Config { get; internal set; }
    }
}
