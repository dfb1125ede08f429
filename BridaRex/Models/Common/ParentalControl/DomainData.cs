/*
 * Holds one domain row for data binding: the URL, a date and an hour each kept both as text and as
 * an integer stamp, an access count with its percentage and bar colour, an allow/deny type and an
 * all-domains flag. Every setter stores through ModelBase.Set, which raises the change notice.
 * DisplayString is rebuilt from Counter on each read, so the Counter setter also raises it to make
 * bindings fetch the new text.
 */
using PSCCGUIUtilsLib;
using NdkCoreApiLib;
using BridaRex.Utils;

namespace BridaRex.Models.Common.ParentalControl
{
    public class DomainData : ModelBase
    {
        /// <summary>
        /// ALLOW is 0 and DENY is 1; type starts at ALLOW.
        /// </summary>
        private enum TYPE { ALLOW, DENY };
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
        /// Set independently of Date; neither setter updates the other.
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

        public string hour = "";
        public string Hour
        {
            get
            {
                return hour;
            }
            set
            {
                Set(() => Hour, ref hour, value);
            }
        }

        public int hourTimeStamp = 0;
        public int HourTimeStamp
        {
            get
            {
                return hourTimeStamp;
            }
            set
            {
                Set(() => HourTimeStamp, ref hourTimeStamp, value);
            }
        }
        public int counter = 0;
        public int Counter
        {
            get
            {
                return counter;
            }
            set
            {
                Set(() => Counter, ref counter, value);
                RaisePropertyChanged("DisplayString");
            }
        }

        public int percent = 0;
        public int Percent
        {
            get
            {
                return percent;
            }
            set
            {
                Set(() => Percent, ref percent, value);
            }
        }

        public string barColor = null;
        public string BarColor
        {
            get
            {
                return barColor;
            }
            set
            {
                Set(() => BarColor, ref barColor, value);
            }
        }

        public int type = (int)TYPE.ALLOW;
        public int Type
        {
            get
            {
                return type;
            }
            set
            {
                Set(() => Type, ref type, value);
            }
        }
        public bool isDomainAll = false;
        public bool IsDomainAll
        {
            get
            {
                return isDomainAll;
            }
            set
            {
                Set(() => IsDomainAll, ref isDomainAll, value);
            }
        }
        public string displayString = null;
        public string DisplayString
        {
            get
            {
                // The all-domains row shows a single space instead of a count.
                if (isDomainAll)
                    return " ";
                // The format has three sections: positive counts get digit grouping, negative ones
                // are wrapped in parentheses (-5 gives "(5)"), and zero prints as "0". The
                // translated word is appended after a space.
                return Counter.ToString("#,#.;(0);0") + " " + Translator.UATranslate("accesos");
            }
            set
            {
                Set(() => DisplayString, ref displayString, value);
            }
        }
    }
}
