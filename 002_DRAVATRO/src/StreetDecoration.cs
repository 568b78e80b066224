/*
 * A destructible prop that shows its damaged model on death and its intact model again on Restore.
 * Its per-frame update is replaced with an empty one.
 */
using UnityEngine;

public class StreetDecoration : Destructible
{
  [SerializeField]
  private GameObject m_Intact;

  [SerializeField]
  private GameObject m_Damaged;

  protected override void OnUpdate()
  {
  }

  protected override void Die(GameObject i_Source = null, bool i_DirectDamage = false)
  {
    base.Die(i_Source, i_DirectDamage);
    m_Intact.SetActive(false);
    m_Damaged.SetActive(true);
  }

  public override void Restore()
  {
    base.Restore();
    m_Intact.SetActive(true);
    m_Damaged.SetActive(false);
  }
}
