using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Locations
{
	/// <summary>
	/// Serialized under the lowercase key "name", whatever the property is called.
	/// </summary>
	[DataContract]
	public class Location
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }
	}
}
