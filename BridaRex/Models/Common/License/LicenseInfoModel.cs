/*
 * Extends LicenseDataModel with display state: a status, an action, and flags for showing the
 * activation code and the details. It can be built empty or as a partial copy of another
 * LicenseDataModel.
 */
using System;
using BridaRex.Utils;
namespace BridaRex.Models.Common.License
{
    public class LicenseInfoModel : LicenseDataModel
    {
        /// <summary>
        /// Status and Action are plain ints; these enums give named values, but nothing in the
        /// class converts between them.
        /// </summary>
        public enum StatusLicenses {ACTIVE = 0, PREEXPIRED = 1, EXPIRED = 2};
        public int status;

        public enum ActionLicense {NONE = 0, RENEWAL = 1, UPSEL = 2, UPDATETOPRO = 3, SUBSCRIBE = 4};
        
        public bool showActivationCode = true;

        private bool showDetails;
        private int action;

        public LicenseInfoModel(LicenseDataModel data)
        {
            // Copies only nine properties, so IsExpired keeps its true default and the other
            // flags, ids and status stay at their defaults. ClientID is read through its getter,
            // so a source "0" arrives as "". string.Copy throws on null, so the copied source
            // strings must be non-null.
            ActivationCode = string.Copy(data.ActivationCode);
            ClientID = string.Copy(data.ClientID);
            VersionType = data.VersionType;
            Description = string.Copy(data.Description);
            ExpirationDate = string.Copy(data.ExpirationDate);
            Devices = data.Devices;
            LicenseDays = data.LicenseDays;
            IsUnlimited = data.IsUnlimited;
            IsUnlimitedDevices = data.IsUnlimitedDevices;
        }
        public LicenseInfoModel()
        {
        }
        public int Status
        {
            get { return status; }
            set
            {
                Set(() => Status, ref status, value);
            }
        }

        public bool ShowActivationCode
        {
            get { return showActivationCode; }
            set
            {
                Set(() => ShowActivationCode, ref showActivationCode, value);
            }
        }

        public bool ShowDetails
        {
            get { return showDetails; }
            set
            {
                Set(() => ShowDetails, ref showDetails, value);
            }
        }

        public int Action
        {
            get
            { 
                return this.action;
            }
            set
            {
                Set(() => this.Action, ref this.action, value);
            }
        }

    }
}
