/*
 * Player audio options. Sound effects and music are switched together through AudioActive, which
 * also mutes or unmutes the whole mix through AudioManager; both start on.
 */
using DRAVATRO;
using DRAVATRO.Audio;

public class OptionsManager : Singleton<OptionsManager>
{
    private bool m_SoundsActive = true;
    private bool m_MusicActive = true;

    public bool SoundsActive { get { return m_SoundsActive; } }

    public bool MusicActive { get { return m_MusicActive; } }

    public bool AudioActive
    {
        get { return m_SoundsActive && m_MusicActive; }
        set
        {
            m_SoundsActive = value;
            m_MusicActive = value;
            Singleton<AudioManager>.Instance.MuteAll(!value);
        }
    }
}
