/*
 * Plays the chosen footstep sound on each trigger entry, except during a one-second quiet period
 * that begins at the first entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;
public class FootstepSFX : MonoBehaviour
{
    [Enum(typeof(AudioID_Global), true)]
    public string m_Sound;
    public bool m_IgnoreFirstOne = true;

    public void OnTriggerEnter(Collider i_Collider)
    {
        // Sound was playing on entry instead of after octopus got out of sewer
        if (m_IgnoreFirstOne)
        {
            // Every entry before the flag clears is silent and starts another one-second wait.
            StartCoroutine(IgnoreDelay());
        }
        else
        {
            DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(m_Sound, gameObject);
        }
    }

    private IEnumerator IgnoreDelay()
    {
        yield return new WaitForSeconds(1);
        m_IgnoreFirstOne = false;
    }
}
