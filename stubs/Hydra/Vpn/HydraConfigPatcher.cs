// Stands in for the Hydra SDK's config patcher (Hydra.Sdk.Vpn.Config.Patching): applies a patch of
// comma-separated "dotted.path": value entries to the JSON configuration; a path ending in [] appends to an array.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Hydra.Sdk.Vpn.Config.Patching
{
    public static class HydraConfigPatcher
    {
        public static string PatchConfig(string config, string patch)
        {
            var root = JObject.Parse(config);
            // read entry by entry: the same path may come more than once
            using (var reader = new JsonTextReader(new StringReader("{" + patch + "}")))
            {
                reader.Read();
                while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
                {
                    var path = (string)reader.Value;
                    reader.Read();
                    Apply(root, path.Split('.'), JToken.ReadFrom(reader));
                }
            }
            return root.ToString();
        }

        private static void Apply(JObject node, string[] keys, JToken value)
        {
            for (var i = 0; i < keys.Length - 1; i++)
            {
                if (!(node[keys[i]] is JObject child))
                {
                    node[keys[i]] = child = new JObject();
                }
                node = child;
            }
            var last = keys[keys.Length - 1];
            if (!last.EndsWith("[]"))
            {
                node[last] = value;
                return;
            }
            last = last.Substring(0, last.Length - 2);
            if (!(node[last] is JArray array))
            {
                node[last] = array = new JArray();
            }
            array.Add(value);
        }
    }
}
