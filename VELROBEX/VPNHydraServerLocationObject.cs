/*
 * Models a JSON server list for Newtonsoft.Json, nested as default, sections, servers and labels,
 * and looks up a server's country and city by its exact name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace VELROBEX
{
    public class VPNHydraServerLocationObject
    {
        [JsonProperty("default")]
        public DefaultSection Default { get; set; }

        /// <summary>
        /// Both outputs stay empty strings when no server matches, the match has no labels, or a
        /// label value is null.
        /// </summary>
        public void getCountryAndCityFromServerName(string serverName, out string country, out string city)
        {
            country = "";
            city = "";
            // Flattens every section's server list, treating a null section or null server list as
            // empty. It takes the first server whose Name equals serverName, so with duplicate
            // names the earliest one listed wins.
            Server server = Default.Sections
                .SelectMany(section => section?.Servers ?? new List<Server>())
                .FirstOrDefault(s => s?.Name == serverName);

            if (server?.Labels != null)
            {
                city = server.Labels.ServerCity ?? "";
                country = server.Labels.ServerCountry ?? "";
            }
        }

    }

    public class DefaultSection
    {
        [JsonProperty("sections")]
        public List<Section> Sections { get; set; }
    }

    public class Section
    {
        [JsonProperty("servers")]
        public List<Server> Servers { get; set; }
    }

    public class Server
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("labels")]
        public Labels Labels { get; set; }

        [JsonProperty("ips")]
        public List<string> Ips { get; set; }

        [JsonProperty("sni_tag")]
        public List<string> SniTag { get; set; }
    }

    public class Labels
    {
        [JsonProperty("project")]
        public string Project { get; set; }

        [JsonProperty("server_city")]
        public string ServerCity { get; set; }

        [JsonProperty("server_country")]
        public string ServerCountry { get; set; }

        [JsonProperty("server_name")]
        public string ServerName { get; set; }

        [JsonProperty("server_state")]
        public string ServerState { get; set; }
    }
}
