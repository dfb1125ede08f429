/*
 * Holds one license's state as bindable properties: activation, expiry and grace flags, day
 * counts, expiration date text, client and activation codes, device count, version type, status
 * and product license ids. Every setter assigns through ModelBase's Set, and every getter returns
 * its field as stored except ClientID, which hides the value "0". No property is derived from
 * another, so whoever fills the model must keep flags such as IsExpired and the period flags
 * consistent.
 */
using System;
using BridaRex.Utils;

namespace BridaRex.Models.Common.License
{
    public class LicenseDataModel : ModelBase
    {
        /// <summary>
        /// Starts true, so a model that has not been filled in reads as expired; the other flags
        /// start false and the numbers start at zero.
        /// </summary>
        private bool    isExpired = true;
        private bool    isActivated;
        private bool    isEmbeddedCode;
        private bool    isUnlimited;
        private bool    isUnlimitedDevices;
        private int     licenseDays;
        private int     expiredDays;
        /// <summary>
        /// Kept as plain text; nothing in this class parses it or compares it with LicenseDays or
        /// ExpiredDays.
        /// </summary>
        private string  expirationDate = "";
        private string  clientID = "";
        private string  activationCode = "";
        private string  description = "";
        private int     devices;
        private int     versionType;
        private bool    isInPreExpiredPeriod;
        private bool    isInPostExpiredPeriod;
        private bool    isInPeriodGrace;
        private int     productLicenseId;
        /// <summary>
        /// Created per instance, so ProductLicenseIdList is never null before any ids are added.
        /// </summary>
        private FastObservableCollection<int>   productLicenseIdList = new FastObservableCollection<int>();
		private string  productLicenseIdListAsString = "Nothing";    //Nothing because it is used to initialize a combobox of product licenses and the user should always have at least one option selected
        private int     licenseStatus;

        public bool IsExpired
        {
            get { return isExpired; }
            set
            {
                Set(() => IsExpired, ref isExpired, value);
            }
        }

        public bool IsActivated
        {
            get { return isActivated; }
            set
            {
                Set(() => IsActivated, ref isActivated, value);
            }
        }
        public bool IsEmbeddedCode
        {
            get { return isEmbeddedCode; }
            set
            {
                Set(() => IsEmbeddedCode, ref isEmbeddedCode, value);
            }
        }
        /// <summary>
        /// Independent of LicenseDays and IsExpired; setting it true leaves those values as they
        /// are.
        /// </summary>
        public bool IsUnlimited
        {
            get { return isUnlimited; }
            set
            {
                Set(() => IsUnlimited, ref isUnlimited, value);
            }
        }
        public bool IsUnlimitedDevices
        {
            get { return isUnlimitedDevices; }
            set
            {
                Set(() => IsUnlimitedDevices, ref isUnlimitedDevices, value);
            }
        }

        public int LicenseDays
        {
            get { return licenseDays; }
            set
            {
                Set(() => LicenseDays, ref licenseDays, value);
            }
        }

        public int ExpiredDays
        {
            get { return expiredDays; }
            set
            {
                Set(() => ExpiredDays, ref expiredDays, value);
            }
        }
        public string ExpirationDate
        {
            get { return expirationDate; }
            set
            {
                Set(() => ExpirationDate, ref expirationDate, value);
            }

        }

        public string ClientID
        {
            get 
            {
                // A stored "0" reads back as an empty string, while "" and any other value come
                // back unchanged. The field itself keeps "0", so only reads through this getter
                // hide it.
                if (clientID.Equals("0"))
                {
                    return "";
                }
                else
                {
                    return clientID; 
                }
            }
            set
            {
                Set(() => ClientID, ref clientID, value);
            }
        }
        public string ActivationCode
        {
            get { return activationCode; }
            set
            {
                Set(() => ActivationCode, ref activationCode, value);
            }

        }

        public string Description
        {
            get { return description; }
            set
            {
                Set(() => Description, ref description, value);
            }

        }
        /// <summary>
        /// A plain int count; IsUnlimitedDevices is a separate flag and does not change what
        /// Devices returns.
        /// </summary>
        public int Devices
        {
            get { return devices; }
            set
            {
                Set(() => Devices, ref devices, value);
            }
        }

        public int VersionType
        {
            get { return versionType; }
            set
            {
                Set(() => VersionType, ref versionType, value);
            }
        }
        
        /// <summary>
        /// The pre-expired, post-expired and grace flags are independent bools, so more than one
        /// can be true at once unless the code filling the model prevents it.
        /// </summary>
        public bool IsInPreExpiredPeriod
        {
            get { return isInPreExpiredPeriod; }
            set
            {
                Set(() => IsInPreExpiredPeriod, ref isInPreExpiredPeriod, value);
            }
        }

        public bool IsInPostExpiredPeriod
        {
            get { return isInPostExpiredPeriod; }
            set
            {
                Set(() => IsInPostExpiredPeriod, ref isInPostExpiredPeriod, value);
            }
        }

        public bool IsInPeriodGrace
        {
            get { return isInPeriodGrace; }
            set
            {
                Set(() => IsInPeriodGrace, ref isInPeriodGrace, value);
            }
        }

        public int ProductLicenseId
        {
            get
            {
                return productLicenseId;
            }
            set
            {
                Set(() => ProductLicenseId, ref productLicenseId, value);
            }
        }

        public FastObservableCollection<int> ProductLicenseIdList
        {
            get
            {
                return productLicenseIdList;
            }
            // Assigning swaps in a different collection instance; any code that kept a reference
            // to the previous collection still holds that old instance.
            set
            {
                Set(() => ProductLicenseIdList, ref productLicenseIdList, value);
            }
        }

        /// <summary>
        /// Stored separately from ProductLicenseIdList; setting either one does not update the
        /// other.
        /// </summary>
        public string ProductLicenseIdListAsString
        {
            get
            {
                return productLicenseIdListAsString;
            }
            set
            {
                Set(() => ProductLicenseIdListAsString, ref productLicenseIdListAsString, value);
            }
        }

        /// <summary>
        /// A plain int with no range check; this class does not tie it to any enum.
        /// </summary>
        public int LicenseStatus
        {
            get 
            {
                return licenseStatus;
            }
            set
            {
                Set(() => this.LicenseStatus, ref licenseStatus, value);
            }
        }

    }
}
