/*
 * Turns the relative image path given as the binding parameter into a WPF bitmap, ignoring the
 * bound value. Decoded images are cached in GlobalDataModel.Instance.WhiteMarkData under that
 * path, so later bindings to the same path reuse one instance.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.IO;

using BridaRex.Utils;

namespace BridaRex.Converters
{
    public class WhiteMarkImageConverter : BaseConverter, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string imagePath = parameter as string;
            Object imageSource = null;
            if(imagePath != null)
            {
                try
                {
                    // A cache hit returns at once and skips all file reading; the key is the raw
                    // parameter string, so paths that differ only in spelling are cached apart.
                    imageSource = GlobalDataModel.Instance.WhiteMarkData.GetImageFromCache(imagePath);

                    if(imageSource == null)
                    {
                        // The parameter is appended to the images path as-is, with no separator
                        // added between them.
                        FileStream fs = new FileStream(ProductPaths.getImagesPath() + imagePath, FileMode.Open, FileAccess.Read);
                        MemoryStream memoryStream = new MemoryStream();
                        fs.CopyTo(memoryStream);

                        // The test is case-sensitive and matches anywhere in the path, so
                        // "logo.JPG" takes the generic branch below.
                        if(imagePath.Contains(".jpg") || imagePath.Contains(".jpeg"))
                        {
                            // CopyTo left the position at the end, so the stream must be rewound
                            // or the decoder sees no bytes.
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            JpegBitmapDecoder decoder = new JpegBitmapDecoder(memoryStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                            // Only the first frame of the JPEG is used.
                            imageSource = BitmapFrame.Create(decoder.Frames[0] as BitmapSource);
                        }
                        else
                        {
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            imageSource = BitmapFrame.Create(memoryStream);
                        }

                        fs.Close();

                        GlobalDataModel.Instance.WhiteMarkData.AddImageToCache(imagePath, imageSource);
                    }
                }
                catch(Exception e)
                {
                    // Any failure, such as a missing file or undecodable data, is logged and the
                    // method goes on to return imageSource, normally still null.
                    Logger.GetLogger().TraceMessage("CONVERTERS_AREA", Logger.LogLevel.Error, "Error converting to image whitemark file. Error {0}", e.Message);
                }
            }

            return imageSource;
        }

        /// <summary>
        /// Values pass back unchanged.
        /// </summary>
        public Object ConvertBack(Object value,Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
