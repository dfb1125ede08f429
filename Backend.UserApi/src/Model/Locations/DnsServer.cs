using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Locations
{
	/// <summary>
	/// No field of it is read by the library; the reply's objects are kept as entries of the list.
	/// </summary>
	[DataContract]
	public class DnsServer
	{
	}
}
