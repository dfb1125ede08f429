/*
 * Installs the hydra executable and its companion libraries and driver into a per-carrier folder
 * under the temp directory. The files come from embedded resources chosen by the bitness of the
 * operating system. The constructor fixes the folder and the hydra.exe path.
 * InstallExecutablesAsync then runs each file through ProcessFile on a worker thread, which
 * rewrites a file only when it is missing or when its MD5 differs from the resource's.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Hydra.Sdk.Common.IoC;
using Hydra.Sdk.Common.Provider;
using Hydra.Sdk.Vpn.Utility;

namespace Hydra.Sdk.Vpn.HydraExecutable
{
    internal class HydraExecutablesInstaller
    {
        private const string HydraExecutable = "hydra.exe";
        private const string AfvpnExecutable = "afvpn.dll";
        private const string TrafMgrClntExecutable = "TrafMgrClnt.dll";

        private readonly ResourceExtracter resourceExtracter;

        internal HydraExecutablesInstaller()
        {
            // Example: carrier id abc gives Hydra_abc. Any exception while resolving the provider
            // or reading CarrierId falls back to plain Hydra, so the name is set in both cases.
            try
            {
                var backendDetailsResolver = HydraIoc.Container.Resolve<IBackendConfigurationProvider>();
                VpnWindowsServiceName = string.Format("Hydra_{0}", backendDetailsResolver.CarrierId);
            }
            catch
            {
                VpnWindowsServiceName = "Hydra";
            }
            resourceExtracter = HydraIoc.Container.Resolve<ResourceExtracter>();
            // Example: the temp path joined with Hydra_abc, with hydra.exe inside that folder.
            VpnExecutablePath = Path.Combine(Path.GetTempPath(), VpnWindowsServiceName);
            HydraExecutablePath = Path.Combine(VpnExecutablePath, HydraExecutable);
        }

        private string TrafMgrDriverExecutable
        {
            get
            {
                if (!Environment.Is64BitOperatingSystem)
                {
                    return "TrafMgr_1_3_32.sys";
                }
                return "TrafMgr_1_3_64.sys";
            }
        }

        internal string VpnExecutablePath { get; }

        internal string VpnWindowsServiceName { get; }

        internal string HydraExecutablePath { get; }

        internal Task InstallExecutablesAsync()
        {
            return Task.Run(() =>
            {
                var arch = Environment.Is64BitOperatingSystem ? "x64bit" : "x32bit";
                // On a 64-bit OS the hydra.exe resource is
                // Hydra.Sdk.Vpn.HydraExecutable.x64bit.hydra.exe; the driver file name follows the
                // same bitness check.
                var resource = string.Format("{0}.{1}", GetType().Namespace, arch);

                ProcessFile(string.Format("{0}.{1}", resource, HydraExecutable), HydraExecutable);
                ProcessFile(string.Format("{0}.{1}", resource, AfvpnExecutable), AfvpnExecutable);
                ProcessFile(string.Format("{0}.{1}", resource, TrafMgrClntExecutable), TrafMgrClntExecutable);
                ProcessFile(string.Format("{0}.{1}", resource, TrafMgrDriverExecutable), TrafMgrDriverExecutable);
            });
        }

        private void ProcessFile(string resource, string targetName)
        {
            var fileName = Path.Combine(VpnExecutablePath, targetName);
            // An absent file, or one whose hash differs from the resource, is overwritten by
            // extraction; a matching file is left as it is.
            if (File.Exists(fileName))
            {
                var resourceMd5 = resourceExtracter.GetResourceMd5(resource);
                var md5 = GetFileHash(fileName);

                if (string.Equals(resourceMd5, md5))
                {
                    return;
                }
            }
            resourceExtracter.Extract(resource, VpnExecutablePath, targetName);
        }

        private string GetFileHash(string path)
        {
            // The share flags let the file be opened for hashing while other handles hold it for
            // writing or deletion.
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                return StreamHashCalculator.Calculate(stream);
            }
        }
    }
}
