/*
 * Bindable account-level license data: whether a my-account id exists and has been validated, by
 * the user or otherwise, plus the email, account id, version type and product id. Strings start
 * empty and flags start false, and every setter assigns through ModelBase's Set with a
 * this-qualified property expression.
 */
namespace BridaRex.Models.Common.License
{
    public class LicenseGenericDataModel : ModelBase
    {
        /// <summary>
        /// Stored independently of MyAccountID, so an empty MyAccountID does not make this false.
        /// </summary>
        private bool    hasIdMyAccount;
        /// <summary>
        /// MyAccountValidated and MyAccountValidatedByUser are separate flags; setting one leaves
        /// the other unchanged.
        /// </summary>
        private bool    myAccountValidated;
        private bool    myAccountValidatedByUser;
        private string  email = "";
        private string  myAccountID = "";
        /// <summary>
        /// Separate from LicenseDataModel.VersionType; nothing in this class copies one into the
        /// other.
        /// </summary>
        private int     versionType;
        private string  productID = "";

        public bool HasIdMyAccount
        {
            get
            {
                return this.hasIdMyAccount;
            }
            set
            {
                Set(() => this.HasIdMyAccount, ref hasIdMyAccount, value);
            }
        }

        public bool MyAccountValidated
        {
            get
            {
                return this.myAccountValidated;
            }
            set
            {
                Set(() => this.MyAccountValidated, ref myAccountValidated, value);
            }
        }

        public bool MyAccountValidatedByUser
        {
            get
            {
                return this.myAccountValidatedByUser;
            }
            set
            {
                Set(() => this.MyAccountValidatedByUser, ref myAccountValidatedByUser, value);
            }
        }

        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                Set(() => this.Email, ref email, value);
            }
        }
        public string MyAccountID
        {
            get
            {
                return this.myAccountID;
            }
            set
            {
                Set(() => this.MyAccountID, ref myAccountID, value);
            }
        }

        public int VersionType
        {
            get
            {
                return this.versionType;
            }
            set
            {
                Set(() => this.VersionType, ref versionType, value);
            }
        }

        public string ProductID
        {
            get
            {
                return this.productID;
            }
            set
            {
                Set(() => this.ProductID, ref productID, value);
            }
        }

    }
}
