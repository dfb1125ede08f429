/*
 * Loads images and strings from a resource DLL that is mapped only as data, and returns them as
 * streams, WPF BitmapFrames or text. GetImageFromId(int) decodes the bytes that GetResourceFromId
 * finds and caches the frames by id. The overload with an out type returns SVG resources as raw
 * streams instead. A shared instance, created on first use, reads the DLL in the product folder.
 * Dispose or the finalizer frees the module handle once.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using static BridaRex.Utils.NativeUtils;

namespace BridaRex.Utils
{
    class ResourceLoader : IDisposable
    {
        const string DLL_RESOURCES = "PSUAResources.dll";
        private static ResourceLoader defaultResourceLoader;

        /// <summary>
        /// Maps the DLL for resource access only, without running its code or entry point.
        /// </summary>
        const uint LOAD_LIBRARY_AS_DATAFILE = 0x00000002;

        public enum ResourceType
        {
            BMP = 0,
            JPG = 1,
            PNG = 2,
            ICO = 3,
            GIF = 4,
            SVG = 5,
        }

        public enum ImageType
        {
            Bitmap = 0,
            Vectorial = 1,
        }

        /// <summary>
        /// Module handle passed to the find, load and string calls; Dispose frees it.
        /// </summary>
        IntPtr hmodDll;

        // Cache for decoded images
        DictionaryEx<string, BitmapFrame> mCacheImages;

        #region Singleton
        /// <summary>
        /// The first call builds the instance from the product folder path joined with the DLL
        /// name; later calls return that same instance.
        /// </summary>
        public static ResourceLoader GetDefaultResourceInstance()
        {
            if (defaultResourceLoader == null)
            {
                defaultResourceLoader = new ResourceLoader(ProductPaths.getProductPath() + DLL_RESOURCES);
            }

            return defaultResourceLoader;
        }
        #endregion

        #region Constructor-Destructor     
        public ResourceLoader(string pathDll)
        {
            // If LoadLibraryExW fails, the handle is IntPtr.Zero, which Dispose checks before
            // calling FreeLibrary.
            this.hmodDll = NativeMethods.LoadLibraryExW(pathDll, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
            mCacheImages = new DictionaryEx<string, BitmapFrame>();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Maps a ResourceType to the type-name string that FindResourceW searches for. Values
        /// without a case fall back to "BITMAP", and BMP maps to "Bitmap".
        /// </summary>
        string GetResourceTypeString(ResourceType type)
        {
            var rType = "BITMAP";

            switch (type)
            {
                case ResourceType.ICO: rType = "ICO"; break;
                case ResourceType.JPG: rType = "JPG"; break;
                case ResourceType.PNG: rType = "PNG"; break;
                case ResourceType.SVG: rType = "SVG"; break;
                case ResourceType.GIF: rType = "GIF"; break;
                case ResourceType.BMP: rType = "Bitmap"; break;
            }

            return rType;
        }

        /// <summary>
        /// Get Image from id, using the cache
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BitmapFrame GetImageFromId(int id)
        {
            // The cache key is the decimal id, so id 101 is stored under "101".
            var strKey = id.ToString();
            if (mCacheImages.ContainsKey(strKey))
            {
                if (mCacheImages[strKey] != null)
                    return mCacheImages[strKey];
            }

            // Not cached, create and add to cache
            BitmapFrame bmpFrame = null;
            try
            {
                bmpFrame = BitmapFrame.Create(GetResourceFromId(id));
            }
            catch (Exception)
            {
                // A failed lookup or decode returns null and leaves the cache untouched, so the
                // next call with that id tries again.
                return null;
            }

            mCacheImages[strKey] = bmpFrame;
            return bmpFrame;
        }

        /// <summary>
        /// An SVG resource comes back as a stream of its data (type Vectorial), any other image as
        /// the cached BitmapFrame of GetImageFromId(int) (type Bitmap).
        /// </summary>
        public object GetImageFromId(int id, out ImageType type)
        {
            // Only the SVG type is probed here; an id with no SVG resource goes through the cached
            // bitmap path.
            if (NativeMethods.FindResourceW(hmodDll, new IntPtr(id), GetResourceTypeString(ResourceType.SVG)) != IntPtr.Zero)
            {
                type = ImageType.Vectorial;
                return GetResourceFromId(id);
            }
            type = ImageType.Bitmap;
            return GetImageFromId(id);
        }

        /// <summary>
        /// Return jpg/gif/png/bmp/ico from id
        /// </summary>
        /// <param name="id">id image</param>
        /// <returns></returns>
        public MemoryStream GetResourceFromId(int id)
        {
            var resInt = new IntPtr(id);
            IntPtr hRes = IntPtr.Zero;

            // Types are tried in this order and the first hit wins, so an id present as both PNG
            // and GIF comes back as PNG.
            foreach (var type in new ResourceType[] { ResourceType.SVG, ResourceType.PNG, ResourceType.BMP, ResourceType.GIF, ResourceType.ICO, ResourceType.JPG })
            {
                var resType = GetResourceTypeString(type);

                if (type == ResourceType.BMP)
                {

                    try
                    {
                        // BMP is loaded through LoadBitmapW and GDI+ instead of FindResourceW,
                        // then re-encoded as a BMP file in memory. On failure it is logged and the
                        // loop moves on to GIF, ICO and JPG.
                        System.Drawing.Bitmap bitmap = System.Drawing.Image.FromHbitmap(NativeMethods.LoadBitmapW(hmodDll, resInt));
                        var bitmapStream = new MemoryStream();

                        bitmap.Save(bitmapStream, ImageFormat.Bmp);
                        // Rewinds after Save so readers start at the first byte.
                        bitmapStream.Position = 0;
                        return bitmapStream;
                    }
                    catch (Exception)
                    {
                        Logger.GetLogger().TraceMessage("RESOURCE_LOADER_AREA", Logger.LogLevel.Error, "Error creating bitmap about resource {0}", resInt.ToString());
                        continue;
                    }
                }
                else {
                    hRes = NativeMethods.FindResourceW(hmodDll, resInt, resType);
                }

                if (hRes != IntPtr.Zero)
                    break;


            }


            if (hRes == IntPtr.Zero)
                return null;

            // Get Resource Size
            uint resSize = NativeMethods.SizeofResource(hmodDll, hRes);
            // Load Resource
            IntPtr hLoadedRes = NativeMethods.LoadResource(hmodDll, hRes);
            if (hLoadedRes == IntPtr.Zero)
                return null;

            // Lock Resource
            IntPtr pResource = NativeMethods.LockResource(hLoadedRes);
            // Copies the locked bytes into a managed array, so the returned stream owns its data
            // apart from the module's memory.
            var data = new byte[resSize];

            // Copy data from loaded resource to an array

            System.Runtime.InteropServices.Marshal.Copy(pResource, data, 0, (int)resSize);

            // Create stream
            return new MemoryStream(data)
            {
                Position = 0
            };
        }


        /// <summary>
        /// Get string
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public string GetString(IntPtr handle, uint resourceId)
        {
            // LoadStringW writes at most the builder's 8192-character capacity and returns the
            // count written, which trims the result. An id with no string returns 0 and so gives
            // an empty string.
            StringBuilder sb = new StringBuilder(8192);
            IntPtr pid = new IntPtr(resourceId);
            int size = NativeMethods.LoadStringW(hmodDll, pid, sb, sb.Capacity);
            return sb.ToString(0, size);
        }
        #endregion

        #region IDispose implement
        /// <summary>
        /// Guards Dispose(bool) so FreeLibrary runs at most once, whether Dispose or the finalizer
        /// comes first.
        /// </summary>
        private bool disposedValue = false;

        ~ResourceLoader()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (hmodDll != IntPtr.Zero)
                    NativeMethods.FreeLibrary(hmodDll);

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
