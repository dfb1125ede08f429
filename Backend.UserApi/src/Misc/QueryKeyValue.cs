/*
 * Holds one mutable key and value pair, with the value stored as any object.
 */
namespace Backend.UserApi.Misc;

internal sealed class QueryKeyValue
{
    internal QueryKeyValue(string key, object value)
    {
        Key = key;
        Value = value;
    }

    internal string Key { get; set; }
    internal object Value { get; set; }
}
