// Stands in for WinRT Windows.Data.Json (the OS's JSON API): real parsing through Newtonsoft.Json, with
// the members the VPN code calls, including GetNamedValueAt (index access in document order).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Windows.Data.Json
{
    public enum JsonValueType
    {
        Null,
        Boolean,
        Number,
        String,
        Array,
        Object,
    }

    public interface IJsonValue
    {
        JsonValueType ValueType { get; }
        bool GetBoolean();
        double GetNumber();
        string GetString();
        JsonObject GetObject();
        string Stringify();
    }

    public sealed class JsonValue : IJsonValue
    {
        internal readonly JToken token;

        internal JsonValue(JToken token)
        {
            this.token = token;
        }

        internal static IJsonValue From(JToken token)
        {
            return token is JObject ? new JsonObject((JObject)token) : (IJsonValue)new JsonValue(token);
        }

        public JsonValueType ValueType
        {
            get
            {
                switch (token.Type)
                {
                    case JTokenType.Null:
                    case JTokenType.Undefined:
                        return JsonValueType.Null;
                    case JTokenType.Boolean:
                        return JsonValueType.Boolean;
                    case JTokenType.Integer:
                    case JTokenType.Float:
                        return JsonValueType.Number;
                    case JTokenType.Array:
                        return JsonValueType.Array;
                    case JTokenType.Object:
                        return JsonValueType.Object;
                    default:
                        return JsonValueType.String;
                }
            }
        }

        public bool GetBoolean()
        {
            Expect(JsonValueType.Boolean);
            return token.Value<bool>();
        }

        public double GetNumber()
        {
            Expect(JsonValueType.Number);
            return token.Value<double>();
        }

        public string GetString()
        {
            Expect(JsonValueType.String);
            return token.Value<string>();
        }

        public JsonObject GetObject()
        {
            throw new InvalidOperationException("JSON value is not an object");
        }

        public string Stringify()
        {
            return token.ToString(Formatting.None);
        }

        private void Expect(JsonValueType type)
        {
            if (ValueType != type)
            {
                throw new InvalidOperationException("JSON value is not of type " + type);
            }
        }
    }

    public sealed class JsonObject : IJsonValue
    {
        private readonly JObject obj;

        internal JsonObject(JObject obj)
        {
            this.obj = obj;
        }

        /// <summary>Throws on text that is not a JSON object.</summary>
        public static JsonObject Parse(string input)
        {
            return new JsonObject(JObject.Parse(input));
        }

        public int Count
        {
            get { return obj.Count; }
        }

        /// <summary>
        /// Gives the name and value of the member at the index, in document order; returns the value.
        /// </summary>
        public object GetNamedValueAt(uint index, out string key, out IJsonValue value)
        {
            JProperty property = System.Linq.Enumerable.ElementAt(obj.Properties(), (int)index);
            key = property.Name;
            value = JsonValue.From(property.Value);
            return value;
        }

        public JsonValueType ValueType
        {
            get { return JsonValueType.Object; }
        }

        public bool GetBoolean()
        {
            throw new InvalidOperationException("JSON value is not a boolean");
        }

        public double GetNumber()
        {
            throw new InvalidOperationException("JSON value is not a number");
        }

        public string GetString()
        {
            throw new InvalidOperationException("JSON value is not a string");
        }

        public JsonObject GetObject()
        {
            return this;
        }

        public string Stringify()
        {
            return obj.ToString(Formatting.None);
        }
    }
}
