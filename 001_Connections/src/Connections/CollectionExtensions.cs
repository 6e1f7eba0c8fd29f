/*
 * Sorts an ObservableCollection in place, keeping the instance that observers hold.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Connections
{
    public static class CollectionExtensions
    {
        public static void Sort<T, TKey>(this ObservableCollection<T> collection, System.Func<T, TKey> keySelector)
        {
            // Snapshot the ordered items before Clear empties the source they are read from.
            var sortableList = collection.OrderBy(keySelector).ToList();

            collection.Clear();
            foreach (var item in sortableList)
                collection.Add(item);
        }
    }
}
