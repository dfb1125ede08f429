using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace BridaRex.Utils
{
    /// <summary>
    /// ObservableCollection that takes a batch of items with a single Reset notification instead
    /// of one notification per item.
    /// </summary>
    public class FastObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Appends the items and raises one Reset.
        /// </summary>
        public void AddItems(IEnumerable<T> items)
        {
            SetItems(items, false);
        }

        /// <summary>
        /// Replaces the contents with the items (or appends them when clear is false) and raises
        /// one Reset. A null list only clears.
        /// </summary>
        public void SetItems(IEnumerable<T> items, bool clear = true)
        {
            CheckReentrancy();
            // The inner list is changed directly, so no per-item notification is raised.
            if (clear)
                Items.Clear();
            if (items != null)
            {
                foreach (T item in items)
                    Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
