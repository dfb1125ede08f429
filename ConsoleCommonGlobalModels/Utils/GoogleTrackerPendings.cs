/*
 * Keeps a process-wide queue of pending tracking URLs, persisted as JSON in pendTracks.dat under
 * the common app data folder. The single instance loads that file when it is created. Add and
 * Remove change only the in-memory list under one static lock, and Save writes or deletes the
 * file, so changes survive a restart only after Save. Each item carries a retry count and a last
 * send time; re-adding an existing item raises its count until a limit and then drops it.
 * GetPendingItem exposes the head of the queue.
 */
using BridaRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace ConsoleCommonGlobalModels.Utils
{
    public class GoogleTrackerPendings
    {
        /// <summary>
        /// This static lock is shared by Instance and every mutating method. Monitor locks are
        /// reentrant, so the constructor's Load and Add's call to Remove can take it again on the
        /// same thread.
        /// </summary>
        private static readonly object syncLock = new object();
        private static GoogleTrackerPendings instance = null;

        /// <summary>
        /// In-memory queue, replaced by the deserialized list on Load; it stays the source of truth
        /// until Save writes it out.
        /// </summary>
        private List<GoogleTrackerPendingsItem> ListPendingItems = new List<GoogleTrackerPendingsItem>();

        private string cachePath = "";

        /// <summary>
        /// Private, so instances come only from Instance; loading the file here restores the queue
        /// on first access.
        /// </summary>
        private GoogleTrackerPendings()
        {
            cachePath = ProductPaths.getCommonAppDataPath() + @"\pendTracks.dat";
            Load();
        }

        public static GoogleTrackerPendings Instance()
        {
            // Creation happens inside the lock, so concurrent first calls build only one instance.
            lock (syncLock)
            {
                if (instance == null)
                {
                    instance = new GoogleTrackerPendings();
                }
            }

            return instance;
        }

        /// <summary>
        /// Records a send attempt for an item. Matching is by reference, because Get compares with
        /// == and the item type does not overload it, so a new item with the same Url counts as
        /// new.
        /// </summary>
        public void Add(GoogleTrackerPendingsItem itemToAdd)
        {
            lock (syncLock)
            {
                try
                {
                    GoogleTrackerPendingsItem item = this.Get(itemToAdd);

                    if (item == null)
                    {
                        Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "The item is new. Adding url: {0}", itemToAdd.Url);
                        itemToAdd.LastSendtime = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now);
                        ListPendingItems.Add(itemToAdd);
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "The item already exists. Check if raised max tries. Url: {0}", item.Url);

                        // Trace with Tries starting at 0: the second through fifth Add of the same
                        // instance raise Tries to 1, 2, 3 and 4, and the sixth Add removes it.
                        if (item.Tries >= 4)
                        {
                            Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Max tries raised, deleted. Url: {0}", item.Url);
                            this.Remove(item);
                        }
                        else
                        {
                            item.LastSendtime = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now);
                            item.Tries++;
                            Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Max tries NOT raised, Increment counter to {0}. Url: {1}", item.Tries, item.Url);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Error add new pending item. Exception: {0}", e.ToString());
                }
            }
        }

        /// <summary>
        /// Unlike the other overload, this one makes no duplicate check, so the same URL can be
        /// queued more than once, each copy with Tries 0.
        /// </summary>
        public void Add(string url)
        {
            lock (syncLock)
            {
                try
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Adding pending track url: {0}", url);
                    GoogleTrackerPendingsItem item = new GoogleTrackerPendingsItem();
                    item.Url = url;
                    item.LastSendtime = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now);
                    ListPendingItems.Add(item);
                }
                catch (Exception e)
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Error add new pending item. Exception: {0}", e.ToString());
                }
            }
        }

        public void Remove(GoogleTrackerPendingsItem itemToRemoved)
        {
            lock (syncLock)
            {
                bool result = false;

                if (itemToRemoved != null)
                {
                    // List.Remove also uses reference equality and returns false when the item is
                    // absent, which only changes the log message.
                    result = ListPendingItems.Remove(itemToRemoved);
                }

                if (result)
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Item removed. Count: {0} Url: {1}", this.ListPendingItems.Count, itemToRemoved.Url);
                }
                else
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Item NOT removed. Count: {0} Url: {1}", this.ListPendingItems.Count, itemToRemoved.Url);
                }
            }
        }

        /// <summary>
        /// Removes only the first item whose Url matches exactly; later duplicates stay queued.
        /// </summary>
        public void Remove(string url)
        {
            lock (syncLock)
            {
                GoogleTrackerPendingsItem deleteItem = null;

                if (ListPendingItems != null && ListPendingItems.Count > 0)
                {
                    foreach (GoogleTrackerPendingsItem item in ListPendingItems)
                    {
                        if (item.Url == url)
                        {
                            deleteItem = item;
                            break;
                        }
                    }
                }

                if (deleteItem != null)
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Item removed. Url: {0}", deleteItem.Url);
                    ListPendingItems.Remove(deleteItem);
                }
                else
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Item not exist, not removed.");
                }
            }
        }

        /// <summary>
        /// Persists the queue: an empty list deletes the file, and otherwise the whole list is
        /// written as JSON, replacing the file's content.
        /// </summary>
        public void Save()
        {
            lock (syncLock)
            {
                try
                {
                    if (ListPendingItems == null || ListPendingItems.Count == 0)
                    {
                        Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "No pending items. Remove file.");
                        try
                        {
                            // File.Delete does not throw when the file is missing, so failures
                            // here come from locked or protected files.
                            System.IO.File.Delete(cachePath);
                        }
                        catch(Exception e)
                        {
                            try
                            {
                                Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Error deleting file. Try renaming. Exception: {0}", e.ToString());
                                // If deletion fails, the file is renamed aside so the next Load
                                // does not reload stale items. The exception is then rethrown to
                                // the outer catch, which logs it, and Load removes the _old file
                                // later.
                                System.IO.File.Move(cachePath, cachePath+"_old");
                            }
                            catch(Exception ex)
                            {
                                Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Error renaming pending file. Exception: {0}", ex.ToString());
                            }
                            throw;
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Save pending items. Count: {0}", ListPendingItems.Count);
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        string result = serializer.Serialize(ListPendingItems);
                        System.IO.File.WriteAllText(cachePath, result.ToString());
                    }
                }
                catch(Exception e)
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Error saving pending items. Exception: {0}", e.ToString());
                }
            }
        }

        /// <summary>
        /// Returns the oldest queued item without removing it, so repeated calls give the same item
        /// until it is removed; returns null when the queue is empty.
        /// </summary>
        public GoogleTrackerPendingsItem GetPendingItem()
        {
            if (ListPendingItems != null && ListPendingItems.Count > 0)
            {
                return ListPendingItems[0];
            }
            return null;
        }

        private GoogleTrackerPendingsItem Get(string url)
        {
            if (ListPendingItems != null && ListPendingItems.Count > 0)
            {
                foreach (GoogleTrackerPendingsItem item in ListPendingItems)
                {
                    if (item.Url == url)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        private GoogleTrackerPendingsItem Get(GoogleTrackerPendingsItem itemToSearch)
        {
            if (ListPendingItems != null && ListPendingItems.Count > 0)
            {
                foreach (GoogleTrackerPendingsItem item in ListPendingItems)
                {
                    if (item == itemToSearch)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// If the file exists, its JSON replaces the list. Content that deserializes to null falls
        /// back to an empty list, and an exception leaves the initial empty list in place.
        /// </summary>
        private void Load()
        {
            lock(syncLock)
            {
                try
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Read pending file.");

                    if (File.Exists(cachePath))
                    {
                        JavaScriptSerializer deserializer = new JavaScriptSerializer();
                        ListPendingItems = deserializer.Deserialize<List<GoogleTrackerPendingsItem>>(File.ReadAllText(cachePath));
                    }

                    if (ListPendingItems != null)
                    {
                        Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Read count: {0}", ListPendingItems.Count);
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Pending list not valid. init with empty");
                        ListPendingItems = new List<GoogleTrackerPendingsItem>();
                    }

                }
                catch (Exception e)
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Error load panding items. Exception: {0}", e.ToString());
                }

                //Cleanup old pending items files
                try
                {
                    // Clears the _old file left by a failed delete in Save.
                    if(File.Exists(cachePath + "_old"))
                    {
                        File.Delete(cachePath + "_old");
                    }
                }
                catch(Exception e)
                {
                    Logger.GetLogger().TraceMessage("GOOGLE_TRACKER", Logger.LogLevel.Verbose, "Error deleting old pending file. Exception: {0}", e.ToString());
                }

            }
        }
    }

    /// <summary>
    /// Public fields and the parameterless constructor let JavaScriptSerializer write and rebuild
    /// items.
    /// </summary>
    public class GoogleTrackerPendingsItem
    {
        public string Url = "";

        /// <summary>
        /// Retry counter, checked against the limit of 4 in Add.
        /// </summary>
        public long Tries = 0;

        /// <summary>
        /// Unix timestamp from TimeUtils of the local time when the item was added or last retried.
        /// </summary>
        public long LastSendtime = 0;

        public GoogleTrackerPendingsItem()
        {
        }
    }
}
