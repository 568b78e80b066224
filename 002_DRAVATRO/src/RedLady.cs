/*
 * A window occupant that shows an attached effect offset from it on start and tells LevelManager
 * when it is killed. UnspawnRedLady notifies subscribers, then destroys it; Abort only plays the
 * "Out" animation trigger.
 */
using System;
using UnityEngine;

public class RedLady : BaseWindowObject
{
    [SerializeField]
    private Animator m_Animator;

    public Action OnRedLadyUnspawn;
    [SerializeField]
    private Vector3 m_FXOffset;

    protected override void Start()
    {
        base.Start();
        GameObject fxInstance = DRAVATRO.Singleton<FXManager>.Instance.DisplayRedLadyFX(transform);
        // The offset is added to the effect's local position.
        fxInstance.transform.localPosition += m_FXOffset;
    }

    protected override void Die(GameObject i_Source = null, bool i_DirectDamage = false)
    {
        LevelManager.Instance.KillRedLady();
        base.Die(i_Source, i_DirectDamage);
    }

    public void Abort()
    {
        m_Animator.SetTrigger("Out");
    }

    public void UnspawnRedLady()
    {
        // Subscribers run before Destroy, while the object still exists.
        OnRedLadyUnspawn?.Invoke();
        Destroy(gameObject);
    }
}
