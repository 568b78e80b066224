/*
 * Backup store of the cabinet's coin and ticket counts. KaboomManager fills mo_JSONData and saves
 * it under a name, or loads a name back into it. Each name is one JSON file in the persistent data
 * folder. Save returns false when the file cannot be written; Load returns false when the file is
 * missing or does not hold a JSON object, and then leaves mo_JSONData as it was.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DRAVATRO.MiniJSON;

public class KaboomBackup
{
    public Dictionary<string, object> mo_JSONData = new Dictionary<string, object>();

    private static string GetPath(string i_File)
    {
        return Path.Combine(Application.persistentDataPath, i_File + ".json");
    }

    public bool Save(string i_File)
    {
        try
        {
            File.WriteAllText(GetPath(i_File), Json.Serialize(mo_JSONData));
            return true;
        }
        catch (IOException e)
        {
            Debug.LogError("KaboomBackup: cannot write " + i_File + ": " + e.Message);
            return false;
        }
    }

    public bool Load(string i_File)
    {
        string l_Path = GetPath(i_File);
        if (!File.Exists(l_Path))
        {
            return false;
        }

        Dictionary<string, object> l_Data = Json.Deserialize(File.ReadAllText(l_Path)) as Dictionary<string, object>;
        if (l_Data == null)
        {
            return false;
        }

        mo_JSONData = l_Data;
        return true;
    }
}
