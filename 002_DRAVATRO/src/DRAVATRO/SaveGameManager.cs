#define ENABLE_CHEATS

using UnityEngine;

using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

using System.IO;

#if ENABLE_CHEATS
using DRAVATRO.Cheats;
#endif //ENABLE_CHEATS

using DRAVATRO.Serialization;
using DRAVATRO.SaveGame;

namespace DRAVATRO 
{
    public class SaveGameManager : Singleton<SaveGameManager>
    {
        // public variable
        public string       m_BackupFileExtension   = ".bkg";
        public string       m_SaveFileExtension     = ".svg";
        public string       m_SaveGameFolder        = "savegame";
        public int          m_FileVersion           = 1;
        // Protected variable
        protected int       m_CurrentFileVersion    = 1;

        protected int       m_HeaderVersion         = 1;
        protected bool      m_CurrentFileWasCorrupted;
        protected bool      m_PreviouslyHadSavegame = true;
        protected string    m_NullChecksum          = "12345678901234567890123456789012";

        protected static MemoryStream ms_SaveRequestDataStream = null;

        private Dictionary<string, RegisteredGameData> m_GameDataCallbackList;
        private static long ms_SaveRequestDataLength;
        static bool ms_CorruptedDataAlreadySent = false;

        private DefaultIOProvider m_DefaultIOProvider;


        #region Mono Behaviour Methodes
        // singleton ==============================================================
        public override void Awake()
        {
            Singleton<SaveGameManager>.m_DontDestroyOnLoad = true;
            base.Awake();

            m_GameDataCallbackList = new Dictionary<string, RegisteredGameData>();
            m_DefaultIOProvider = new DefaultIOProvider();
            ms_CorruptedDataAlreadySent = false;

            CreateDirectory();
        }

        // -----------------------------------------------------------------------
        public void Start()
        {
#if ENABLE_CHEATS
            Singleton<CheatsManager>.Instance.Register(this.GetType().ToString(), new DrawCheats(DrawCheats));
#endif  //ENABLE_CHEATS
        }

        // -----------------------------------------------------------------------
        public override void OnDestroy()
        {
            base.OnDestroy();

            m_GameDataCallbackList = null;
        }

        // -----------------------------------------------------------------------
        public void OnApplicationPause(bool i_Pause)
        {
            if (i_Pause)
            {
                WriteAllData();
            }
        }

        // -----------------------------------------------------------------------
        public void OnApplicationFocus(bool i_Focus)
        {
            if (!i_Focus)
            {
                WriteAllData();
            }
        }
        #endregion //Mono Behaviour Methodes

        // Public Methodes ========================================================
        // -----------------------------------------------------------------------
        public void SaveAllData()
        {
            WriteAllData();
            ms_CorruptedDataAlreadySent = false;
        }

        public int  GetCurrentFileVersion()
        {
            return m_CurrentFileVersion;
        }

        public bool IsCurrentFileCorrupted()
        {
            return m_CurrentFileWasCorrupted;
        }

        public bool HadSavegames()
        {
            return m_PreviouslyHadSavegame;
        }

        public void Register(string i_id, RegisteredGameData.Load i_load, RegisteredGameData.Save i_save, RegisteredGameData.Reset i_reset)
        {
            if (!m_GameDataCallbackList.ContainsKey(i_id))
            {
                m_GameDataCallbackList.Add(i_id, new RegisteredGameData(i_id, i_load, i_save, i_reset));
            }
            ReadData(m_GameDataCallbackList[i_id]);
        }

        public List<string> GetAllSaveGameNames()
        {
            List<string> savegameList = new List<string>();
            foreach (KeyValuePair<string, RegisteredGameData> pair in m_GameDataCallbackList)
            {
                savegameList.Add(pair.Key);
            }
            return savegameList;    
        }

        public void WriteSaveGame(string i_id)
        {
            if (m_GameDataCallbackList.ContainsKey(i_id))
            {
                WriteData(m_GameDataCallbackList[i_id]);
            }
        }

        public void ReadSaveGame(string i_id)
        {
            if (m_GameDataCallbackList.ContainsKey(i_id))
            {
                ReadData(m_GameDataCallbackList[i_id]);
            }
        }

        public void ResetAllSaveGames()
        {
            foreach (KeyValuePair<string, RegisteredGameData> pair in m_GameDataCallbackList)
            {
                InternalResetSaveGame(pair.Value);
            }
        }

