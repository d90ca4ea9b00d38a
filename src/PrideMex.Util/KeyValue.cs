using System;
using System.Collections;

namespace PrideMex.Util
{
    /// <summary>
    /// A string map handed into another AppDomain (by value).
    /// </summary>
    [Serializable]
    public class KeyValue
    {
        private readonly Hashtable _items = new Hashtable();

        public bool ContainsKey(string key)
        {
            return _items.ContainsKey(key);
        }

        public string this[string key]
        {
            get { return (string)_items[key]; }
            set { _items[key] = value; }
        }
    }
}
