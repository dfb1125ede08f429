using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using BridaRex.Models.Alerts;
using BridaRex.Utils;

namespace BridaRex.ViewModel.Alerts
{
    /// <summary>
    /// Base of the alert screens. The alert group arrives with AlertInitMessage or
    /// AlertRefreshMessage addressed to this view model. An answer goes to the alert pool and is
    /// then announced with AlertResponseMessage; closing without an answer discards the alert
    /// and announces AlertClosingMessage.
    /// </summary>
    public class AlertsGenericViewModel : ViewModelBase
    {
        public ICommand PrimaryActionCommand { get; private set; }
        public ICommand SecondaryActionCommand { get; private set; }
        public ICommand CloseActionCommand { get; private set; }

        public ExportedData DataModel { get; set; }

        public AlertsGenericViewModel() : base(Messenger.Default)
        {
            DataModel = new ExportedData();
            PrimaryActionCommand = new RelayCommand<RoutedEventArgs>(PrimaryAction);
            SecondaryActionCommand = new RelayCommand<RoutedEventArgs>(SecondaryAction);
            CloseActionCommand = new RelayCommand(CloseAction);
        }

        public virtual void InitializeEx()
        {
            MessengerInstance.Register<MessengerTokens.AlertInitMessage>(this, msg => { if (ReferenceEquals(msg.Receptor, this)) RefreshData(msg.AlertData); });
            MessengerInstance.Register<MessengerTokens.AlertRefreshMessage>(this, msg => { if (ReferenceEquals(msg.Receptor, this)) RefreshData(msg.Data); });
        }

        public virtual void FinalizeEx()
        {
            MessengerInstance.Unregister<MessengerTokens.AlertInitMessage>(this);
            MessengerInstance.Unregister<MessengerTokens.AlertRefreshMessage>(this);
        }

        public virtual void PrimaryAction(RoutedEventArgs obj) { }

        public virtual void SecondaryAction(RoutedEventArgs obj) { }

        /// <summary>
        /// Answers the current alert with the given result code.
        /// </summary>
        public void DoResult(uint result, object extraData)
        {
            if (DataModel.LocalData != null && DataModel.LocalData.Answer(result))
                MessengerInstance.Send(new MessengerTokens.AlertResponseMessage(DataModel.LocalData.Guid, result));
        }

        void CloseAction()
        {
            string guid = null;
            if (DataModel.LocalData != null)
            {
                guid = DataModel.LocalData.Guid;
                // The same value the toast manager uses when an alert is dismissed unanswered.
                DataModel.LocalData.Answer(uint.MaxValue);
            }
            MessengerInstance.Send(new MessengerTokens.AlertClosingMessage(guid));
        }

        void RefreshData(NdkCoreApiLib.INDKStringMap data)
        {
            if (DataModel.LocalData != null) DataModel.LocalData.Refresh(data);
        }

        public class ExportedData : ObservableObject
        {
            private AlertsGenericModel localDataModel = null;

            public GlobalDataModel GlobalData { get { return GlobalDataModel.Instance; } }

            public AlertsGenericModel LocalData
            {
                get { return localDataModel; }
                set { Set(() => LocalData, ref localDataModel, value); }
            }
        }
    }
}
