/*
 * Wraps Dictionary lookups and insertions so callers can read with a fallback, fetch or insert in
 * one call, or insert without the ArgumentException that Add throws on a duplicate key. The
 * KeyValuePair overloads unpack the pair and forward it. The pair's Value serves as the fallback
 * or as the value to store.
 */
using System.Collections.Generic;

namespace GarleRex
{
    public static class DictionaryExtensions
    {
        public static V GetValueOrDefault<K, V>(this Dictionary<K, V> i_Instance, K i_Key, V i_Default = default(V))
        {
            V result;
            // The fallback is returned but never stored in the dictionary.
            return i_Instance.TryGetValue(i_Key, out result) ? result : i_Default;
        }

        public static V GetValueOrDefault<K, V>(this Dictionary<K, V> i_Instance, KeyValuePair<K, V> i_Pair)
        {
            // Here the pair's Value is only the fallback; nothing is added.
            return GetValueOrDefault(i_Instance, i_Pair.Key, i_Pair.Value);
        }

        public static V GetOrAddValue<K, V>(this Dictionary<K, V> i_Instance, K i_Key, V i_Value,
                                            bool i_ReplaceExisting = false)
        {
            V result;
            // With i_ReplaceExisting false, an existing entry wins: for {a:1} and (a, 2) the
            // result is 1. With true, 2 is stored and returned.
            if (!i_Instance.TryGetValue(i_Key, out result))
                i_Instance.Add(i_Key, result = i_Value);
            else if (i_ReplaceExisting)
                i_Instance[i_Key] = result = i_Value;

            return result;
        }

        public static V GetOrAddValue<K, V>(this Dictionary<K, V> i_Instance, KeyValuePair<K, V> i_Pair,
                                            bool i_ReplaceExisting = false)
        {
            return i_Instance.GetOrAddValue(i_Pair.Key, i_Pair.Value, i_ReplaceExisting);
        }

        public static V GetOrAddValue<K, V>(this Dictionary<K, V> i_Instance, K i_Key, System.Func<V> i_ValueProvider)
        {
            V result;
            // The provider runs only when the key is missing, so the value is built at most once
            // per key.
            if (!i_Instance.TryGetValue(i_Key, out result))
                i_Instance.Add(i_Key, result = i_ValueProvider());

            return result;
        }

        public static void Add<K, V>(this Dictionary<K, V> i_Instance, KeyValuePair<K, V> i_Pair)
        {
            // This is a plain Add, so a duplicate key still throws.
            i_Instance.Add(i_Pair.Key, i_Pair.Value);
        }

        public static bool AddUnique<K, V>(this Dictionary<K, V> i_Instance, K i_Key, V i_Value,
                                           bool i_Overwrite = false)
        {
            if (i_Instance.ContainsKey(i_Key))
            {
                if (i_Overwrite)
                    i_Instance[i_Key] = i_Value;

                // Returns false whenever the key already existed, even if i_Overwrite replaced the
                // value. The result reports an insertion, not a change.
                return false;
            }

            i_Instance.Add(i_Key, i_Value);
            return true;
        }

        public static bool AddUnique<K, V>(this Dictionary<K, V> i_Instance, KeyValuePair<K, V> i_Pair,
                                           bool i_Overwrite = false)
        {
            return i_Instance.AddUnique(i_Pair.Key, i_Pair.Value, i_Overwrite);
        }
    }
}
