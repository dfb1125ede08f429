/*
 * Value converters that take an image file name or a colour key from ConverterParameter, not from
 * the bound value, and resolve it against GlobalDataModel.Instance.WhiteMarkData and the product
 * images folder. Image files are read fully into memory and either decoded to a cached BitmapFrame
 * or returned as a raw MemoryStream. Colour keys are looked up in the WhiteMarkData colour table
 * and returned as a Color or as its string form. Each Convert logs any exception and then returns
 * null, and each ConvertBack returns its input unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using BridaRex.Utils;
using System.Drawing;
using System.IO;

namespace BridaRex.Converters
{
    public class WhiteMarkImageConverter : BaseConverter, System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a string parameter selects the file; a null or non-string parameter returns
            // null without logging.
            string imagePath = parameter as string;
            object result = null;

            if (imagePath != null)
            {
                try
                {
                    // The cache is keyed by the parameter text, so a cached image is returned
                    // without touching the disk.
                    result = GlobalDataModel.Instance.WhiteMarkData.GetImageFromCache(imagePath);

                    if (result == null)
                    {
                        // The full path is the images folder and the parameter joined by plain
                        // concatenation, with no separator added.
                        FileStream stream = new FileStream(ProductPaths.getImagesPath() + imagePath, FileMode.Open, FileAccess.Read);

                        // Copying into memory gives the decoder a stream that does not depend on
                        // the file, so the file can be closed right after decoding.
                        MemoryStream memStream = new MemoryStream();
                        stream.CopyTo(memStream);
                        memStream.Seek(0, SeekOrigin.Begin);

                        // The extension test is a case-sensitive substring match, so the branch
                        // depends on the exact spelling in the parameter.
                        if (imagePath.Contains(".jpg") ||
                            imagePath.Contains(".jpeg"))
                        {
                            memStream.Seek(0, SeekOrigin.Begin);
                            // JPEG files get an explicit decoder with PreservePixelFormat, which
                            // keeps the file's own pixel format. Other files let
                            // BitmapFrame.Create choose a decoder from the stream.
                            JpegBitmapDecoder decoder = new JpegBitmapDecoder(memStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                            result = BitmapFrame.Create(decoder.Frames[0]);
                        }
                        else
                            result = BitmapFrame.Create(memStream);

                        stream.Close();
                        // Only an image that decoded without an exception reaches the cache. A
                        // failure earlier leaves the cache untouched, so the next call tries
                        // again.
                        GlobalDataModel.Instance.WhiteMarkData.AddImageToCache(imagePath, result);
                    }

                }
                catch (Exception e)
                {
                    // A missing file or a decode failure ends here, and the binding receives null.
                    Logger.GetLogger().TraceMessage(Logger.CONVERTERS_AREA, Logger.LogLevel.Error, "Error converting to image whitemark file. Error {0}", e.Message);
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        #endregion
    }

    public class WhiteMarkImageConverterColorString : BaseConverter, System.Windows.Data.IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;

            if (parameter != null)
            {
                try
                {
                    // The parameter text is the colour key; an entry that is not a SolidColorBrush
                    // gives null.
                    SolidColorBrush tmp = GlobalDataModel.Instance.WhiteMarkData.Colors[parameter.ToString()] as SolidColorBrush;
                   
                    
                    if (tmp != null)
                    {
                         result = tmp.Color;
                    }

                }
                catch (Exception e)
                {
                    Logger.GetLogger().TraceMessage(Logger.CONVERTERS_AREA, Logger.LogLevel.Error, "Error converting whitemark brush to color. Error {0}", e.Message);
                }
            }
            // Color.ToString gives the #AARRGGBB hex form, for example #FF000000 for opaque black.
            return result != null ? result.ToString() : null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        #endregion
    }


    public class WhiteMarkImageConverterBrushToColor : BaseConverter, System.Windows.Data.IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Same lookup as the string variant, but it returns the Color struct itself for targets
        /// typed as Color.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;

            if (parameter != null)
            {
                try
                {
                    SolidColorBrush tmp = GlobalDataModel.Instance.WhiteMarkData.Colors[parameter.ToString()] as SolidColorBrush;


                    if (tmp != null)
                    {
                        result = tmp.Color;
                    }

                }
                catch (Exception e)
                {
                    Logger.GetLogger().TraceMessage(Logger.CONVERTERS_AREA, Logger.LogLevel.Error, "Error converting whitemark brush to color. Error {0}", e.Message);
                }
            }
            return result;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        #endregion
    }

    /// <summary>
    /// Returns a new MemoryStream on each call, with no caching, so no two bindings share one
    /// stream.
    /// </summary>
    class WhiteMarkImageStreamConverter : BaseConverter, System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string imagePath = parameter as string;
            object result = null;

            if (imagePath != null)
            {
                try
                {
                    string filePath = ProductPaths.getImagesPath() + imagePath;
                    FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    MemoryStream memStream = new MemoryStream();
                    stream.CopyTo(memStream);
                    // Rewinding is needed; otherwise a reader would start at the end and find no
                    // data.
                    memStream.Position = 0;
                    result = memStream;
                    stream.Close();

                }
                catch (Exception e)
                {
                    Logger.GetLogger().TraceMessage(Logger.CONVERTERS_AREA, Logger.LogLevel.Error, "Error converting to image whitemark file. Error {0}", e.Message);
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        #endregion
    }
}
