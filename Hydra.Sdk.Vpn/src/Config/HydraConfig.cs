/*
 * Builds the text configuration for the hydra process from a template embedded as a resource. The
 * constructor resolves the resource extractor and reads the template once. GetHydraConfig then
 * replaces each $...$ placeholder with a value from HydraConfigParams, turns any bypass domains
 * into extra patch entries, and passes a non-blank patch to HydraConfigPatcher. Every call reuses
 * the same template string, because Replace returns new strings and leaves the template unchanged.
 */
using System.Linq;
using Hydra.Sdk.Common.IoC;
using Hydra.Sdk.Vpn.Config.Patching;
using Hydra.Sdk.Vpn.Utility;

namespace Hydra.Sdk.Vpn.Config
{
    internal class HydraConfig
    {
        private const string TemplateAuthString = "$templateAuthString$";
        private const string TemplateChannel = "$templateChannel$";
        private const string TemplateEventName = "$templateEventName$";
        private const string TemplateFilename = "hydra.cfg";
        private const string TemplateHash = "$templateHash$";
        private const string TemplateIp = "$templateIp$";
        private const string TemplateManagementPort = "$templateManagementPort$";
        private const string TemplatePort = "$templatePort$";
        private const string TemplateVersion = "$templateVersion$";

        /// <summary>
        /// Loaded in the constructor, so a missing resource fails when the instance is created
        /// rather than on the first call.
        /// </summary>
        private readonly string hydraConfigTemplate;

        private readonly ResourceExtracter resourceExtracter;

        internal HydraConfig()
        {
            resourceExtracter = HydraIoc.Container.Resolve<ResourceExtracter>();
            hydraConfigTemplate = GetHydraConfigTemplate();
        }

        public string ConfigurationPatch { get; set; }

        internal string GetHydraConfig(HydraConfigParams configParams)
        {
            // String.Replace with a null new value removes the placeholder, so a null Channel or
            // Version leaves an empty spot instead of the $...$ token; the two ports are formatted
            // with ToString.
            var config = hydraConfigTemplate
                .Replace(TemplateIp, configParams.DestinationIp)
                .Replace(TemplatePort, configParams.DestinationPort.ToString())
                .Replace(TemplateManagementPort, configParams.ManagementPort.ToString())
                .Replace(TemplateAuthString, configParams.ConnectionString)
                .Replace(TemplateHash, configParams.UserHash)
                .Replace(TemplateChannel, configParams.Channel)
                .Replace(TemplateVersion, configParams.Version)
                .Replace(TemplateEventName, configParams.ExitEventName);

            // This appends to Patch on the object passed in, so callers should hand over a copy,
            // as VpnClient.Connect does. Example: Patch "p" with domains a.com and b.com becomes
            // "p", then a comma and CRLF, then one proxy-rules bypass entry per domain, joined by
            // comma and CRLF. With a blank Patch, only the entries remain.
            if (configParams.BypassDomains != null)
            {
                if (string.IsNullOrWhiteSpace(configParams.Patch))
                {
                    configParams.Patch = string.Empty;
                }
                else
                {
                    configParams.Patch += ",\r\n";
                }

                configParams.Patch += string.Join(",\r\n",
                    configParams.BypassDomains.Select(x => $"\"modules.viper.dns-proxy.proxy-rules[]\": {{\"type\": \"bypass\", \"FQDN\": \"{x}\"}}"));
            }

            // A blank patch, for example no Patch and no bypass domains, returns the substituted
            // template unchanged.
            return string.IsNullOrWhiteSpace(configParams.Patch)
                ? config
                : HydraConfigPatcher.PatchConfig(config, configParams.Patch);
        }

        private string GetHydraConfigTemplate()
        {
            // The resource name is the class namespace plus the file name, here
            // Hydra.Sdk.Vpn.Config.hydra.cfg.
            var ns = GetType().Namespace;
            return resourceExtracter.Extract($"{ns}.{TemplateFilename}");
        }
    }
}
