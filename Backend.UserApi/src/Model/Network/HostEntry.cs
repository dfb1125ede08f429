/*
 * Holds a host name and its resolved addresses split by address family. It is built either from a
 * DNS result or from explicit addresses, and a combined read-only list is computed once in the
 * constructor.
 */
namespace Backend.UserApi.Model.Network
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;

	public class HostEntry
	{
		public HostEntry(IPHostEntry entry)
		{
			HostName = entry.HostName;
			// Addresses of any other family are dropped, and a null address list leaves both
			// family lists null.
			AddressListIPv4 = entry.AddressList?.Where(p => p.AddressFamily == AddressFamily.InterNetwork).ToList().AsReadOnly();
			AddressListIPv6 = entry.AddressList?.Where(p => p.AddressFamily == AddressFamily.InterNetworkV6).ToList().AsReadOnly();
			// Must run after both family lists are set. The combined list is always non-null,
			// empty when neither family list exists, and places every IPv4 address before any IPv6
			// one regardless of input order.
			ConcatAllResolvedAddresses();
		}

		public HostEntry(string hostName, params IPAddress[] addresses)
		{
			HostName = hostName;
			AddressListIPv4 = addresses?.Where(p => p.AddressFamily == AddressFamily.InterNetwork).ToList().AsReadOnly();
			AddressListIPv6 = addresses?.Where(p => p.AddressFamily == AddressFamily.InterNetworkV6).ToList().AsReadOnly();
			ConcatAllResolvedAddresses();
		}

		public string HostName { get; }

		public ReadOnlyCollection<IPAddress> AddressListIPv4 { get; }

		public ReadOnlyCollection<IPAddress> AddressListIPv6 { get; }

		public ReadOnlyCollection<IPAddress> AllResolvedAddressList { get; private set; }

		private void ConcatAllResolvedAddresses()
		{
			var list = new List<IPAddress>();
			if(AddressListIPv4 is not null)
				list.AddRange(AddressListIPv4);
			if(AddressListIPv6 is not null)
				list.AddRange(AddressListIPv6);
			AllResolvedAddressList = list.AsReadOnly();
		}
	}
}
