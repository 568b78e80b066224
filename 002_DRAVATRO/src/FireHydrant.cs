/*
 * A destructible prop that, after the base death handling, shows its water effect at its position.
 */
using UnityEngine;

public class FireHydrant : Destructible
{
  [SerializeField]
  private GameObject m_WaterFX;

  protected override void Die(GameObject i_Source = null, bool i_DirectDamage = false)
  {
    base.Die(i_Source, i_DirectDamage);
    FXManager.Instance.DisplayFX(m_WaterFX, transform.position);
  }
}
