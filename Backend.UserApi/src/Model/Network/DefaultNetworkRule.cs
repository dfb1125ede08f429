/*
 * Network rule covering every network type, with its enabled flag fixed at construction.
 */
namespace Backend.UserApi.Model.Network
{
	public sealed class DefaultNetworkRule : NetworkRuleBase
	{
		public DefaultNetworkRule(bool enabled)
		{
			Enabled = enabled;
		}

		public override NetworkType NetworkType => NetworkType.All;
		public override bool Enabled { get; }
	}
}
