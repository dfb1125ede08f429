/*
 * Network rule for LAN connections, with its enabled flag fixed at construction.
 */
namespace Backend.UserApi.Model.Network
{
	public sealed class LanNetworkRule : NetworkRuleBase
	{
		public LanNetworkRule(bool enabled)
		{
			Enabled = enabled;
		}

		public override NetworkType NetworkType => NetworkType.Lan;
		public override bool Enabled { get; }
	}
}
