/*
 * When killed, a balloon seller runs the base civilian death, hides its balloons and plays the
 * balloon effect at its right hand.
 */
using UnityEngine;

public class BalloonSeller : BaseCivilian
{
    [SerializeField]
    Transform m_RightHand;

    [SerializeField]
    GameObject m_Balloons;

    protected override void Die(GameObject i_Source, bool i_DirectDamage = false)
    {
        base.Die(i_Source, i_DirectDamage);
        m_Balloons.SetActive(false);
        FXManager.Instance.DisplayBalloonFX(m_RightHand.position);
    }
}
