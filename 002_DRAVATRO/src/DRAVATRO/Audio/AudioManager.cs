/*
 * Central access point for sound events: banks register a handler under their bank ID, and every
 * play, stop, pause, resume and query resolves an event either by asking each registered handler
 * in turn or by searching a GameObject's child components. String overloads first parse the name
 * into an AudioID_Global value and fall back to NONE on unknown names. Play takes an instance from
 * the object pool for events that allow several copies, reclaiming an in-use pooled object when
 * none is free. Mixer-wide muting and snapshot changes act on the Master mixer loaded from
 * Resources at startup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Audio;

namespace DRAVATRO.Audio
{
    public class AudioManager : Singleton<AudioManager>
    {
        /// <summary>
        /// One handler per bank ID; the first registration wins and MASTER is never stored.
        /// </summary>
        private Dictionary<AudioBankID, AudioHandler> m_AudioHandler = new Dictionary<AudioBankID, AudioHandler>();
        public string m_SFXVolumeParameter;
        public string m_MusicVolumeParameter;
        [HideInInspector]
        public AudioMixer m_MainMixer;
        [HideInInspector]
        public string m_AttractSnapshot = "Attract";
        [HideInInspector]
        public string m_GameSnapshot = "Game";

        public override void Awake()
        {
            m_DontDestroyOnLoad = true;
            base.Awake();

            // Loads the mixer asset at Audio/Master from a Resources folder; MuteAll and
            // SetSnapshot both write to it.
            m_MainMixer = Resources.Load<AudioMixer>("Audio/Master");
        }

        public void Register(AudioBankID i_BankId, AudioHandler i_AudioHandler)
        {
            // A duplicate ID is ignored rather than replacing the existing handler.
            if (AudioBankID.MASTER != i_BankId && !m_AudioHandler.ContainsKey(i_BankId))
            {
                m_AudioHandler.Add(i_BankId, i_AudioHandler);
            }
        }

        public void Unregister(AudioBankID i_BankId)
        {
            // Unknown IDs are ignored.
            if (m_AudioHandler.ContainsKey(i_BankId))
            {
                m_AudioHandler.Remove(i_BankId);
            }
        }

        public AudioEventInterface Play(string i_SoundEvent, GameObject i_GameObject = null)
        {
            // Unknown names become NONE, which is then looked up like any other ID.
            AudioID_Global l_EventId = GetSoundID(i_SoundEvent);
            return Play(l_EventId, i_GameObject);
        }

        public AudioEventInterface Play(AudioID_Global i_SoundEvent, GameObject i_GameObject = null)
        {
            // The first handler that knows the ID supplies the template event; when several banks
            // define it, dictionary enumeration order decides which one wins.
            AudioEventInterface l_Event = GetSoundFromAllBanks(i_SoundEvent);

            if (l_Event != null)
            {
                //get pool object
                if (l_Event.m_AllowMultipleAudio)
                {
                    // Asks the pool for a free object keyed by the event name; on failure the
                    // first in-use object is force-stopped and returned to the pool, then the
                    // request is repeated so the new sound takes its slot.
                    var l_Object = Singleton<PoolManager>.Instance.GetObjectForType(l_Event.m_EventName, true);

                    if (l_Object == null)
                    {
                        l_Object = Singleton<PoolManager>.Instance.GetUsePoolFirstObject(l_Event.m_EventName);
                        if (l_Object != null)
                        {
                            l_Object.GetComponent<AudioEvent>().ForceStop();
                            Singleton<PoolManager>.Instance.PoolObject(l_Object);
                        }

                        l_Object = Singleton<PoolManager>.Instance.GetObjectForType(l_Event.m_EventName, true);  
                    }

                    // If the pool still yields nothing, the bank's own event component plays
                    // instead.
                    if (l_Object != null) l_Event = l_Object.GetComponent<AudioEvent>();

                }

                // The instance actually playing is returned, so callers must keep it rather than
                // the template; with no target object its local position is reset to zero.
                AudioEventInterface l_EventObject = l_Event.Play(i_GameObject);
                if (i_GameObject == null)
                {
                    l_EventObject.transform.localPosition = Vector3.zero;
                }
                return l_EventObject;
            }
            // Null when no registered bank has the event.
            return null;
        }

        public void Stop(string i_SoundEvent, GameObject i_GameObject = null)
        {
            AudioID_Global l_EventId = GetSoundID(i_SoundEvent);
            Stop(l_EventId, i_GameObject);
        }

        public void Stop(AudioID_Global i_SoundEvent, GameObject i_GameObject = null)
        {
            AudioEventInterface l_Event = null;
            // Without a target object the bank's template event is stopped; with one, the first
            // matching event component in that object's hierarchy is stopped.
            if (i_GameObject == null)
            {
                l_Event = GetSoundFromAllBanks(i_SoundEvent);
            }
            else
            {
                l_Event = GetSoundFromGameObject(i_SoundEvent, i_GameObject);
            }

            if (l_Event != null)
            {
                l_Event.Stop();
            }
        }

        public void StopAll(AudioID_Global i_SoundEvent)
        {
            // Raises the ForceStop event through EventManager with the ID's name as argument
            // instead of resolving a single event.
            StopAllSoundFromAllBanks(i_SoundEvent);
        }

        public void Pause(string i_SoundEvent, GameObject i_GameObject = null)
        {
            AudioID_Global l_EventId = GetSoundID(i_SoundEvent);
            Pause(l_EventId, i_GameObject);
        }

        public void Pause(AudioID_Global i_SoundEvent, GameObject i_GameObject = null)
        {
            // Same lookup as Stop: bank template without a target object, hierarchy search with
            // one.
            AudioEventInterface l_Event = null;
            if (i_GameObject == null)
            {
                l_Event = GetSoundFromAllBanks(i_SoundEvent);
            }
            else
            {
                l_Event = GetSoundFromGameObject(i_SoundEvent, i_GameObject);
            }

            if (l_Event != null)
            {
                l_Event.Pause();
            }
        }

        public void Resume(string i_SoundEvent, GameObject i_GameObject = null)
        {
            AudioID_Global l_EventId = GetSoundID(i_SoundEvent);
            Resume(l_EventId, i_GameObject);
        }

        public void Resume(AudioID_Global i_SoundEvent, GameObject i_GameObject = null)
        {
            // Same lookup as Stop, then resumes the found event.
            AudioEventInterface l_Event = null;
            if (i_GameObject == null)
            {
                l_Event = GetSoundFromAllBanks(i_SoundEvent);
            }
            else
            {
                l_Event = GetSoundFromGameObject(i_SoundEvent, i_GameObject);
            }

            if (l_Event != null)
            {
                l_Event.Resume();
            }
        }

        public bool IsPlaying(string i_SoundEvent, GameObject i_GameObject = null)
        {
            AudioID_Global l_EventId = GetSoundID(i_SoundEvent);
            return IsPlaying(l_EventId, i_GameObject);
        }

        public bool IsPlaying(AudioID_Global i_SoundEvent, GameObject i_GameObject = null)
        {
            // Same lookup as Stop; false when nothing matches.
            AudioEventInterface l_Event = null;
            if (i_GameObject == null)
            {
                l_Event = GetSoundFromAllBanks(i_SoundEvent);
            }
            else
            {
                l_Event = GetSoundFromGameObject(i_SoundEvent, i_GameObject);
            }

            if (l_Event != null)
            {
                return l_Event.IsPlaying();
            }
            return false;
        }

        public bool IsLooping(string i_SoundEvent, GameObject i_GameObject = null)
        {
            AudioID_Global l_EventId = GetSoundID(i_SoundEvent);
            return IsLooping(l_EventId, i_GameObject);
        }

        public bool IsLooping(AudioID_Global i_SoundEvent, GameObject i_GameObject = null)
        {
            AudioEventInterface l_Event = null;
            if (i_GameObject == null)
            {
                l_Event = GetSoundFromAllBanks(i_SoundEvent);
            }
            else
            {
                l_Event = GetSoundFromGameObject(i_SoundEvent, i_GameObject);
            }

            // The second test uses Unity's implicit bool conversion, which also rejects a
            // component that has been destroyed.
            if (l_Event != null && l_Event)
            {
                return l_Event.IsLooping();
            }
            return false;
        }

        private void StopAllSoundFromAllBanks(AudioID_Global i_SoundEvent)
        {
            EventManager<string>.TriggerEvent(AudioEvent.BaseMessage.ForceStop.ToString(), i_SoundEvent.ToString());
        }

        private AudioEventInterface GetSoundFromAllBanks(AudioID_Global i_SoundEvent)
        {
            foreach (var l_Handler in m_AudioHandler)
            {
                AudioEventInterface l_Sound = l_Handler.Value.GetAudioEvent(i_SoundEvent);
                if (l_Sound != null)
                {
                    return l_Sound;
                }
            }
            return null;
        }

        private AudioEventInterface GetSoundFromGameObject(AudioID_Global i_SoundEvent, GameObject i_GameObject)
        {
            // Searches the object itself and its active children in hierarchy order; the first
            // match wins.
            var l_AudioEvent = i_GameObject.GetComponentsInChildren<AudioEventInterface>();
            foreach (var l_Event in l_AudioEvent)
            {
                // Events whose name does not parse as an AudioID_Global value are skipped.
                AudioID_Global l_EventID;
                if (!Enum.TryParse(l_Event.m_EventName, out l_EventID))
                {
                    continue;
                }
                if (l_EventID == i_SoundEvent)
                {
                    return l_Event;
                }
            }
            return null;
        }

        private AudioID_Global GetSoundID(string i_ID)
        {
            try
            {
                // Case-sensitive parse; null, empty or unknown names all return NONE, and only a
                // non-empty unknown name is logged.
                return (AudioID_Global)Enum.Parse(typeof(AudioID_Global), i_ID);
            }
            catch
            {
                if (!string.IsNullOrEmpty(i_ID))
                {
                    Debug.Log("AUDIO ID IS MISSING -> " + i_ID + " is not in AudioID_Global. Export events id");
                }
                return AudioID_Global.NONE;
            }
        }

        public void MuteAll(bool i_Mute)
        {
            // Muting writes -80 to the mixer's exposed "volume" parameter and unmuting writes 0.
            float l_Volume = i_Mute ? -80f : 0f;
            
            Singleton<AudioManager>.Instance.m_MainMixer.SetFloat("volume", l_Volume);
        }

        public void MuteBank(AudioBankID i_BankName, bool i_Mute)
        {
        }


        public void SetVolumeAll(float i_Volume)
        {
        }

        public void SetVolumeBank(AudioBankID i_BankName, float i_Volume)
        {
        }

        private void SetVolumeHandler(AudioHandler i_Handler, float i_Volume)
        {
        }

        public void SetSnapshot(string i_Snapshot, float i_Transition)
        {
            // Moves the Master mixer to the named snapshot over i_Transition seconds; the snapshot
            // must exist in that mixer.
            Singleton<AudioManager>.Instance.m_MainMixer.FindSnapshot(i_Snapshot).TransitionTo(i_Transition);
        }

        public void RemoveSnapshot(float i_Transition)
        {
        }
    }
}
