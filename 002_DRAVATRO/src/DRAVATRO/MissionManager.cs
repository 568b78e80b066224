/*
 * Keeps a fixed number of active challenge slots filled from a pool of missions, drawn at random
 * and tier by tier. Each slot holds an index into m_SaveMissions, and -1 means the slot is empty.
 * Game code calls Notify to update progress and UpdateCurrentMissions to refill slots. Start
 * registers load, save and reset handlers with the save manager under the type-name key. Those
 * handlers rebuild m_SaveMissions and the per-tier pools that GetNewMission draws from, so they
 * must run before any Notify or refill.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using DRAVATRO.Cheats;
using DRAVATRO.SaveGame;


namespace DRAVATRO
{
    public class MissionManager : Singleton<MissionManager>
    {
        public List<Missions.MissionInfo> m_InitialMissions = new List<Missions.MissionInfo>();

        /// <summary>
        /// Each entry is an index into m_SaveMissions, or -1 for an empty slot.
        /// </summary>
        [HideInInspector]
        public int[] m_CurrentMissions;
        /// <summary>
        /// Slot count, used as the array length when ResetData builds m_CurrentMissions; the loops
        /// over slots rely on the array being at least this long.
        /// </summary>
        public int m_NbCurrentMissions = 3;
        public bool m_UseLocalisation = false;

        /// <summary>
        /// Tier currently drawn from; GetMissionList only ever raises it, and ResetData sets it
        /// back to 0.
        /// </summary>
        public int m_CurrentTier;

        public bool m_Sorted = false;
        public bool m_SortbyType = false;
        
        private List<Missions.MissionInfo> m_SaveMissions;

        /// <summary>
        /// Missions still available to draw, keyed by tier cast to int; GetNewMission removes drawn
        /// entries and deletes a tier's key once its list is empty.
        /// </summary>
        private Dictionary<int, List<Missions.MissionInfo>> m_TierMissions = new Dictionary<int, List<Missions.MissionInfo>>();

        [HideInInspector]
        public event Missions.MissionCompleted m_MissionCompletedCallback;

        public override void Awake()
        {
            // Set before calling base.Awake so the flag is already in place when the base method
            // runs.
            m_DontDestroyOnLoad = true;
            base.Awake();
        }

        void Start()
        {
            // The type-name key used here is the same one Reset and Reset(type) pass back to the
            // save manager.
            SaveGameManager.Instance.Register(GetType().ToString(), new RegisteredGameData.Load(LoadGame), new RegisteredGameData.Save(SaveGame), new RegisteredGameData.Reset(ResetData));
            CheatsManager.Instance.Register(GetType().ToString(), new DrawCheats(DrawCheats));
        }

        public void Reset()
        {
            SaveGameManager.Instance.ResetSaveGame(GetType().ToString());
        }

        /// <summary>
        /// Resets progress only for active missions that are not yet unlocked, then writes the save
        /// at once.
        /// </summary>
        public void Reset(MissionTypeID.ID i_Type)
        {
            InternalResetLevelMissions();
            SaveGameManager.Instance.WriteSaveGame(GetType().ToString());
        }

        /// <summary>
        /// Frees the slots of unlocked missions so they read as -1; the next UpdateCurrentMissions
        /// fills them.
        /// </summary>
        public void RemoveCompletedMission()
        {
            for (int i = 0; i < m_NbCurrentMissions; ++i)
            {
                if (m_CurrentMissions[i] != -1 && m_SaveMissions[(m_CurrentMissions[i])].m_Unlocked)
                    m_CurrentMissions[i] = -1;
            }
        }

        public void Notify(MissionTypeID.ID i_Type, float i_Value)
        {
            InternalNotify(i_Type, i_Value);
        }

        public void Notify(MissionTypeID.ID i_Type, int i_Value)
        {
            InternalNotify(i_Type, i_Value);
        }

        public void UpdateCurrentMissions()
        {
            InternalSelectRandomMission();
        }

        public string GetMissionName(int i_Index)
        {
            // Indices past the end return a placeholder string instead of throwing.
            if (i_Index >= m_SaveMissions.Count)
                return "NULL MISSION :-(";
            return m_UseLocalisation ? LocalizationManager.Instance.GetString(m_SaveMissions[i_Index].m_Name) : m_SaveMissions[i_Index].m_Name;
        }

        public string GetMissionDescription(int i_Index)
        {
            if (i_Index >= m_SaveMissions.Count)
                return "NULL MISSION :-(";
            return m_UseLocalisation ? LocalizationManager.Instance.GetString(m_SaveMissions[i_Index].m_Description) : m_SaveMissions[i_Index].m_Description;
        }

        public bool IsMissionCompleted(int i_Index)
        {
            if (i_Index >= m_SaveMissions.Count)
                return false;
            return m_SaveMissions[i_Index].m_Unlocked;
        }

        /// <summary>
        /// Only occupied slots whose mission type matches are updated; a true result from
        /// UpdateValue is treated as completion, so it is logged and raised through the callback
        /// with localized text when m_UseLocalisation is set.
        /// </summary>
        private void InternalNotify(MissionTypeID.ID i_Type, float i_Value)
        {
            for (int i = 0; i < m_NbCurrentMissions; ++i)
            {
                int l_MissionIndex = m_CurrentMissions[i];
                if (l_MissionIndex == -1)
                    continue;

                Missions.MissionInfo l_CurrentMission = m_SaveMissions[l_MissionIndex];
                if (l_CurrentMission.m_Type != i_Type)
                    continue;

                if (l_CurrentMission.UpdateValue(i_Value))
                {
                    Debug.Log("--[MISSION] " + l_CurrentMission.m_Name + " UNLOCKED : " + l_CurrentMission.m_Description);
                    if (m_MissionCompletedCallback != null)
                        m_MissionCompletedCallback(m_UseLocalisation ? LocalizationManager.Instance.GetString(l_CurrentMission.m_Name) : l_CurrentMission.m_Name, m_UseLocalisation ? LocalizationManager.Instance.GetString(l_CurrentMission.m_Description) : l_CurrentMission.m_Description);
                }
            }
        }

        private void InternalResetLevelMissions()
        {
            foreach (int i in m_CurrentMissions)
            {
                if (i < 0)
                    continue;

                if (m_SaveMissions[i].m_Unlocked)
                    continue;

                m_SaveMissions[i].Reset();
            }
        }

        /// <summary>
        /// Moves surviving unfinished missions to the front and fills the remaining slots. For
        /// example, with slots [5,-1,7] and mission 7 unlocked, the result is [5,-1,-1], and slots
        /// 1 and 2 are then drawn anew.
        /// </summary>
        private void InternalSelectRandomMission()
        {
            // Clean up current list
            int[] l_InUsedArray = new int[m_NbCurrentMissions];
            
            int l_Cpt = 0;
            while (l_Cpt < m_NbCurrentMissions)
                l_InUsedArray[l_Cpt++] = -1;

            l_Cpt = 0;

            foreach (int i in m_CurrentMissions)
            {
                if (i != -1 && !m_SaveMissions[i].m_Unlocked)
                {
                    l_InUsedArray[l_Cpt] = i;
                    l_Cpt++;
                }
            }

            m_CurrentMissions = l_InUsedArray;

            // Select New Missions
            for (int i = 0; i < m_NbCurrentMissions; ++i)
            {
                if (m_CurrentMissions[i] == -1)
                    m_CurrentMissions[i] = GetNewMission();
            }
        }

        /// <summary>
        /// Draws a random mission from the current tier and removes it so it cannot be drawn again.
        /// For example, if tier 0 holds two missions and three slots are empty, the first two draws
        /// empty tier 0 and delete its key, so the third draw comes from the next tier that has
        /// entries. Returns -1 when no tier has missions left.
        /// </summary>
        private int GetNewMission()
        {
            List<Missions.MissionInfo> l_Missions = GetMissionList();
            if (l_Missions == null)
                return -1;

            Missions.MissionInfo l_MissionInfo = l_Missions[UnityEngine.Random.Range(0, l_Missions.Count)];

            l_Missions.Remove(l_MissionInfo);

            if (l_Missions.Count == 0)
                m_TierMissions.Remove(m_CurrentTier);
            
            l_MissionInfo.m_InUsed = true;

            return l_MissionInfo.m_Index;
        }

        private List<Missions.MissionInfo> GetMissionList()
        {
            // The last enum value bounds the search; a tier equal to it is never returned, so once
            // m_CurrentTier reaches it every draw yields null and slots stay at -1.
            int[] l_Values = Enum.GetValues(typeof(MissionTierID.ID)) as int[];
            int l_MaxIndex = l_Values[l_Values.Length - 1];

            while (m_CurrentTier < l_MaxIndex)
            {
                if (m_TierMissions.ContainsKey(m_CurrentTier))
                    return m_TierMissions[m_CurrentTier];

                ++m_CurrentTier;
            }

            return null;
        }

        #region SaveGame
        /// <summary>
        /// Builds fresh progress from m_InitialMissions, giving each mission its list position as
        /// m_Index, which keeps slot values valid as indices into m_SaveMissions. The tier lists and
        /// m_SaveMissions share each l_Mission, so the in-use flag a draw sets is the one saved.
        /// </summary>
        public void ResetData()
        {
            if (m_SaveMissions != null)
                m_SaveMissions.Clear();
            m_SaveMissions = null;
            m_TierMissions.Clear();

            m_SaveMissions = new List<Missions.MissionInfo>();

            for (int i = 0; i < m_InitialMissions.Count; ++i)
            {
                Missions.MissionInfo l_Mission = new Missions.MissionInfo(m_InitialMissions[i]);
                l_Mission.m_Index = i;

                m_SaveMissions.Add(l_Mission);

                // Store Per Tier
                if (!m_TierMissions.ContainsKey((int)l_Mission.m_Tier))
                    m_TierMissions.Add((int)l_Mission.m_Tier, new List<Missions.MissionInfo>());
                m_TierMissions[(int)l_Mission.m_Tier].Add(l_Mission);
            }

            m_CurrentMissions = new int[m_NbCurrentMissions];
            // Clean up current list and select the first valid mission
            int l_Cpt = 0;
            while (l_Cpt < m_CurrentMissions.Length)
                m_CurrentMissions[l_Cpt++] = -1;

            // The tier search restarts at 0 before filling all three empty slots.
            m_CurrentTier = 0;
            InternalSelectRandomMission();
        }

        /// <summary>
        /// Field order here must match the read order in LoadGame: the mission list, then the slot
        /// array, then the tier.
        /// </summary>
        public void SaveGame(BinaryWriter ao_OutputStream)
        {
            Serialization.DravatroSerializerClass<List<Missions.MissionInfo>, Missions.MissionInfo>.Write(ao_OutputStream, m_SaveMissions);

            Serialization.DravatroSerializer<int[]>.Write(ao_OutputStream, m_CurrentMissions);
            Serialization.DravatroSerializer<int>.Write(ao_OutputStream, m_CurrentTier);
            
        }

        public void LoadGame(BinaryReader ao_InputStream)
        {
            if (m_SaveMissions != null)
                m_SaveMissions.Clear();
            m_SaveMissions = null;
            m_TierMissions.Clear();

            Serialization.DravatroSerializerClass<List<Missions.MissionInfo>, Missions.MissionInfo>.Read(ao_InputStream, out m_SaveMissions);

            Serialization.DravatroSerializer<int[]>.Read(ao_InputStream, ref m_CurrentMissions);
            Serialization.DravatroSerializer<int>.Read(ao_InputStream, ref m_CurrentTier);

            // Old File : We need to add the missions
            if (m_SaveMissions.Count < m_InitialMissions.Count)
            {
                for (int i = m_SaveMissions.Count; i < m_InitialMissions.Count; ++i)
                {
                    Missions.MissionInfo l_Mission = new Missions.MissionInfo(m_InitialMissions[i]);
                    l_Mission.m_Index = i;
                    m_SaveMissions.Add(l_Mission);
                }
            }

            // Store available missions per tier
            foreach (Missions.MissionInfo l_Mission in m_SaveMissions)
            {
                // Missions that are unlocked or already in a slot are left out of the pools so
                // they are not drawn again.
                if (l_Mission.m_Unlocked || l_Mission.m_InUsed)
                    continue;

                if (!m_TierMissions.ContainsKey((int)l_Mission.m_Tier))
                    m_TierMissions.Add((int)l_Mission.m_Tier, new List<Missions.MissionInfo>());
                m_TierMissions[(int)l_Mission.m_Tier].Add(l_Mission);
            }           
        }

        #endregion// SaveGame

        #region Cheat

        private bool DrawCheats()
        {
            GUIStyle l_Style = CheatsManager.Instance.BaseStyleLabel;
            GUIStyle l_MissionStyle = CheatsManager.Instance.BaseStyleBtn;

            GUILayout.BeginHorizontal();
            GUILayout.Label("Name", l_Style);
            GUILayout.Label("Unlock", l_Style);
            GUILayout.Label("Current", l_Style);
            GUILayout.Label("Target", l_Style);
            GUILayout.Label("Type", l_Style);
            GUILayout.Label("Tier", l_Style);
            GUILayout.EndHorizontal();

            foreach (Missions.MissionInfo l_Mission in m_SaveMissions)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(l_Mission.m_Name, l_Style);

                // The toggle only displays the state; its return value is ignored, so clicking it
                // changes nothing.
                GUILayout.Toggle(l_Mission.m_Unlocked, string.Empty, l_Style);

                GUILayout.Label(l_Mission.m_CurrentValue.ToString(), l_Style);
                GUILayout.Label(l_Mission.m_FinalFalue.ToString(), l_Style);
                GUILayout.Label(l_Mission.m_Type.ToString(), l_Style);
                GUILayout.Label(l_Mission.m_Tier.ToString(), l_Style);

                // Reset and Unlock act on the saved mission directly and do not refill slots or
                // write the save.
                if (GUILayout.Button("Reset", l_MissionStyle))
                    l_Mission.Reset();

                if (GUILayout.Button("Unlock", l_MissionStyle))
                    l_Mission.ForceUnlock();

                GUILayout.EndHorizontal();
            }

            return true;
        }

        #endregion// Cheat
    }
}
