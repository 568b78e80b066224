/*
 * A window prop that switches from its alive model to its dead model on death. A direct hit from a
 * monster while it is still dangerous stuns and damages that monster and places its electrocution
 * effect here. Other deaths show the plain destroyed effect.
 */
using DRAVATRO.Audio;
using UnityEngine;

public class NeonSign : BaseWindowObject
{
  private float m_CurrentFlash;
  /// <summary>
  /// True from Awake until the first death, so only the first direct hit can electrocute.
  /// </summary>
  private bool m_Dangerous;

  [SerializeField]
  private float m_StunDuration = 1;
  [SerializeField]
  private float m_DamageDone = 50f;

  public GameObject m_AliveState;
  public GameObject m_DeadState;

  protected override void Awake()
  {
    base.Awake();

    m_AliveState.SetActive(true);
    m_DeadState.SetActive(false);
    m_Dangerous = true;
  }

  protected override void Die(GameObject i_Source = null, bool i_DirectDamage = false)
  {
    if ((i_Source != null) && m_Dangerous && i_DirectDamage)
    {
      // Searched in parents so a child object of the monster can be the source. If none is found,
      // neither effect is shown.
      var l_StateMachine = i_Source.GetComponentInParent<MonsterStateMachine>();
      if (l_StateMachine != null)
      {
        l_StateMachine.Monster.StunBlink(m_StunDuration);
        l_StateMachine.Monster.Damage(m_DamageDone, gameObject, false);
        var l_ElectrocutionFX = l_StateMachine.Monster.m_ElectrocutionFX;
        l_ElectrocutionFX.SetActive(true);
        l_ElectrocutionFX.transform.position = transform.position;
      }
    }
    else
    {
      FXManager.Instance.DisplayNeonDestroyedFX(gameObject.transform.position);
    }

    AudioManager.Instance.Play(AudioID_Global.props_neon_sign_broken, gameObject);

    m_Dangerous = false;
    m_AliveState.SetActive(false);
    m_DeadState.SetActive(true);
  }
}
