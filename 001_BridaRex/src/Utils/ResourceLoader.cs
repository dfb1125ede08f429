/*
 * Loads images and strings embedded as Win32 resources in a native DLL, which is mapped as a data
 * file so none of its code runs. GetResourceFromId finds a resource id by trying several resource
 * types in a fixed order and copies the bytes into a MemoryStream. GetImageFromId turns that
 * stream into a WPF BitmapFrame and caches it per id. A lazily built default instance points at
 * the DLL in the install folder read from the registry. The module handle lives until Dispose or
 * the finalizer frees it.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Drawing;

namespace BridaRex.Utils
{
    class ResourceLoader : IDisposable
    {

        public enum ResourceType : int
        {
            BMP,
            JPG,
            PNG,
            ICO,
            GIF,
            SVG
        };

        const string DLL_RESOURCES = "ALNEROResources.dll";

        /// <summary>
        /// Module handle returned by LoadLibraryExW. It is zero if loading failed, and Dispose
        /// frees it only when it is non-zero.
        /// </summary>
        IntPtr hmodDll;
        /// <summary>
        /// Keyed by the id's decimal string. Only successful loads are stored here.
        /// </summary>
        DictionaryEx<string, BitmapFrame> mCacheImages;

        private static ResourceLoader defaultResourceLoader = null;
        public static ResourceLoader GetDefaultResourceInstance()
        {

            // Created on the first call and reused afterwards. The install path from the registry
            // is joined directly to the DLL name, with no separator added here.
            if (defaultResourceLoader == null)
            {
                string resources = ProductPaths.getProductPath();
                resources += ResourceLoader.DLL_RESOURCES;

                defaultResourceLoader = new ResourceLoader(resources);

            }

            return defaultResourceLoader;
        }


        public ResourceLoader(string pathDll) 
        {
            // LOAD_LIBRARY_AS_DATAFILE maps the file only for resource access, without running its
            // entry point.
            hmodDll = NativeUtils.NativeMethods.LoadLibraryExW(pathDll, IntPtr.Zero, NativeUtils.LOAD_LIBRARY_FLAGS.LOAD_LIBRARY_AS_DATAFILE);
            mCacheImages = new DictionaryEx<string, BitmapFrame>();
        }



        private string GetResourceTypeString(ResourceType type)
        {
            // BITMAP is returned only for a value outside the enum, because every listed member
            // has its own case.
            string idType = "BITMAP";

            switch (type)
            {
                case ResourceType.ICO:
                    idType = "ICO";
                    break;
                case ResourceType.JPG:
                    idType = "JPG";
                    break;
                case ResourceType.PNG:
                    idType = "PNG";
                    break;
                case ResourceType.SVG:
                    idType = "SVG";
                    break;
                case ResourceType.GIF:
                    idType = "GIF";
                    break;
                case ResourceType.BMP:
                    // This name never reaches FindResourceW, because GetResourceFromId loads
                    // bitmaps through LoadBitmapW instead.
                    idType = "Bitmap";
                    break;
            }
            return idType;
        }


        public BitmapFrame GetImageFromId(int id)
        {
            string nameFile = id.ToString();  
            if (mCacheImages.ContainsKey(nameFile) && mCacheImages[nameFile] != null)
            {
                return mCacheImages[nameFile];
            }
            else
            {

                BitmapFrame loadBitmap = null;

                try 
                {
                    var memory = GetResourceFromId(id);

                    loadBitmap = BitmapFrame.Create(memory);
                }
                catch (Exception e)
                {
                    // Any failure returns null without caching, so the same id is tried again on
                    // the next call. This includes a null stream from GetResourceFromId, which
                    // makes BitmapFrame.Create throw.
                    return null;
                }

                mCacheImages[nameFile] = loadBitmap;
                return loadBitmap;
            }
        }

        public MemoryStream GetResourceFromId(int id)
        {

            IntPtr resourceId = new IntPtr(id);
            IntPtr hRes = IntPtr.Zero;

            // The first type that matches wins, so an id present as both SVG and PNG yields the
            // SVG data.
            ResourceType[] orderTypes = { ResourceType.SVG, ResourceType.PNG, ResourceType.BMP, 
                                              ResourceType.GIF, ResourceType.ICO, ResourceType.JPG };


            foreach (ResourceType type in orderTypes)
            {

                string idType = GetResourceTypeString(type);

                // Bitmaps take a separate path. LoadBitmapW gives a GDI bitmap handle, which is
                // re-encoded as BMP into a stream and returned at once.
                if (type == ResourceType.BMP)
                {
                    try
                    {
                        
                        IntPtr hBitmap = NativeUtils.NativeMethods.LoadBitmapW(hmodDll, resourceId);


                        var bitmap = System.Drawing.Image.FromHbitmap(hBitmap);

                        var ms = new MemoryStream();
                        bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

                        ms.Position = 0;

                        return ms;
                    }
                    catch (Exception e)
                    {

                        Logger.GetLogger().TraceMessage(LogConstants.RESOURCE_LOADER_AREA, Logger.LogLevel.Error,
                                                       "Error creating bitmap about resource {0}",new Object[]{ resourceId.ToString() });

                    }

                    // After a bitmap failure the loop moves on. hRes is still zero here because
                    // the loop stops at the first non-zero handle.
                    continue;
                    


                }
                else
                {
                    hRes = NativeUtils.NativeMethods.FindResourceW(hmodDll, resourceId, idType);

                }

                if (hRes != IntPtr.Zero)
                {
                    break;
                }             
            }


            if (hRes == IntPtr.Zero)
                return null;


            // SizeofResource gives the byte count, and LoadResource plus LockResource give a
            // pointer to the data inside the mapped module. The bytes are copied into a managed
            // array, so the returned stream does not depend on the module staying loaded.
            uint dwResourceSize = NativeUtils.NativeMethods.SizeofResource(hmodDll, hRes);

            IntPtr resourceLoaded = NativeUtils.NativeMethods.LoadResource(hmodDll, hRes);
            if (resourceLoaded == IntPtr.Zero)
                return null;



            IntPtr lpInMemoryIcon = NativeUtils.NativeMethods.LockResource(resourceLoaded);

            byte[] arrayData = new byte[(int)dwResourceSize];
            Marshal.Copy(lpInMemoryIcon, arrayData, 0, (int)dwResourceSize);



            MemoryStream memory = new MemoryStream(arrayData);
            memory.Position = 0;
            return memory;
        }



        public string GetString(IntPtr handle, uint resourceId)
        {
            StringBuilder stringBuffer = new StringBuilder(8192);
            IntPtr resourceIdentifier = new IntPtr(resourceId);

            // LoadStringW copies at most Capacity characters and returns how many it copied. The
            // result is 0 when the id is not found, which gives an empty string.
            int iLength = NativeUtils.NativeMethods.LoadStringW(hmodDll, resourceIdentifier, stringBuffer, stringBuffer.Capacity);

            return stringBuffer.ToString(0, iLength);
        }


        #region IDisposable Support
        private bool disposedValue = false; // Para detectar llamadas redundantes

        ~ResourceLoader()
        {
            // No cambie este código.  Coloque el código de limpieza en Dispose (bool que desecha).
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes the release happen once, whether it is reached through Dispose
            // or the finalizer. The module handle is unmanaged, so it is freed on both paths.
            if (!disposedValue)
            {
                if (disposing)
                {
                }

                if(hmodDll != IntPtr.Zero)
                    NativeUtils.NativeMethods.FreeLibrary(hmodDll);
                disposedValue = true;
            }
        }

        // Este código se agrega para implementar el patrón descartable correctamente.
        public void Dispose()
        {
            // No cambie este código.  Coloque el código de limpieza en Dispose (bool que desecha).
            Dispose(true);
            // After an explicit Dispose the handle is already freed, so finalization is skipped.
            System.GC.SuppressFinalize(this);
        }
        #endregion



    }
}
