/*
 * Network rule for WWan connections, with its enabled flag fixed at construction.
 */
namespace Backend.UserApi.Model.Network
{
	public sealed class WWanNetworkRule : NetworkRuleBase
	{
		public WWanNetworkRule(bool enabled)
		{
			Enabled = enabled;
		}

		public override NetworkType NetworkType => NetworkType.WWan;
		public override bool Enabled { get; }
	}
}
