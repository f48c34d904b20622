using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace GARDENOR.Framework
{
    /// <summary>
    /// An ObservableCollection whose change notifications can be held back while many items change:
    /// setting SuppressNotification back to false raises a single Reset.
    /// </summary>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        private bool suppressNotification = false;

        public bool SuppressNotification
        {
            get { return suppressNotification; }
            set
            {
                suppressNotification = value;
                if (suppressNotification == false)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        /// <summary>
        /// Adds every item, then raises one Reset.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            var wasSuppressed = suppressNotification;
            suppressNotification = true;
            foreach (var item in items)
            {
                Add(item);
            }
            SuppressNotification = wasSuppressed;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!suppressNotification)
            {
                base.OnCollectionChanged(e);
            }
        }
    }
}
