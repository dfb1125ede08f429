/*
 * Holds one visited-URL row for data binding: the address, its category, a date and a time both as
 * text and as integer stamps, and a status text. Each setter only stores its value through
 * ModelBase.Set, which raises the change notice. No setter derives or updates another field, so
 * callers must keep each text and its stamp in step.
 */
using PSCCGUIUtilsLib;
using NdkCoreApiLib;
using BridaRex.Utils;

namespace BridaRex.Models.Common.ParentalControl
{
   public class UrlData : ModelBase
   {
       public string url = "";
       public string Url
       {
           get
           {
               return url;
           }
           set
           {
               Set(() => Url, ref url, value);
           }
       }
       /// <summary>
       /// Plain text here, not an id resolved through the category maps.
       /// </summary>
       public string category = "";
       public string Category
       {
           get
           {
               return category;
           }
           set
           {
               Set(() => Category, ref category, value);
           }
       }
       public string date = "";
       public string Date
       {
           get
           {
               return date;
           }
           set
           {
               Set(() => Date, ref date, value);
           }
       }
       /// <summary>
       /// Integer stamp paired with Date; it stays 0 unless the caller sets it.
       /// </summary>
       public int dateTimeStamp = 0;
       public int DateTimeStamp
       {
           get
           {
               return dateTimeStamp;
           }
           set
           {
               Set(() => DateTimeStamp, ref dateTimeStamp, value);
           }
       }

       public string time = "";
       public string Time
       {
           get
           {
               return time;
           }
           set
           {
               Set(() => Time, ref time, value);
           }
       }
       public int timeTimeStamp = 0;
       public int TimeTimeStamp
       {
           get
           {
               return timeTimeStamp;
           }
           set
           {
               Set(() => TimeTimeStamp, ref timeTimeStamp, value);
           }
       }

       public string status = "";
       public string Status
       {
           get
           {
               return status;
           }
           set
           {
               Set(() => Status, ref status, value);
           }
       }
   }
}
