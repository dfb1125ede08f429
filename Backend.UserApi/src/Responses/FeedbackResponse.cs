/*
 * Feedback reply adds no fields; success rests on the base status, error and result.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public class FeedbackResponse : BaseBackendResponse
    {
    }
}
