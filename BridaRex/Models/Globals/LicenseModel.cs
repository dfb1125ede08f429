using BridaRex.Models.Common.License;
using BridaRex.Utils;

namespace BridaRex.Models.Globals
{
    /// <summary>
    /// The licence data the console shows: the licence of the main product, the data grouped over
    /// all licences, the licences one by one and the account data. Until a licence is loaded every
    /// entry keeps its defaults, so the licence counts as expired.
    /// </summary>
    public class LicenseModel : ModelBase
    {
        private LicenseDataModel mainProductData = new LicenseDataModel();
        private LicenseDataModel groupedData = new LicenseDataModel();
        private FastObservableCollection<LicenseInfoModel> listData = new FastObservableCollection<LicenseInfoModel>();
        private LicenseGenericDataModel genericData = new LicenseGenericDataModel();

        public LicenseDataModel MainProductData
        {
            get { return mainProductData; }
            set { Set(() => MainProductData, ref mainProductData, value); }
        }

        public LicenseDataModel GroupedData
        {
            get { return groupedData; }
            set { Set(() => GroupedData, ref groupedData, value); }
        }

        public FastObservableCollection<LicenseInfoModel> ListData
        {
            get { return listData; }
            set { Set(() => ListData, ref listData, value); }
        }

        public LicenseGenericDataModel GenericData
        {
            get { return genericData; }
            set { Set(() => GenericData, ref genericData, value); }
        }
    }
}
