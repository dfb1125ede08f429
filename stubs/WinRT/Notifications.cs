// Stands in for WinRT Windows.UI.Notifications (the OS's toast notification host): a plain in-memory
// record per app id of the toasts shown (with their content, expiry, group and popup suppression),
// emptied by History.Clear. Nothing is displayed and no toast event is ever raised.
using System;
using System.Collections.Generic;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.UI.Notifications
{
    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; private set; }
        /// <summary>
        /// ExpirationTime is stored but never read, so a toast stays in this stub's history after
        /// it expires, whereas Windows drops expired toasts from the notification history.
        /// </summary>
        public DateTimeOffset? ExpirationTime { get; set; }
        public string Group { get; set; }
        public bool SuppressPopup { get; set; }

#pragma warning disable 67
        public event TypedEventHandler<ToastNotification, object> Activated;
        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;
        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;
#pragma warning restore 67
    }

    public sealed class ToastDismissedEventArgs
    {
    }

    public sealed class ToastFailedEventArgs
    {
    }

    public sealed class ToastNotifier
    {
        private readonly string appId;

        internal ToastNotifier(string appId)
        {
            this.appId = appId;
        }

        public void Show(ToastNotification notification)
        {
            ToastNotificationManager.History.Add(appId, notification);
        }
    }

    public sealed class ToastNotificationHistory
    {
        private readonly Dictionary<string, List<ToastNotification>> shown = new Dictionary<string, List<ToastNotification>>();

        internal void Add(string appId, ToastNotification notification)
        {
            lock (shown)
            {
                List<ToastNotification> list;
                if (!shown.TryGetValue(appId, out list))
                {
                    shown[appId] = list = new List<ToastNotification>();
                }
                list.Add(notification);
            }
        }

        public void Clear(string applicationId)
        {
            lock (shown)
            {
                shown.Remove(applicationId);
            }
        }

        public IReadOnlyList<ToastNotification> GetHistory(string applicationId)
        {
            lock (shown)
            {
                List<ToastNotification> list;
                return shown.TryGetValue(applicationId, out list) ? list.ToArray() : new ToastNotification[0];
            }
        }
    }

    public static class ToastNotificationManager
    {
        private static readonly ToastNotificationHistory history = new ToastNotificationHistory();

        public static ToastNotificationHistory History
        {
            get { return history; }
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }
}
