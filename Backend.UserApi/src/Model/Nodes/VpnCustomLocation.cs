/*
 * Serializable node naming a location plus a proxy location and a proxy-optimal flag; its server
 * representation is the location itself.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Nodes
{
	[DataContract]
	public class VpnCustomLocation : VpnNode
	{
		public VpnCustomLocation()
		{
		}

		public VpnCustomLocation(string location, string proxyLocation, bool proxyOptimal)
		{
			Location = location;
			ProxyLocation = proxyLocation;
			ProxyOptimal = proxyOptimal;
		}

		[DataMember(Name = "location")]
		public string Location { get; internal set; }

		[DataMember(Name = "proxy_location")]
		public string ProxyLocation { get; set; }

		[DataMember(Name = "proxy_optimal")]
		public bool ProxyOptimal { get; set; }

		/// <summary>
		/// Not a data member, so it is derived from Location rather than serialized.
		/// </summary>
		public override string ServerRepresentation => Location;
	}
}
