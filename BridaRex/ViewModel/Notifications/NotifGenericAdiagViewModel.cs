using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using BridaRex.Models.Notifications;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.ViewModel.Notifications
{
    /// <summary>
    /// The shared view model of the product notifications. It takes each item from a
    /// NotificationsDataMessage addressed to it, and an action on an item is sent on as a
    /// NotificationsActionDataMessage (the item's ActionId as the action type, or CLOSE).
    /// </summary>
    public class NotifGenericAdiagViewModel : ViewModelBase
    {
        private NotifGenericAdiagModel data = null;

        public NotifGenericAdiagModel Data
        {
            get { return data; }
            set { Set(() => Data, ref data, value); }
        }

        public NotifGenericAdiagViewModel() : base(Messenger.Default)
        {
            MessengerInstance.Register<NotificationsDataMessage>(this, msg =>
            {
                if (ReferenceEquals(msg.Receptor, this))
                    Data = msg.Data as NotifGenericAdiagModel;
            });
        }

        public void PrimaryAction(NotifGenericAdiagModel item)
        {
            SendAction(item, (NotificationsActionDataMessage.ACTION_TYPES_IDS)item.ActionId);
        }

        public void CloseAction(NotifGenericAdiagModel item)
        {
            SendAction(item, NotificationsActionDataMessage.ACTION_TYPES_IDS.CLOSE);
        }

        private void SendAction(NotifGenericAdiagModel item, NotificationsActionDataMessage.ACTION_TYPES_IDS action)
        {
            NotificationsActionDataMessage msg = new NotificationsActionDataMessage(this);
            msg.Data[NotificationsActionDataMessage.NOTIFICATION_DATA] = item;
            msg.Data[NotificationsActionDataMessage.ACTION_TYPE] = action;
            MessengerInstance.Send(msg);
        }
    }
}
