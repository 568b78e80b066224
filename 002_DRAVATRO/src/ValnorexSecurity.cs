/*
 * Builds a keyed signature for outgoing strings. SetGameSecretKey stores an inverted copy of the
 * caller's key together with an inverted system key read from PluginPlatformData, and
 * CreateValidation uses both as an HMAC-SHA256 key. The keys are static and shared by every
 * caller, so SetGameSecretKey must run before any signature is made. InverseKey is the transform
 * applied to both keys.
 */
using System.Text;
using System;
using System.Security.Cryptography;

/// <summary>
/// Adds a cryptographic signature to transmitted data.
/// </summary>
public class ValnorexSecurity
{
    /// <summary>
    /// Holds the key already passed through InverseKey, as does the field below; an empty value
    /// means the key has not been set yet.
    /// </summary>
    static string m_GameSecretKey = string.Empty;
    static string m_SystemSecretKey = string.Empty;

    public static bool IsSystemSecretKeySet()
    {
        return !string.IsNullOrEmpty(m_SystemSecretKey);
    }

    public static bool IsGameSecretKeySet()
    {
        return !string.IsNullOrEmpty(m_GameSecretKey);
    }

    /// <summary>
    /// Sets the game and system secret keys once.
    /// </summary>
    public static void SetGameSecretKey(string ao_SecretKey)
    {
        // Only the first call with a non-empty key has any effect; later calls are ignored even
        // with a different key, and a null or empty argument never sets anything.
        if (string.IsNullOrEmpty(m_GameSecretKey) && !string.IsNullOrEmpty(ao_SecretKey))
        {
            // The system key comes from the bundled platform table under System:Init, so both keys
            // are set together here.
            string manifestKey = PluginPlatformData.Instance.GetData("System", "Init");
            m_SystemSecretKey = InverseKey(manifestKey);
            m_GameSecretKey = InverseKey(ao_SecretKey);
        }
    }

    /// <summary>
    /// Creates a cryptographic signature for the given source string.
    /// </summary>
    public static string CreateValidation(string ao_SrcData)
    {
        int blockSize = 64;

        // normalize the key
        UTF8Encoding encoding = new UTF8Encoding();
        SHA256 sha256 = new SHA256Managed();
        // The game key comes first, then the system key, both encoded as UTF-8; swapping the order
        // changes every signature.
        byte[] key = encoding.GetBytes(m_GameSecretKey + m_SystemSecretKey);
        byte[] innerPad = new byte[blockSize];
        byte[] outerPad = new byte[blockSize];

        // Keys longer than the 64-byte SHA-256 block are hashed down to 32 bytes and then padded
        // below.
        if (key.Length > blockSize)
        {
            key = sha256.ComputeHash(key);
        }

        // Shorter keys are zero-extended to exactly 64 bytes (a 40-byte key gets 24 zeros
        // appended), so the XOR loops can read key[0..63].
        if (key.Length < blockSize)
        {
            byte[] tempPad = new byte[blockSize - key.Length];
            byte[] arrayXORpad = new byte[tempPad.Length + key.Length];
            // pad out to blocksize
            for (int i = 0; i < blockSize - key.Length; i++)
            {
                tempPad[i] = 0;
            }

            Buffer.BlockCopy(key, 0, arrayXORpad, 0, key.Length);
            Buffer.BlockCopy(tempPad, 0, arrayXORpad, key.Length, tempPad.Length);
            key = arrayXORpad;
        }

        // initialize inner and outer pads
        for (int i = 0; i < blockSize; i++)
        {
            outerPad[i] = (byte)0x5c;
            innerPad[i] = (byte)0x36;
        }

        // final xor of key and pads
        for (int i = 0; i < blockSize; i++)
        {
            outerPad[i] = (byte)(outerPad[i] ^ key[i]);
            innerPad[i] = (byte)(innerPad[i] ^ key[i]);
        }

        byte[] srcData = (new UTF8Encoding()).GetBytes(ao_SrcData);
        byte[] arrayXORpad1 = new byte[innerPad.Length + srcData.Length];

        Buffer.BlockCopy(innerPad, 0, arrayXORpad1, 0, innerPad.Length);
        Buffer.BlockCopy(srcData, 0, arrayXORpad1, innerPad.Length, srcData.Length);

        byte[] arrayHashInner64 = sha256.ComputeHash(arrayXORpad1);

        byte[] arrayXORpad2 = new byte[outerPad.Length + arrayHashInner64.Length];

        Buffer.BlockCopy(outerPad, 0, arrayXORpad2, 0, outerPad.Length);
        Buffer.BlockCopy(arrayHashInner64, 0, arrayXORpad2, outerPad.Length, arrayHashInner64.Length);

        // The outer hash covers the outer-pad block plus the 32-byte inner hash, giving the HMAC
        // as 64 lowercase hex characters.
        string resultValue = GetStringFromByteArray(sha256.ComputeHash(arrayXORpad2));
        return resultValue;
    }

    /// <summary>
    /// Outputs a byte array as a string.
    /// </summary>
    static string GetStringFromByteArray(byte[] ao_Data)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < ao_Data.Length; i++)
        {
            // Two lowercase hex digits per byte with a leading zero, so byte 10 becomes "0a".
            sb.Append(ao_Data[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Aquires a given data key and converts it into an inverse key.
    /// </summary>
    public static string InverseKey(string ao_Key)
    {
        // new key value
        string resultValue = string.Empty;

        // char array values of key
        char[] charEx = ao_Key.ToCharArray();

        // Reverses the sequence of the element in the entire array.
        System.Array.Reverse(charEx);

        // Example: "ab9" reverses to "9ba", then maps to "0yz"; characters outside a-z, A-Z and
        // 0-9 pass through unchanged, and applying the function twice restores the input.
        for (int i = 0; i < charEx.Length; i++)
        {
            char charCurrent = charEx[i];
            if (charCurrent >= 'a' && charCurrent <= 'z')
            {
                // Mirrors within a-z: 'c' (99) becomes 122 - 2 = 120, which is 'x'.
                charCurrent = (char)(122 - (charCurrent - 97));
            }
            else if (charCurrent >= '0' && charCurrent <= '9')
            {
                charCurrent = (char)(57 - (charCurrent - 48));
            }
            else if (charCurrent >= 'A' && charCurrent <= 'Z')
            {
                charCurrent = (char)(90 - (charCurrent - 65));
            }
            resultValue = resultValue + charCurrent;
        }

        return resultValue;
    }
}
