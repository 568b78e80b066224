/*
 * Static store for the active language's text entries. ReadLanguages probes Resources for the
 * first sheet of each LanguageCode and records which ones exist. SwitchLanguage deserializes one
 * language's sheet into the shared dictionary that Get reads. LocalizationManager drives both
 * calls.
 */
namespace DRAVATRO.Localization
{
    using DRAVATRO.Serialization;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public class LanguageLocalizer
    {
        private static List<string> m_AvailableLanguages;
        private static Dictionary<string, string> m_CurrentEntrySheets = new Dictionary<string, string>();
        public const string LocScriptPath = "Assets/Scripts/Manager";

        /// <summary>
        /// A missing key yields an empty string rather than throwing.
        /// </summary>
        public static string Get(string i_Key)
        {
            if (m_CurrentEntrySheets.ContainsKey(i_Key))
            {
                return m_CurrentEntrySheets[i_Key];
            }
            return string.Empty;
        }

        /// <summary>
        /// ReadLanguages must have run first; before that the list is null.
        /// </summary>
        public static string[] GetAllLanguages()
        {
            return m_AvailableLanguages.ToArray();
        }

        private static string GetLanguageFileContents(LanguageCode i_Code, int i_Sheet)
        {
            TextAsset asset = (TextAsset) Resources.Load("Languages/" + i_Code + "_" + i_Sheet, typeof(TextAsset));
            return asset.text;
        }

        private static bool HasLanguageFile(string i_Lang, int i_Sheet)
        {
            return (((TextAsset) Resources.Load("Languages/" + i_Lang + "_" + i_Sheet, typeof(TextAsset))) != null);
        }

        /// <summary>
        /// Resource paths take the form Languages/&lt;code&gt;_&lt;sheet&gt;, so EN is found
        /// through Languages/EN_0. Probing loads each text asset, which is why unused assets are
        /// unloaded afterwards.
        /// </summary>
        public static void ReadLanguages()
        {
            m_AvailableLanguages = new List<string>();
            foreach (string languageName in Enum.GetNames(typeof(LanguageCode)))
            {
                if (HasLanguageFile(languageName, 0))
                {
                    m_AvailableLanguages.Add(languageName);
                }
            }
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Only sheet 0 is read. When the asset is missing, the previous entries stay in place;
        /// otherwise they are cleared and replaced by the serialized key-value pairs.
        /// </summary>
        public static void SwitchLanguage(LanguageCode i_Code)
        {
            TextAsset asset = Resources.Load<TextAsset>("Languages/" + i_Code + "_" + 0);
            if (asset != null)
            {
                m_CurrentEntrySheets.Clear();
                MemoryStream inStream = new MemoryStream(asset.bytes);
                using (BinaryReader reader = new BinaryReader(inStream))
                {
                    DravatroSerializer<Dictionary<string, string>, string, string>.Read(reader, ref m_CurrentEntrySheets);
                }
            }
        }
    }
}
