/*
 * Base class for every monster state. OnEnter receives the state machine and caches the monster,
 * rigidbody and transform for subclasses, so overrides must call the base first. Animation and
 * effect callbacks default to doing nothing, and states allow going back to the street unless they
 * override it.
 */
using UnityEngine;

public abstract class MonsterState
{
    protected MonsterStateMachine m_StateMachine;

    protected Monster m_Monster;
    protected Rigidbody m_RigidBody;
    protected Transform m_Transform;

    public virtual bool CanGoBackToStreet
    {
        get { return true; }
    }

    public virtual void OnEnter(MonsterStateMachine i_MonsterMovement)
    {
        m_StateMachine = i_MonsterMovement;
        m_Monster = m_StateMachine.Monster;
        m_RigidBody = m_StateMachine.MonsterRigidBody;
        m_Transform = m_StateMachine.transform;
    }

	public abstract void OnUpdate();

	public abstract void OnFixedUpdate ();

	public abstract void OnExit ();

	public virtual void OnAnimationDone (MonsterStateMachine.Animation i_Animation) { }
    public virtual void PlayFX(MonsterStateMachine.AnimationFX i_FX) { }

    public override string ToString()
    {
        return GetType().Name;
    }
}
