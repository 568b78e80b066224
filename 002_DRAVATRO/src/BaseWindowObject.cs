/*
 * A destructible window whose enemy value comes from EnemyManager for its destructible type. The
 * value is read at Start and again on each EnemySetting message until the window is destroyed.
 * Dying runs the base death, shows the indirect-destroy effect when the hit was not direct, and
 * destroys the object.
 */
using UnityEngine;

public class BaseWindowObject : Destructible
{
    [SerializeField]
    private bool m_IsEatable;
    public bool IsEatable => m_IsEatable;

    [SerializeField]
    private GameObject m_IndirectDestroyFX;

    private EnemyData.EnemyType m_EnemyValue;
    public EnemyData.EnemyType EnemyValue => m_EnemyValue;

    protected override void Die(GameObject i_Source = null, bool i_DirectDamage = false)
    {
        base.Die(i_Source, i_DirectDamage);

        if (!i_DirectDamage && m_IndirectDestroyFX != null)
        {
            DRAVATRO.Singleton<FXManager>.Instance.DisplayFX(m_IndirectDestroyFX, transform.position);
        }

        // Subclasses that override Die and call this last run their own logic before the object
        // goes.
        Destroy(gameObject);
    }

    protected override void Start() 
    {
        base.Start();
        SetEnemyData();
        EventManager.StartListening(EnemyManager.BaseMessage.EnemySetting.ToString(), SetEnemyData);
    }

    protected override void OnUpdate()
    { 
    }

    protected override void OnDestroy() 
    { 
        base.OnDestroy();
        EventManager.StopListening(EnemyManager.BaseMessage.EnemySetting.ToString(), SetEnemyData);
    }

    protected virtual void SetEnemyData()
    {
        m_EnemyValue = DRAVATRO.Singleton<EnemyManager>.Instance.GetEnemyValue(m_DestructableType);
    }

}
