using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TheInventoryManager.Utility
{
    /// <summary>A list group with its heading (Key) and a second text (Value) that the list shows beside it.</summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; set; }
        public string Value { get; set; }

        public Grouping(K key, IEnumerable<T> items) : base(items)
        {
            Key = key;
        }
    }
}