        public void ResetSaveGame(string i_id)
        {
            if (m_GameDataCallbackList.ContainsKey(i_id))
            {
                InternalResetSaveGame(m_GameDataCallbackList[i_id]);
            }
        }

        public void SaveAllSaveGame()
        {
            WriteAllData();
        }

        public void ReadAllSaveGame()
        {
            ReadAllData();
        }

        public void Unregister(string i_id)
        {
            if (m_GameDataCallbackList.ContainsKey(i_id))
            {
                m_GameDataCallbackList.Remove(i_id);
            }
        }

        public string GetMD5HashFromFile(byte[] i_Buffer, long i_StartOffset, long i_size)
        {
            MD5 md5Hash = new MD5CryptoServiceProvider();

            StringBuilder sBuilder = new StringBuilder();

            byte[] data = md5Hash.ComputeHash(i_Buffer, (int)i_StartOffset, (int)i_size);

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        #region DEBUGGING
#if ENABLE_CHEATS
        bool  DrawCheats()
        {
            GUIStyle cheatButtonStyle = new GUIStyle(Singleton<CheatsManager>.Instance.BaseStyleBtn);
            cheatButtonStyle.fixedWidth = Singleton<CheatsManager>.Instance.WindowSizeX * 0.2f;
            GUIStyle cheatLabelStyle = new GUIStyle(Singleton<CheatsManager>.Instance.BaseStyleLabel);
            cheatLabelStyle.fixedWidth = Singleton<CheatsManager>.Instance.WindowSizeX * 0.38f;

            foreach (KeyValuePair<string, RegisteredGameData> gamedata in m_GameDataCallbackList)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(gamedata.Key, cheatLabelStyle);
                if (GUILayout.Button("Reset", cheatButtonStyle))
                {
                    ResetSaveGame(gamedata.Key);
                }

                if (GUILayout.Button("Read", cheatButtonStyle))
                {
                    ReadSaveGame(gamedata.Key);
                }

                if (GUILayout.Button("Write", cheatButtonStyle))
                {
                    WriteSaveGame(gamedata.Key);
                }

                GUILayout.EndHorizontal();
            }
            return true;
        }
#endif  //ENABLE_CHEATS
        #endregion //DEBUGGING

        // Protected Methodes =====================================================
        // -----------------------------------------------------------------------
        private void InternalResetSaveGame(RegisteredGameData i_GameData)
        {
            // reset callback
            i_GameData.m_Reset();
            // write it
            WriteData(i_GameData);
        }

        // -----------------------------------------------------------------------
        private void ReadAllData()
        {
            string currentFolder = ApplicationManager.GetApplicationPersistentDirectory() + m_SaveGameFolder;

            if (!Directory.Exists(currentFolder))
            {
                Debug.Log("WARNING : SaveGameManager_ReadAllData : folder " + currentFolder + "Missing");
                return;
            }

            foreach (KeyValuePair<string, RegisteredGameData> pair in m_GameDataCallbackList)
            {
                ReadData(pair.Value);
            }
        }

        // -----------------------------------------------------------------------
        private void CreateDirectory()
        {
            string currentFolder = ApplicationManager.GetApplicationPersistentDirectory() + m_SaveGameFolder;

            if (!Directory.Exists(currentFolder))
            {
                Directory.CreateDirectory(currentFolder);   
                m_PreviouslyHadSavegame = false;
            }
        }

        // -----------------------------------------------------------------------
        private void WriteAllData()
        {
            CreateDirectory();
            IO_Provider.SignalMassWrite(true);
            foreach (KeyValuePair<string, RegisteredGameData> pair in m_GameDataCallbackList)
            {
                WriteData(pair.Value);
            }
            IO_Provider.SignalMassWrite(false);
        }

