/*
 * PoolOnStart plays the chosen global sound on this object and schedules StopAudio after
 * m_Duration seconds. PoolOnDestroy or OnDestroy stop it sooner.
 */
using DRAVATRO.Audio;
using DRAVATRO.Attribute;
using UnityEngine;

public class FxAttachSound : MonoBehaviour
{
  public float m_Duration;
  
  [Enum(typeof(AudioID_Global), true, "")]
  public string m_SpawnSound = AudioID_Global.NONE.ToString();
  
  private AudioEventInterface m_AudioInterface;

  private void PoolOnStart()
  {
    m_AudioInterface = AudioManager.Instance.Play(m_SpawnSound, gameObject);
    Invoke("StopAudio", m_Duration);
  }

  private void PoolOnDestroy()
  {
    StopAudio();
  }

  private void OnDestroy()
  {
    StopAudio();
  }

  private void StopAudio()
  {
    // Clearing the handle makes any later call do nothing.
    if (m_AudioInterface != null)
    {
      m_AudioInterface.Stop();
      m_AudioInterface = null;
    }
  }
}
