/*
 * Base for network rules; the internal constructor keeps subclasses within this assembly.
 */
namespace Backend.UserApi.Model.Network
{
	public abstract class NetworkRuleBase
	{
		public abstract NetworkType NetworkType { get; }
		public abstract bool Enabled { get; }

		internal NetworkRuleBase()
		{
		}
	}
}
