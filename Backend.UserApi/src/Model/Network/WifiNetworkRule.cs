/*
 * Wi-Fi network rule holding SsIds and BssIds lists plus an enabled flag.
 */
using System.Collections.Generic;

namespace Backend.UserApi.Model.Network
{
	public sealed class WifiNetworkRule : NetworkRuleBase
	{
		public WifiNetworkRule(IList<string> ssids, IList<string> bssIds, bool enabled)
		{
			// The lists are stored by reference, so later changes by the caller show through these
			// properties.
			SsIds = ssids;
			BssIds = bssIds;
			Enabled = enabled;
		}

		public IList<string> SsIds { get; }
		public IList<string> BssIds { get; }

		public override NetworkType NetworkType => NetworkType.Wifi;
		public override bool Enabled { get; }
	}
}
