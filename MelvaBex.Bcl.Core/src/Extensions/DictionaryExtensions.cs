/*
 * Extension helpers that let dictionary updates and lookups proceed without throwing on present or
 * missing keys, and that flatten a NameValueCollection into either one value per key or one pair
 * per value.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace MelvaBex.Bcl.Core.Extensions
{
    public static class DictionaryExtensions
    {
        // some clarification
        //
        // dictionary extensions: given a dictionary (source) and
        // a key (parameter), 
        //		replace/add value
        //		lookup value
        //	* return dictionary to chain operations  

        public static IDictionary<TKey, TValue> Append<TKey, TValue>(this IDictionary<TKey, TValue> dictionary,
            IDictionary<TKey, TValue> dictionaryToAppend)
        {
            // Entries of the appended dictionary overwrite existing ones with the same key. A null
            // dictionaryToAppend throws when enumerated.
            foreach(var kvp in dictionaryToAppend)
                AddSafe(dictionary, kvp.Key, kvp.Value);

            return dictionary;
        }

        public static IDictionary<TKey, TValue> AddSafe<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key,
            TValue value)
        {
            // Insert-or-overwrite. Adding "a" twice keeps only the second value instead of
            // throwing as Add would.
            if(dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }

            return dictionary;
        }

        public static IDictionary<TKey, TValue> RemoveSafe<TKey, TValue>(this IDictionary<TKey, TValue> dictionary,
            TKey key)
        {
            // Removing a missing key is a no-op; the dictionary is returned either way for
            // chaining.
            if(dictionary.ContainsKey(key))
            {
                dictionary.Remove(key);
            }

            return dictionary;
        }

        public static TValue GetSafe<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            if(dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }

            // A missing key yields default(TValue), such as 0 for int or null for a reference
            // type. A stored default value cannot be told apart from a missing key.
            return default(TValue);
        }

        public static IDictionary<string, string> AsDictionaryTakingOneValuePerKey(this NameValueCollection source)
        {
            var result = new Dictionary<string, string>();
            // AllKeys can include a null key for values added without a name; Dictionary rejects
            // null keys, so those values are skipped.
            foreach(var key in source.AllKeys)
            {
                if (key == null)
                {
                    continue;
                }

                var values = source.GetValues(key);
                // Only the first value is kept. If "a" was added with "1" and then "2", the result
                // maps "a" to "1".
                result[key] = values.First();
            }

            return result;
        }

        /// <summary>
        /// Each value becomes its own pair, grouped by key in AllKeys order. "a" holding "1" and
        /// "2" yields ("a","1") and ("a","2").
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> AsKeyValuePairs(this NameValueCollection source)
        {
            var result = new List<KeyValuePair<string, string>>();
            foreach(var key in source.AllKeys)
            {
                var values = source.GetValues(key);
                foreach(var val in values)
                {
                    result.Add(new KeyValuePair<string, string>(key, val));
                }
            }

            return result;
        }
    }
}
