/*
 * Binary reading and writing of the value types the save files, language sheets and plugin data
 * use, on plain BinaryReader/BinaryWriter primitives: int, uint, bool, float, string (length-
 * prefixed UTF-8; null is written as empty) and int[] (an int count, then the items). Lists and
 * dictionaries are an int count followed by their items (key then value for a dictionary); a read
 * replaces the caller's collection with a new one. Another type throws
 * DravatroSerializationException.
 */
using System.Collections.Generic;
using System.IO;

namespace DRAVATRO.Serialization
{
    /// <summary>
    /// Picks the branch by comparing typeof(T) with each of the six supported types. The type is
    /// fixed for a given T, so the same branch is taken on every call.
    /// </summary>
    public static class DravatroSerializer<T>
    {
        public static void Read(BinaryReader i_Reader, ref T i_Value)
        {
            // The value is held as object so that each branch can store its own primitive. The
            // final cast back to T only succeeds because the branch matched T exactly.
            object value;
            if (typeof(T) == typeof(int))
            {
                value = i_Reader.ReadInt32();
            }
            else if (typeof(T) == typeof(uint))
            {
                value = i_Reader.ReadUInt32();
            }
            else if (typeof(T) == typeof(bool))
            {
                value = i_Reader.ReadBoolean();
            }
            else if (typeof(T) == typeof(float))
            {
                value = i_Reader.ReadSingle();
            }
            else if (typeof(T) == typeof(string))
            {
                value = i_Reader.ReadString();
            }
            else if (typeof(T) == typeof(int[]))
            {
                // The count comes first. For example, the ints 2, 5 and 7 in the stream read back
                // as {5, 7}.
                int[] array = new int[i_Reader.ReadInt32()];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = i_Reader.ReadInt32();
                }
                value = array;
            }
            else
            {
                // Types such as long, double or an enum throw before i_Value is assigned, so the
                // caller's variable keeps its old value.
                throw new DravatroSerializationException("DravatroSerializer: cannot read " + typeof(T));
            }
            i_Value = (T)value;
        }

        public static void Write(BinaryWriter i_Writer, T i_Value)
        {
            // The value is boxed once, so each branch can cast it to the concrete type it tested
            // for.
            object value = i_Value;
            if (typeof(T) == typeof(int))
            {
                i_Writer.Write((int)value);
            }
            else if (typeof(T) == typeof(uint))
            {
                i_Writer.Write((uint)value);
            }
            else if (typeof(T) == typeof(bool))
            {
                i_Writer.Write((bool)value);
            }
            else if (typeof(T) == typeof(float))
            {
                i_Writer.Write((float)value);
            }
            else if (typeof(T) == typeof(string))
            {
                // A null string is written as empty, so it reads back as "" and not as null.
                i_Writer.Write((string)value ?? string.Empty);
            }
            else if (typeof(T) == typeof(int[]))
            {
                int[] array = (int[])value;
                // The length is written before the items, in the same order that Read expects.
                i_Writer.Write(array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    i_Writer.Write(array[i]);
                }
            }
            else
            {
                // Nothing of this value is written, but a list or dictionary write may already
                // have put its count into the stream.
                throw new DravatroSerializationException("DravatroSerializer: cannot write " + typeof(T));
            }
        }
    }

    /// <summary>
    /// Each item goes through DravatroSerializer&lt;TItem&gt;, so TItem must be one of its six
    /// supported types.
    /// </summary>
    public static class DravatroSerializer<TList, TItem> where TList : IList<TItem>, new()
    {
        public static void Read(BinaryReader i_Reader, ref TList i_List)
        {
            int count = i_Reader.ReadInt32();
            // The caller's list is replaced, not appended to. A count of 0 gives a new empty list,
            // not null.
            i_List = new TList();
            for (int i = 0; i < count; i++)
            {
                TItem item = default(TItem);
                DravatroSerializer<TItem>.Read(i_Reader, ref item);
                i_List.Add(item);
            }
        }

        public static void Write(BinaryWriter i_Writer, TList i_List)
        {
            // The count comes first, matching Read, which reads it before creating the list.
            i_Writer.Write(i_List.Count);
            for (int i = 0; i < i_List.Count; i++)
            {
                DravatroSerializer<TItem>.Write(i_Writer, i_List[i]);
            }
        }
    }

    /// <summary>
    /// Keys and values each go through DravatroSerializer, so both must be supported types.
    /// </summary>
    public static class DravatroSerializer<TDict, TKey, TValue> where TDict : IDictionary<TKey, TValue>, new()
    {
        public static void Read(BinaryReader i_Reader, ref TDict i_Dictionary)
        {
            int count = i_Reader.ReadInt32();
            i_Dictionary = new TDict();
            for (int i = 0; i < count; i++)
            {
                TKey key = default(TKey);
                TValue value = default(TValue);
                DravatroSerializer<TKey>.Read(i_Reader, ref key);
                DravatroSerializer<TValue>.Read(i_Reader, ref value);
                // The indexer is used rather than Add, so a key repeated in the stream keeps its
                // last value instead of throwing.
                i_Dictionary[key] = value;
            }
        }

        public static void Write(BinaryWriter i_Writer, TDict i_Dictionary)
        {
            i_Writer.Write(i_Dictionary.Count);
            // Pairs are written in the dictionary's enumeration order. Read rebuilds the
            // dictionary by key, so that order does not change the result.
            foreach (KeyValuePair<TKey, TValue> pair in i_Dictionary)
            {
                DravatroSerializer<TKey>.Write(i_Writer, pair.Key);
                DravatroSerializer<TValue>.Write(i_Writer, pair.Value);
            }
        }
    }
}
