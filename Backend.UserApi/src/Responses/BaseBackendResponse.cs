using System.Runtime.Serialization;
using Backend.UserApi.Model.Enums;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Common shape of backend replies: the "error" and "result" fields, plus a parsed result and a
    /// flag recording whether deserialization ran.
    /// </summary>
    [DataContract]
    [System.Serializable]
    public abstract class BaseBackendResponse : BaseResponse
    {
        /// <summary>
        /// This is set to true by the OnDeserializing hook and to false by SetError (the
        /// remaining-traffic mapper sets it back for an unlimited result); in every other case it
        /// stays false.
        /// </summary>
        public bool DeserializingSucceeded { get; internal set; }

        [DataMember(Name = "error")]
        public string Error { get; internal set; }

        [DataMember(Name = "result")]
        public string RawResult { get; internal set; }

        /// <summary>
        /// Not a data member, so it stays at its default until SetResult is called.
        /// </summary>
        public ResponseResult Result { get; internal set; }

        /// <summary>
        /// All three must hold: HTTP 200, an empty error, and a result of Ok or Unlimited.
        /// A 200 with an "error" text is still a failure.
        /// </summary>
        public virtual bool RequestSucceeded => (Metadata?.StatusCode == System.Net.HttpStatusCode.OK
                               && string.IsNullOrEmpty(Error)
                               && Result is ResponseResult.Ok or ResponseResult.Unlimited);
        
        /// <summary>
        /// Marks the response as not deserialized; the error text may be null.
        /// </summary>
        internal BaseBackendResponse SetError(string errorMessage = null)
        {
            DeserializingSucceeded = false;
            Error = errorMessage;
            return this;
        }

        /// <summary>
        /// Stores the raw text beside the parsed enum so unknown values can still be inspected.
        /// </summary>
        internal BaseBackendResponse SetResult(string rawResult, ResponseResult responseResult)
        {
            RawResult = rawResult;
            Result = responseResult;
            return this;
        }
        
        /// <summary>
        /// Runs before the members are filled in, so it only records that deserialization was
        /// reached.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext ctx)
        {
            DeserializingSucceeded = true;
        }
    }
}
