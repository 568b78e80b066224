/*
 * Loads a sound bank from a resource asset at Start, parents it under this object and registers it
 * with AudioManager by the bank's ID, so events can be looked up through GetAudioEvent. OnStop
 * undoes this by unregistering and destroying the bank, after which LoadBank may run again.
 * OnDestroy only unregisters.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// AudioHandler
//-----------------------------------------------------------------------------
namespace DRAVATRO.Audio {
    public class AudioHandler : MonoBehaviour
    {
        // Use to load bank
        public ResourcesAsset m_Resource;

        private AudioBank m_Bank = null;
        private bool m_RessourcesLoaded = false;

        void Start()
        {
            LoadBank();
        }

        public void LoadBank()
        {
            // Is the ressource set and tried to load bank.
            if (m_Resource != null && !m_RessourcesLoaded)
            {
                // m_RessourcesLoaded keeps a second call from creating another bank; only OnStop
                // clears it.
                m_Bank = m_Resource.Instantiate().GetComponent<AudioBank>();
                m_Bank.transform.parent = transform;
                m_RessourcesLoaded = true;
                AudioManager.Instance.Register(m_Bank.m_BankId, this);
            }
        }

        void OnDestroy()
        {
            // Unregistering happens only while AudioManager still exists.
            if (AudioManager.Exists())
            {
                // Set to return the element by default.
                if (m_Resource != null && m_RessourcesLoaded)
                {
                    // Set the bank asset to null
                    AudioManager.Instance.Unregister(m_Bank.m_BankId);
                }
            }
        }
        public void OnStop()
        {
            // Delete before closing if manager exist.
            // NOTE : Don't Delete the bank at close
            if (AudioManager.Exists())
            {
                // Set to return the element by default.
                if (m_Resource != null)
                {
                    if (m_RessourcesLoaded)
                    {
                        AudioManager.Instance.Unregister(m_Bank.m_BankId);
                        // DestroyImmediate removes the bank at once, so a following LoadBank can
                        // create a fresh one in the same frame.
                        DestroyImmediate(m_Bank.gameObject);
                        m_RessourcesLoaded = false;
                    }
                }
            }
        }

        public AudioEventInterface GetAudioEvent(AudioID_Global i_Event)
        {
            // Returns null until a bank is loaded, and again after OnStop.
            if (m_RessourcesLoaded)
                return m_Bank.GetEvent(i_Event);
            return null;
        }
    }
};
//-----------------------------------------------------------------------------
// EOF
//-----------------------------------------------------------------------------
