/*
 * Binary reading and writing of objects that serialize themselves (IDravatroSerializable). A read
 * builds a new object with its default constructor and lets ReadBinary fill it; a list is an int
 * count followed by its objects.
 */
using System.Collections.Generic;
using System.IO;

namespace DRAVATRO.Serialization
{
    public static class DravatroSerializerClass<T> where T : IDravatroSerializable, new()
    {
        public static void Read(BinaryReader i_Reader, out T i_Value)
        {
            i_Value = (T)new T().ReadBinary(i_Reader);
        }

        public static void Write(BinaryWriter i_Writer, T i_Value)
        {
            i_Value.WriteBinary(i_Writer);
        }
    }

    public static class DravatroSerializerClass<TList, TItem> where TList : IList<TItem>, new() where TItem : IDravatroSerializable, new()
    {
        public static void Read(BinaryReader i_Reader, out TList i_List)
        {
            int count = i_Reader.ReadInt32();
            i_List = new TList();
            for (int i = 0; i < count; i++)
            {
                i_List.Add((TItem)new TItem().ReadBinary(i_Reader));
            }
        }

        public static void Write(BinaryWriter i_Writer, TList i_List)
        {
            i_Writer.Write(i_List.Count);
            for (int i = 0; i < i_List.Count; i++)
            {
                i_List[i].WriteBinary(i_Writer);
            }
        }
    }
}
