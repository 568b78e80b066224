/*
 * The byte encoding of save files and of the binary parts of server requests. Each byte is XORed
 * with a repeating key and with the previous encoded byte (the first with SEED), so Encrypt and
 * Decrypt are inverses and the output is as long as the input. Both read the source from its
 * current position to the end. Encrypt appends at the destination's position and leaves it there;
 * Decrypt rewinds its destination to the start, ready to be read.
 */
using System.IO;

public static class DataTransform
{
	private static readonly byte[] KEY = { 0x5A, 0xC3, 0x17, 0x8E, 0x21, 0xF4, 0x6B, 0x90, 0x3D, 0xE7, 0x42, 0xB8, 0x0F, 0x79, 0xD1, 0x66 };
	private const byte SEED = 0xA5;

	public static void Encrypt(Stream i_Source, Stream i_Destination)
	{
		Transform(i_Source, i_Destination, true);
	}

	public static void Decrypt(Stream i_Source, MemoryStream i_Destination)
	{
		Transform(i_Source, i_Destination, false);
		i_Destination.Seek(0, SeekOrigin.Begin);
	}

	private static void Transform(Stream i_Source, Stream i_Destination, bool i_Encrypt)
	{
		byte[] buffer = new byte[4096];
		byte previous = SEED;
		int index = 0;
		int read;
		while ((read = i_Source.Read(buffer, 0, buffer.Length)) > 0)
		{
			for (int i = 0; i < read; i++, index++)
			{
				byte input = buffer[i];
				buffer[i] = (byte)(input ^ KEY[index % KEY.Length] ^ previous);
				// The chain always runs on the encoded byte: the output when encoding, the input
				// when decoding.
				previous = i_Encrypt ? buffer[i] : input;
			}
			i_Destination.Write(buffer, 0, read);
		}
	}
}
