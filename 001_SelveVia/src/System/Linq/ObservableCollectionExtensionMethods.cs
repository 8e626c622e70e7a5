/*
 * Appends items to an ObservableCollection one Add at a time, so each item raises its own change
 * notification.
 */
using System.Collections.Generic;

namespace System.Linq
{
    public static class ObservableCollectionExtensionMethods
    {
        public static void AddRange<T>(this System.Collections.ObjectModel.ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
