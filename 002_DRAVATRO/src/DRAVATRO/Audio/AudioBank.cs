/*
 * Collects the sound events placed under a bank object and indexes them by event ID. Awake turns
 * m_BankName into an AudioBankID, falling back to NONE. Start then scans all child
 * AudioEventInterface components, parses each event name into an AudioID_Global key and creates
 * the event's pool. GetEvent returns null before Start has run or for an ID not in the bank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Audio
{
    // NOTE : Manage prefab bank
    public class AudioBank : MonoBehaviour
    {
        public AudioBankID m_BankId;
        // For debug purpose only
        public string m_BankName = string.Empty;

        public Dictionary<AudioID_Global, AudioEventInterface> m_AudioEvents = new Dictionary<AudioID_Global, AudioEventInterface>();

        void Awake()
        {
            m_BankId = GetBankID();
        }
        private void Start()
        {
            BuildEventsDic();
        }
        public AudioEventInterface GetEvent(AudioID_Global i_ID)
        {
            AudioEventInterface l_Event;
            if (m_AudioEvents.TryGetValue(i_ID, out l_Event))
            {
                return l_Event;
            }
            return null;
        }
        private void BuildEventsDic()
        {
            m_AudioEvents.Clear();
            // A name that doesn't parse, or a duplicate ID that makes Add throw, is logged and
            // skipped. The event's pool is still created, since CreatePool sits outside the try.
            foreach (AudioEventInterface item in GetComponentsInChildren<AudioEventInterface>())
            {
                try
                {
                    // Temporary 
                    AudioID_Global l_EventId = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), item.m_EventName);
                    m_AudioEvents.Add(l_EventId, item);
                }
                catch
                {
                    // NOTE : Might add it later in AudioEvent
                    Debug.Log("FAILED ADDING " + item.m_EventName + " IN BANK " + m_BankId);
                }

                // NOTE : Temporary
                item.CreatePool();
            }
        }

        // NOTE : Temporary
        private AudioBankID GetBankID()
        {
            try
            {
                return (AudioBankID)Enum.Parse(typeof(AudioBankID), m_BankName);
            }
            catch
            {
                // An empty bank name quietly maps to NONE; only a non-empty unknown name is
                // logged.
                if (!string.IsNullOrEmpty(m_BankName))
                    Debug.Log("BANK ID IS MISSING ->" + m_BankName + " is not in AudioBankID. Export events id");
                return AudioBankID.NONE;
            }
        }
    }
}
