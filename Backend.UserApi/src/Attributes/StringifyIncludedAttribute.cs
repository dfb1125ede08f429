/*
 * Marker attribute that selects the properties AttributesToString puts in its output.
 */
namespace Backend.UserApi.Attributes;

[AttributeUsage(AttributeTargets.Property)]
internal sealed class StringifyIncludedAttribute : Attribute
{
    internal StringifyIncludedAttribute()
    {
    }
}
