/*
 * Data contract holding one text value, serialized under the key "description".
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Locations
{
	[DataContract]
	public class CustomProfileLable
	{
		[DataMember(Name = "description")]
		public string Description { get; set; }

		public CustomProfileLable()
		{
		}
    }
}
