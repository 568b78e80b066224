/*
 * An object that writes its own fields to a binary stream and reads them back in the same order.
 * ReadBinary fills the object and returns it, so DravatroSerializerClass can hand it back.
 */
using System.IO;

namespace DRAVATRO.Serialization
{
    public interface IDravatroSerializable
    {
        IDravatroSerializable ReadBinary(BinaryReader aInput);

        void WriteBinary(BinaryWriter aOutput);
    }
}
