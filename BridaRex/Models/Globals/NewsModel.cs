/*
 * Holds all news items, the subset flagged critical, and how many critical items are still unread.
 * The data is loaded from the "PSCCGUIUtils.News" object obtained through an NDK proxy.
 * InitializeEx registers for "NewsUpdate" and loads once, and each non-null notification reruns
 * Refresh, which rebuilds both collections from scratch. Critical items are the same instances in
 * both collections, so an item found by guid in the critical list is shared with the full list.
 */
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using BridaRex.Models.Common;
using BridaRex.Models.Listeners;
using BridaRex.Utils;
using System;
using System.Collections.Generic;

namespace BridaRex.Models.Globals
{
    public class NewsModel : ModelBase
    {
        private NDKProxy ndk;

        private GenericListener changeslistener = new GenericListener();

        private FastObservableCollection<NewsItemModel> listNews = new FastObservableCollection<NewsItemModel>();
        private FastObservableCollection<NewsItemModel> listCriticalsNews = new FastObservableCollection<NewsItemModel>();
        /// <summary>
        /// Counts items that are critical and whose ReadStatus is false. It is recomputed only by
        /// Refresh.
        /// </summary>
        private int criticalsNoReadedCount;

        public NewsModel() : base()
        {
            // The proxy is obtained once, from a named data file, and reused by every Refresh.
            ndk = NDKProxy.getInstance("PSUAConsole.dat");
        }

        public override void InitializeEx()
        {
            base.InitializeEx();
            changeslistener.NotifCallback += NotificationChanges;
            SubscribeTochanges();
            Refresh();
        }

        public override void FinalizeEx()
        {
            UnsubscribeTochanges();
        }

        public FastObservableCollection<NewsItemModel> ListNews
        {
            get
            {
                return listNews;
            }
            set
            {
                Set(() => ListNews, ref listNews, value);
            }
        }

        public FastObservableCollection<NewsItemModel> ListCriticalsNews
        {
            get
            {
                return listCriticalsNews;
            }
            set
            {
                Set(() => ListCriticalsNews, ref listCriticalsNews, value);
            }
        }

        public int CriticalsNoReadedCount
        {
            get
            {
                return criticalsNoReadedCount;
            }
            set
            {
                Set(() => CriticalsNoReadedCount, ref criticalsNoReadedCount, value);
            }
        }

        /// <summary>
        /// Searches only the critical list, in order, and returns the first item whose Guid matches
        /// exactly. It returns null when none matches, including for the guid of a non-critical
        /// item.
        /// </summary>
        public NewsItemModel GetCriticalNewsByGuid(string guid)
        {
            NewsItemModel model = null;
            foreach (NewsItemModel item in ListCriticalsNews)
            {
                if (item.Guid == guid)
                {
                    model = item;
                    break;
                }
            }
            return model;
        }
        private void SubscribeTochanges()
        {
            SubscriptorUtils.registerSuscription("NewsUpdate", changeslistener);
        }

        private void UnsubscribeTochanges()
        {
            SubscriptorUtils.unRegisterSuscription("NewsUpdate", changeslistener);
        }

        public void NotificationChanges(INDKEvent ndkEvent)
        {
            // Null events are ignored, so the collections keep their current contents.
            if (ndkEvent != null)
            {
                Refresh();
            }
        }

        public override void Refresh()
        {
            // The counter and both collections are reset before any COM call. If the news object,
            // its map or the "All" list is unavailable, the model ends up empty with a count of
            // zero.
            CriticalsNoReadedCount = 0;
            ListNews.Clear();
            ListCriticalsNews.Clear();

            ICGUINews newsObj = ndk.getObject("PSCCGUIUtils.News") as ICGUINews;
            if (newsObj != null)
            {
                INDKStringMap ptrMapNews = null;
                COMUtils.CallMethod(() => { ptrMapNews = newsObj.GetNews() as INDKStringMap; });
                if (ptrMapNews != null)
                {
                    INDKList listNews = null;
                    COMUtils.CallMethod(() => { listNews = ptrMapNews.GetElement("All") as INDKList; });
                    if (listNews != null)
                    {
                        long countNews = 0;
                        // Items are gathered in plain lists and added with one AddItems call per
                        // collection at the end, instead of one Add per item into the observable
                        // collections.
                        List<NewsItemModel> tempAllItemsList = new List<NewsItemModel>();
                        List<NewsItemModel> tempCriticalsItemsList = new List<NewsItemModel>();

                        COMUtils.CallMethod(() => { countNews = listNews.GetSize(); });
                        // GetSize returns a long that is compared against an int index. Elements
                        // that are not string maps are skipped.
                        for (int i = 0; i < countNews; i++)
                        {
                            INDKStringMap ptrMapNewsData = null;
                            COMUtils.CallMethod(() => { ptrMapNewsData = listNews.GetAt(i) as INDKStringMap; });
                            if (ptrMapNewsData != null)
                            {
                                NewsItemModel newItem = new NewsItemModel();


                                COMUtils.CallMethod(() => { newItem.Guid = ptrMapNewsData.GetElement("Guid").ToString(); });
                                COMUtils.CallMethod(() => { newItem.ImageFullPath = ptrMapNewsData.GetElement("ImagePath").ToString(); });
                                COMUtils.CallMethod(() => { newItem.Title = ptrMapNewsData.GetElement("Title").ToString(); });
                                COMUtils.CallMethod(() => { newItem.Description = ptrMapNewsData.GetElement("Description").ToString(); });
                                // PubDate is treated as Unix time, converted with Convert.ToInt32,
                                // and formatted by TimeUtils in its local format.
                                COMUtils.CallMethod(() => { newItem.Date = BridaRex.Utils.TimeUtils.GetUnixTimeAsString(Convert.ToInt32(ptrMapNewsData.GetElement("PubDate")), TimeUtils.FORMAT_TYPE.LOCAL_FORMAT); });
                                COMUtils.CallMethod(() => { newItem.Url = ptrMapNewsData.GetElement("UrlLink").ToString(); });
                                // Convert.ToBoolean on a string accepts only "True" or "False" in
                                // any letter case; any other text throws FormatException.
                                COMUtils.CallMethod(() => { newItem.IsCritical = Convert.ToBoolean(ptrMapNewsData.GetElement("IsCritical").ToString()); });
                                COMUtils.CallMethod(() => { newItem.IsReaded = Convert.ToBoolean(ptrMapNewsData.GetElement("ReadStatus").ToString()); });

                                tempAllItemsList.Add(newItem);
                                // Every item goes into the full list, and critical ones also go
                                // into the critical list. Only unread critical ones raise the
                                // counter: for example, three critical items with one read give a
                                // count of two.
                                if (newItem.IsCritical)
                                {
                                    tempCriticalsItemsList.Add(newItem);
                                    if (!newItem.IsReaded)
                                    {
                                        CriticalsNoReadedCount++;
                                    }
                                }

                            }
                        }
                        ListNews.AddItems(tempAllItemsList);
                        ListCriticalsNews.AddItems(tempCriticalsItemsList);
                    }
                }
            }
        }
    }
}
