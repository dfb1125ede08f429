/*
 * Abstract base for nodes. The internal constructor limits subclasses to this assembly, and
 * ToString wraps the AttributesToString output for the instance in parentheses.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Model.Nodes
{
	[DataContract]
	public abstract class VpnNode
	{
		[StringifyIncluded]
		public abstract string ServerRepresentation { get; }

		internal VpnNode()
		{
		}

		[StringifyIncluded]
		public virtual bool IsAutomatic => false;

		public override string ToString()
		{
			var parameters = this.AttributesToString();
			return $"({parameters})";
		}
	}
}
