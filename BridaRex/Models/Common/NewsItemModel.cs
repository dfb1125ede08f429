/*
 * Bindable news entry holding a guid, date text, an Int64 date, a title, a description, an image
 * path, a url, and critical and read flags. Guid, Date, Title and Description start empty, while
 * ImageFullPath and Url start null. Every setter assigns through ModelBase's Set.
 */
using System;

namespace BridaRex.Models.Common
{
    public class NewsItemModel : ModelBase
    {
        /// <summary>
        /// Held as a string rather than a System.Guid, so any text is accepted without a format
        /// check.
        /// </summary>
        private string  guid = "";
        private string  date = "";
        private string  title = "";
        private string  description = "";
        private string  imageFullPath;
        /// <summary>
        /// Stored apart from Date; setting one never updates the other, so both must be filled for
        /// them to agree.
        /// </summary>
        private Int64   dateInUnixTime;
        private string  url;
        private bool    isCritical;
        /// <summary>
        /// IsReaded and IsCritical both start false, and no other property changes them.
        /// </summary>
        private bool    isReaded;


        public string Guid
        {
            get
            {
                return this.guid;
            }
            set
            {
                Set(() => this.Guid, ref guid, value);
            }
        }

        public string ImageFullPath
        {
            get
            {
                return this.imageFullPath;
            }
            set
            {
                Set(() => this.ImageFullPath, ref imageFullPath, value);
            }
        }

        public string Date
        {
            get
            {
                return this.date;
            }
            set
            {
                Set(() => this.Date, ref date, value);
            }
        }

        public Int64 DateInUnixTime
        {
            get
            {
                return this.dateInUnixTime;
            }
            set
            {
                Set(() => this.DateInUnixTime, ref dateInUnixTime, value);
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                Set(() => this.Title, ref title, value);
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                Set(() => this.Description, ref description, value);
            }
        }

        public string Url
        {
            get
            {
                return this.url;
            }
            set
            {
                Set(() => this.Url, ref url, value);
            }
        }

        public bool IsCritical
        {
            get
            {
                return this.isCritical;
            }
            set
            {
                Set(() => this.IsCritical, ref isCritical, value);
            }
        }
        public bool IsReaded
        {
            get
            {
                return this.isReaded;
            }
            set
            {
                Set(()=> this.IsReaded, ref isReaded, value);
            }
        }
    }
}