        // -----------------------------------------------------------------------
        private void WriteData(RegisteredGameData i_GameData)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    try
                    {
                        // file identifier
                        uint tag = 0xDEADBEEF;
                        DravatroSerializer<uint>.Write(writer, tag); // store it

                        // md5 value will be store here
                        long fileCheckSomPos = writer.BaseStream.Position;
                        DravatroSerializer<string>.Write(writer, m_NullChecksum);

                        long headerToStartRelativeOffset = writer.BaseStream.Position;
                        DravatroSerializer<int>.Write(writer, m_HeaderVersion);
                        DravatroSerializer<string>.Write(writer, i_GameData.managerId);
                        DravatroSerializer<int>.Write(writer, m_FileVersion);
                        DravatroSerializer<string>.Write(writer, ServerRequestManager.Instance.GetDeviceID());
    
                        i_GameData.m_Save(writer);

                        // Create md5Value
                        string createFileCheckSom = GetMD5HashFromFile(stream.GetBuffer(), headerToStartRelativeOffset, stream.Length - headerToStartRelativeOffset);

                        // go back to checksom location
                        stream.Seek(fileCheckSomPos, SeekOrigin.Begin);

                        // store value
                        DravatroSerializer<string>.Write(writer, createFileCheckSom);

                        // put back the stream back to its proper position
                        stream.Seek(0, SeekOrigin.Begin);

                        IO_Provider.WriteStream(i_GameData.managerId, m_SaveFileExtension, stream);

                        // Check MD5 with what was store
                        int currentTry = 0;
                        int maxTry = 3;
                        while (currentTry++ < maxTry)
                        {
                            using (MemoryStream checkStream = IO_Provider.GetStream(i_GameData.managerId, m_SaveFileExtension))
                            {
                                string fileCheckSom = GetMD5HashFromFile(checkStream.GetBuffer(), headerToStartRelativeOffset, checkStream.Length - headerToStartRelativeOffset);
                                if (fileCheckSom != createFileCheckSom)
                                {
                                    stream.Seek(0, SeekOrigin.Begin);

                                    IO_Provider.WriteStream(i_GameData.managerId, m_SaveFileExtension, stream);

                                    Debug.Log("SaveGame Write error " + i_GameData.managerId + " MD5 is different from save file and loaded file");
                                    continue;
                                }

                                break;
                            }
                        }

                        if (currentTry > maxTry)
                        {
                            throw (new Exception("Corrupted savegame, wrong MD5 match"));
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }
            }
        }

        // -----------------------------------------------------------------------
        private void ReadData(RegisteredGameData i_GameData)
        {
            if (!ReadSaveGame(i_GameData, m_SaveFileExtension))
            {
                if (!ReadSaveGame(i_GameData, m_BackupFileExtension))
                {
                    Debug.LogWarning("WARNING : Savegame corrupted : " + i_GameData.managerId + " will be resetted");

                    // var to track file was deemed corrupted (prevent popup chain)
                    SendSaveGameData(100, true);
                    m_CurrentFileWasCorrupted = true;
                    // reset The corrupted savegame 
                    InternalResetSaveGame(i_GameData);
                    // unset the var
                    m_CurrentFileWasCorrupted = false;
                }
            }
        }

        bool    ReadSaveGame(RegisteredGameData i_GameData, string i_Extention)
        {
            int currentTry = 0;
            int maxTry = 3; // we try again to read binary file for avoid whitelist blacklist problems
            while (currentTry++ < maxTry)
            {
                using (MemoryStream stream = IO_Provider.GetStream(i_GameData.managerId, i_Extention))
                {
                    if (stream == null)
                    {
                        currentTry = maxTry + 1;
                        break;
                    }

                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        try
                        {
                            string  fileID   = string.Empty;
                            string  fileName = string.Empty;
                            string  fileCheckSom = string.Empty;
                            int     fileHeaderVersion = 0;

                            // file identifier
                            uint tag = 0;
                            // check file identifier
                            DravatroSerializer<uint>.Read(reader, ref tag);


                            //savegame with checkSom field
                            if (tag == 0xDEADBEEF)
                            {
                                DravatroSerializer<string>.Read(reader, ref fileCheckSom);

                                // store the position of file from where the md5 will be calculated
                                long headerToStartRelativeOffset = reader.BaseStream.Position;

                                // file validation
                                string createFileCheckSom = GetMD5HashFromFile(stream.GetBuffer(), headerToStartRelativeOffset, stream.Length - headerToStartRelativeOffset);

                                if (fileCheckSom != createFileCheckSom)
                                {
                                    Debug.Log("Corrupted savegame, bad MD5 match. File checksom " + fileCheckSom + " read buffer checksum " + createFileCheckSom);
                                    continue;
                                }
                                DravatroSerializer<int>.Read(reader, ref fileHeaderVersion);
                                DravatroSerializer<string>.Read(reader, ref fileID);
                                DravatroSerializer<int>.Read(reader, ref m_CurrentFileVersion);
                                DravatroSerializer<string>.Read(reader, ref fileName);
                            }
                            //old savegame format
                            else
                            {
                                reader.BaseStream.Position = 0; // hope it is first 4 bytes
                                DravatroSerializer<string>.Read(reader, ref fileID);
                                DravatroSerializer<int>.Read(reader, ref m_CurrentFileVersion);
                                DravatroSerializer<string>.Read(reader, ref fileName);
                            }

                            i_GameData.m_Load(reader);
                            // move the read save to backup so white list or backup system trick can't lock the player in corrupt state forever
                            if (i_Extention == m_SaveFileExtension)
                            {
                                IO_Provider.MoveFile(i_GameData.managerId, i_GameData.managerId);
                            }
                            break;
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning("WARNING : Savegame corrupted : " + i_GameData.managerId + " : " + e.Message);
                        }
                    }
                }
            }
            if (currentTry > maxTry)
            {
                return false; // corrupted file
            }

