/*
 * Transport details of one request: nullable HTTP and socket codes, because either may be absent,
 * plus request id, target URI, duration and raw error text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Backend.UserApi.Responses
{
    [Serializable]
    public class HttpMetadata
    {
        public HttpStatusCode? StatusCode { get; set; }

        public SocketError? SocketCode { get; set; }

        public string RequestId { get; set; }

        public Uri RequestUri { get; set; }
        
        public TimeSpan Duration { get; set; }
        
        public string RawError { get; set; }

        /// <summary>
        /// Starts empty, so entries can be added without a null check.
        /// </summary>
        public Dictionary<string, string> Properties { get; internal set; } = new ();
    }
}
