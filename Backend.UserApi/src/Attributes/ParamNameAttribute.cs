/*
 * Attribute for properties that stores a parameter name, given through the constructor.
 */
namespace Backend.UserApi.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public sealed class ParamNameAttribute : Attribute
{
    public ParamNameAttribute(string paramName)
    {
        ParamName = paramName;
    }

    public string ParamName { get; }
}
