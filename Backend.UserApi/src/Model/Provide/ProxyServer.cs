/*
 * Data contracts for a proxy endpoint and the headers sent with it. Because the setters are
 * internal, both are filled by deserialization or by constructors. ToString prints each one as the
 * AttributesToString output wrapped in parentheses.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Model.Provide
{
	[DataContract]
	public class ProxyServer
	{
		public ProxyServer()
		{ }

		/// <summary>
		/// The parameter order puts sni before port, unlike the property order, so positional
		/// callers must follow it.
		/// </summary>
		public ProxyServer(string address4, string address6, string sni, string port, ProxyServerHeaders headers)
		{
			Ipv4 = address4;
			Ipv6 = address6;
			Sni = sni;
			Port = port;
			Headers = headers;
		}

		[DataMember(Name = "ip4")]
		[StringifyIncluded]
		public string Ipv4 { get; internal set; }

		[DataMember(Name = "ip6")]
		[StringifyIncluded]
		public string Ipv6 { get; internal set; }

		/// <summary>
		/// Port travels as text, not as a number.
		/// </summary>
		[DataMember(Name = "port")]
		[StringifyIncluded]
		public string Port { get; internal set; }

		[DataMember(Name = "sni")]
		[StringifyIncluded]
		public string Sni { get; internal set; }

		[DataMember(Name = "headers")]
		[StringifyIncluded]
		public ProxyServerHeaders Headers { get; internal set; }

		public override string ToString()
		{
			var parameters = this.AttributesToString();
			return $"({parameters})";
		}
	}

	[DataContract]
	public class ProxyServerHeaders
	{
		public ProxyServerHeaders()
		{
		}

		public ProxyServerHeaders(string proxyAuthorization, string type, string protocol)
		{
			ProxyAuthorization = proxyAuthorization;
			Type = type;
			Protocol = protocol;
		}
		/// <summary>
		/// Keys are written as header names, so serialized data reads "Proxy-Authorization",
		/// "X-Type" and "X-Protocol".
		/// </summary>
		[DataMember(Name = "Proxy-Authorization")]
		[StringifyIncluded]
		public string ProxyAuthorization { get; internal set; }

		[DataMember(Name = "X-Type")]
		[StringifyIncluded]
		public string Type { get; internal set; }

		[DataMember(Name = "X-Protocol")]
		[StringifyIncluded]
		public string Protocol { get; internal set; }

		public override string ToString()
		{
			var parameters = this.AttributesToString();
			return $"({parameters})";
		}
	}
}
