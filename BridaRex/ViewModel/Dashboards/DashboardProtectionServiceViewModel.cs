/*
 * Exposes a protection-service dashboard model and the global data model to a view through one
 * wrapper object, and refreshes the dashboard model when the messenger delivers a matching refresh
 * message. The constructor builds the wrapper first and then registers for RefreshMessage, so the
 * handler can reach DataModel.LocalData.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using BridaRex.Utils;
using static BridaRex.Utils.MessengerTokens;
using BridaRex.Models;
using BridaRex.Models.Dashboards;

namespace BridaRex.ViewModel.Dashboards
{
    public class DashboardProtectionServiceViewModel : ViewModelBase
    {
        //export to view model
        public ExportedData dataModel = null;

        #region initialize

        public DashboardProtectionServiceViewModel()
        {
            dataModel = new ExportedData();

            // Every RefreshMessage sent on this messenger reaches Refresh, which does the token
            // filtering itself.
            MessengerInstance.Register<RefreshMessage>(this, Refresh);
        }

        //refresh on message
        private void Refresh(RefreshMessage obj)
        {
            // Null messages are ignored, and so are messages carrying any other token.
            if (obj == null) return;

            if (obj.TokenId == Tokens.DASHBOARD_PROTECTION_SERVICE)
            {
                DataModel.LocalData.Refresh();
            }
        }

        #endregion

        #region properties

        public ExportedData DataModel
        {
            get { return dataModel; }
            set { dataModel = value; }
        }

        public class ExportedData : ObservableObject
        {
            public DashboardProtectionServiceModel localDataModel = null;
            public GlobalDataModel globalDataModel = null;

            public ExportedData()
            {
                localDataModel = new DashboardProtectionServiceModel();
                // The local model is initialized here, before any view can bind to it.
                localDataModel.InitializeEx();

                // The global model is taken from the static GlobalDataModel.Instance rather than
                // created per view model.
                globalDataModel = GlobalDataModel.Instance;
            }

            public GlobalDataModel GlobalData
            {
                get { return globalDataModel; }
                set { globalDataModel = value; }
            }

            public DashboardProtectionServiceModel LocalData
            {
                get { return localDataModel; }
                set { localDataModel = value; }
            }
        }

        #endregion
    }
}
