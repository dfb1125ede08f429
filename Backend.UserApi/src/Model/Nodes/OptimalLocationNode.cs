/*
 * Node with an empty server representation and IsAutomatic false, both fixed.
 */
namespace Backend.UserApi.Model.Nodes
{
	public class OptimalLocationNode : VpnNode
	{
		public OptimalLocationNode()
		{ }

		public override bool IsAutomatic => false;
		public override string ServerRepresentation => string.Empty;
	}
}
