/*
 * Holds a table of named platform strings that ships as an encrypted Resources asset and is
 * unpacked on first access to Instance. The serialized text is Base64-decoded and passed through
 * DataTransform.Decrypt. It is then read as an int count followed by that many name/value string
 * pairs. GetData and HasData scan the result for a "Namespace:Name" key.
 */
using DRAVATRO.Serialization;
using System.IO;
using System;
using UnityEngine;

public class PluginPlatformData : ScriptableObject
{
    private const string m_AssetName = "PluginExportedPlatformData";
    /// <summary>
    /// Parallel arrays: the name at index i belongs to the value at the same index.
    /// </summary>
    private string[] m_DataNameList = new string[0];
    private string[] m_DataValueList = new string[0];

    /// <summary>
    /// Base64 text of the encrypted table, cleared after the first decode so it is unpacked only
    /// once.
    /// </summary>
    [SerializeField]
    private string m_EncryptedString = string.Empty;

    private static PluginPlatformData ms_Instance = null;
    public static PluginPlatformData Instance
    {
        get
        {
            if (ms_Instance == null)
            {
                ms_Instance = Resources.Load(m_AssetName) as PluginPlatformData;

                // Without the asset a blank instance is used, so GetData returns empty strings and
                // HasData returns false.
                if (ms_Instance == null)
                {
                    Debug.LogWarning("WARNING: No plugin platform data found!");
                    ms_Instance = CreateInstance<PluginPlatformData>();
                }

                if (!string.IsNullOrEmpty(ms_Instance.m_EncryptedString))
                {
                    byte[] buffer = Convert.FromBase64String(ms_Instance.m_EncryptedString);
                    ms_Instance.m_EncryptedString = string.Empty;

                    MemoryStream srcStream = new MemoryStream(buffer);
                    MemoryStream destStream = new MemoryStream();
                    DataTransform.Decrypt(srcStream, destStream);
                    srcStream.Close();
                    srcStream.Dispose();
                    buffer = null;

                    int count = 0;

                    // Rewinds so the reader starts at the first decrypted byte instead of where
                    // decryption left the position.
                    destStream.Seek(0, SeekOrigin.Begin);
                    try
                    {
                        BinaryReader reader = new BinaryReader(destStream);
                        DravatroSerializer<int>.Read(reader, ref count);
                        ms_Instance.m_DataNameList = new string[count];
                        ms_Instance.m_DataValueList = new string[count];
                        for (int i = 0; i < count; ++i)
                        {
                            DravatroSerializer<string>.Read(reader, ref ms_Instance.m_DataNameList[i]);
                            DravatroSerializer<string>.Read(reader, ref ms_Instance.m_DataValueList[i]);
                        }
                    }
                    catch (Exception e)
                    {
                        // A read failure is only logged; the instance keeps whatever was read
                        // before it and is still returned.
                        Debug.LogError("ERROR: PluginPlatformData: failed to load plugin data: " + e.Message);
                    }
                    destStream.Close();
                    destStream.Dispose();
                }
            }
            return ms_Instance;
        }
    }

    /// <summary>
    /// Retrieves a plugin platform string
    /// </summary>
    public string GetData(string ao_Namespace, string ao_DataName)
    {
        // GetData("System", "Init") searches for "System:Init". The first match wins, and a
        // missing name gives an empty string, the same as an empty stored value; HasData tells the
        // two apart.
        string search = ao_Namespace + ":" + ao_DataName;
        for (int i = 0; i < m_DataNameList.Length; ++i)
        {
            if (m_DataNameList[i].Equals(search))
            {
                return m_DataValueList[i];
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Checks if a platform string exists
    /// </summary>
    public bool HasData(string ao_Namespace, string ao_DataName)
    {
        string search = ao_Namespace + ":" + ao_DataName;
        for (int i = 0; i < m_DataNameList.Length; ++i)
        {
            if (m_DataNameList[i].Equals(search))
            {
                return true;
            }
        }
        return false;
    }
}
