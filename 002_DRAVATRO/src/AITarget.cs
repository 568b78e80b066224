/*
 * Marks a GameObject as something a computer-controlled monster may go for. It stores the target's
 * kind, a score value and a flag saying a monster has claimed it. The value is taken from
 * AIManager's AIData whenever the type is assigned; for enemies it depends on the kind of the
 * attached Destructible.
 */
using UnityEngine;
using DRAVATRO;

public class AITarget : MonoBehaviour {

    public enum TargetType
    {
        Building,
        Enemy,
        Pickup
    }

    private TargetType  m_TargetType;
    /// <summary>
    /// Set by AIBehaviour when a monster picks this target and cleared when it drops a target that
    /// left the x band; checked during its search when only one monster per target is allowed.
    /// </summary>
    private bool        m_InUse;

    private float       m_Value;

#region Accessor

    public TargetType Type
    {
        get { return m_TargetType; }
        set 
        { 
            m_TargetType = value;
            // The value is refreshed on every assignment, so a changed AIData takes effect only
            // when the type is set again.
            GetTargetValue();
        }
    }

    public bool InUse
    {
        get { return m_InUse; }
        set { m_InUse = value; }
    }

    public float Value
    {
        get { return m_Value; }
        set { m_Value = value; }
    }

#endregion

    public void GetTargetValue()
    {
        switch(Type)
        {
            case TargetType.Building:
                Value = AIManager.Instance.m_AIData.m_ValueBuidling;
                break;

            case TargetType.Pickup :
                Value = AIManager.Instance.m_AIData.m_ValueMutagen;
                break;

            case TargetType.Enemy :
                // An enemy without a Destructible, or of a kind not listed below, keeps its
                // previous Value, which starts at 0. A zero value gives a zero score, and
                // AIBehaviour never picks a target scoring 0.
                Destructible d = gameObject.GetComponent<Destructible>();
                if (d != null)
                {
                    switch(d.ThisDestructableType)
                    {
                        case Destructible.DestructibleType.Civil          : Value = AIManager.Instance.m_AIData.m_ValuePedestrian;    break;
                        case Destructible.DestructibleType.CivilCar       : Value = AIManager.Instance.m_AIData.m_ValueCivilCar;      break;
                        case Destructible.DestructibleType.Police         : Value = AIManager.Instance.m_AIData.m_ValuePolice;        break;
                        case Destructible.DestructibleType.PoliceCar      : Value = AIManager.Instance.m_AIData.m_ValuePoliceCar;     break;
                        case Destructible.DestructibleType.Swat           : Value = AIManager.Instance.m_AIData.m_ValueSwat;          break;
                        case Destructible.DestructibleType.SwatCar        : Value = AIManager.Instance.m_AIData.m_ValueSwatCar;       break;
                        case Destructible.DestructibleType.Tank           : Value = AIManager.Instance.m_AIData.m_ValueTank;          break;
                        case Destructible.DestructibleType.Parachutist    : Value = AIManager.Instance.m_AIData.m_ValueParachutist;   break;
                        // The army, media and SWAT helicopters share one value.
                        case Destructible.DestructibleType.ArmyHelicopter : Value = AIManager.Instance.m_AIData.m_ValueHelicopter;    break;
                        case Destructible.DestructibleType.MediaHelicopter: Value = AIManager.Instance.m_AIData.m_ValueHelicopter;    break;
                        case Destructible.DestructibleType.SwatHelicopter : Value = AIManager.Instance.m_AIData.m_ValueHelicopter;    break;
                        case Destructible.DestructibleType.Bombardier     : Value = AIManager.Instance.m_AIData.m_ValueArmyPlane;     break;
                    }
                }
                break;
        }
    }

}
