/*
 * Plays a global sound with one of four speaker transforms as its owner, chosen by ID: One front
 * left, Two back left, Three back right, Four front right.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class AudioSoundTransform : Singleton<AudioSoundTransform>
{
    [Header("Sound Transform")]
    public Transform m_FrontRightSound;
    public Transform m_FrontLeftSound;
    public Transform m_BackRightSound;
    public Transform m_BackLeftSound;


    public void PlaySoundAtPosition(AudioID_Global i_Sound, ID i_Owner)
    {
        // Default owner for any ID not matched below.
        GameObject l_Owner = gameObject;

        switch (i_Owner)
        {
            case ID.One: // Front left
                l_Owner = m_FrontLeftSound.gameObject;
                break;

            case ID.Two: // back left
                l_Owner = m_BackLeftSound.gameObject;
                break;

            case ID.Three: // back right
                l_Owner = m_BackRightSound.gameObject;
                break;

            case ID.Four: // front Right
                l_Owner = m_FrontRightSound.gameObject;
                break;
        }

        AudioManager.Instance.Play(i_Sound, l_Owner);
    }
}