            return true;
        }

        private IEnumerator SendRequestData()
        {
            if (ms_SaveRequestDataStream != null)
            {
                WWW oRequest = new WWW(ApplicationSettings.GetMainServerURL() +  "save.php?binary=" + ms_SaveRequestDataLength.ToString(), ms_SaveRequestDataStream.ToArray());

                yield return oRequest;

                ms_SaveRequestDataLength = 0;
                ms_SaveRequestDataStream.Close();
                ms_SaveRequestDataStream = null;
            }
            yield break;
        }

        public void SendSaveGameData(int ai_RandomCompare, bool ab_Corrupted = false)
        {
            // if the savegame was corrupted send it to server
            if (ai_RandomCompare == 0)
            {
                return;
            }

            if (ab_Corrupted && ms_CorruptedDataAlreadySent)
            {
                return;
            }

            if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
                return;

            // check if not already sendings
            if (ms_SaveRequestDataStream != null)
            {
                return;
            }

            if (string.IsNullOrEmpty(ApplicationSettings.GetMainServerURL()))
            {
                return;
            }


            int randSend = UnityEngine.Random.Range(0, 100);
            if (randSend > ai_RandomCompare)
            {
                return;
            }

            string currentFolder = ApplicationManager.GetApplicationPersistentDirectory() + Singleton<SaveGameManager>.Instance.m_SaveGameFolder + "/";

            if (!Directory.Exists(currentFolder))
            {
                return;
            }

            string[] saveGames = Directory.GetFiles(currentFolder);

            if (saveGames.Length == 0)
            {
                return;
            }

            ms_SaveRequestDataStream = new MemoryStream();

            // json "header"
            string jsonHeader = "{\"action\":\"save\",\"data\":{\"id\":\"" + ServerRequestManager.Instance.GetDeviceID() + "\",";

            if (ab_Corrupted)
            {
                ms_CorruptedDataAlreadySent = true;
                jsonHeader += "\"flag\":1,";
            }
            else
            {
                jsonHeader += "\"flag\":0,";
            }

            if (string.IsNullOrEmpty(ApplicationSettings.GetVersion()))
            {
                jsonHeader += "\"version\":\"0.1\",";
            }
            else
            {
                jsonHeader += "\"version\":\"" + ApplicationSettings.GetVersion() + "\",";
            }

            jsonHeader += "\"objs\":[";

            string firstEntry = string.Empty;
            foreach (string filename in saveGames)
            {
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                jsonHeader += firstEntry + "{\"name\":\"" + Path.GetFileName(filename) + "\",\"slen\":";

                if (fs == null)
                {
                    jsonHeader += "0";
                }
                else
                {
                    jsonHeader += fs.Length.ToString();
                }
                jsonHeader += "}";
                firstEntry = ",";

                // store the data in binary format
                byte[] FileContent = new byte[fs.Length];
                int size = (int)fs.Length;
                fs.Read(FileContent, 0, size);
                fs.Close();
                ms_SaveRequestDataStream.Write(FileContent, 0, size);
            }
            jsonHeader += "]}}";

            // set sent data length
            ms_SaveRequestDataLength = ms_SaveRequestDataStream.Length;

            // Store json encoded in raw bytes
            byte[] json = System.Text.Encoding.UTF8.GetBytes(jsonHeader);
            ms_SaveRequestDataStream.Write(json, 0, json.Length);

            StartCoroutine(SendRequestData());
        }
    }
}
