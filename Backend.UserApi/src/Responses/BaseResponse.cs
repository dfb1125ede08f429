/*
 * Holds the HTTP metadata and any exception from a backend call, for every response type.
 */
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public abstract class BaseResponse
    {
        public HttpMetadata Metadata { get; internal set; }
        public Exception Exception { get; internal set; }
    }
}
