/*
 * Serializable reference to a sound event stored as a name. ID parses the name into AudioID_Global
 * once and caches it, but an unparseable name stays NONE and is reparsed, with a warning, on every
 * read.
 */
using DRAVATRO.Attribute;
using System;
using UnityEngine;

namespace DRAVATRO.Audio
{
    [Serializable]
    public class AudioEventReference
    {
        public AudioID_Global ID { get { if (m_ID == AudioID_Global.NONE) { try { m_ID = (AudioID_Global)System.Enum.Parse(typeof(AudioID_Global), m_StringEvent); } catch { m_ID = AudioID_Global.NONE; Debug.LogWarning(m_StringEvent + " not found in Enum AudioID_Global reset to NONE"); } } return m_ID; } }
        [Enum(typeof(AudioID_Global), true, "")]
        public string m_StringEvent;

        private AudioID_Global m_ID;
    }
}
