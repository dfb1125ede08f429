/*
 * Reads embedded resources from the assembly that defines this class, returning them as text, as
 * an MD5 string, or writing them to disk as a file. Each call opens its own resource stream and
 * disposes of it.
 */
using System.IO;
using System.Reflection;

namespace Hydra.Sdk.Vpn.Utility
{
    internal class ResourceExtracter
    {
        internal void Extract(string resource,
            string path,
            string extractedName)
        {
            // Creating the folder first lets extraction succeed on a fresh temp path; an existing
            // file with the same name is overwritten.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            ExtractResource(resource, path, extractedName);
        }

        internal string Extract(string resource)
        {
            using (var stream = GetStreamFromAssembly(resource))
            using (var streamReader = new StreamReader(stream))
            {
                return streamReader.ReadToEnd();
            }
        }

        internal string GetResourceMd5(string resource)
        {
            using (var stream = GetStreamFromAssembly(resource))
            {
                return StreamHashCalculator.Calculate(stream);
            }
        }

        private void ExtractResource(string resource,
            string path,
            string exractedName)
        {
            using (var stream = GetStreamFromAssembly(resource))
            {
                var data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                File.WriteAllBytes(Path.Combine(path, exractedName), data);
            }
        }

        private Stream GetStreamFromAssembly(string resource)
        {
            // Returns null when no resource has that name, and the callers then fail when they use
            // the stream.
            return GetType().GetTypeInfo().Assembly.GetManifestResourceStream(resource);
        }
    }
}
