/*
 * A projectile that flies straight toward a target set by FireAt. On its first trigger contact it
 * damages the nearest Destructible in the collider's parents, shows an impact effect, plays a
 * sound and destroys itself. Subclasses override Update and FireAt to change the flight path while
 * reusing this hit handling.
 */
using DRAVATRO;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Bullet : MonoBehaviour
{
    [SerializeField]
    protected int m_Damage = 0;

    [SerializeField]
    protected float m_Speed = 1.0f;

    protected Vector3 m_StartPosition;
    protected Vector3 m_Target;

    protected float m_StartTime;
    protected float m_RequiredTime;

    [SelectObject(typeof(GameObject), "Assets/Art/FX/Prefabs/Enemy/Weapons")]
    [SerializeField]
    protected GameObject m_BulletImpactFx = null;

    bool m_HasExploded = false;

    [Enum(typeof(AudioID_Global), true)]
    public string m_ImpactSFX;

    protected virtual void OnTriggerEnter(Collider i_Collider)
    {
        // Destroy takes effect only at the end of the frame, so this flag stops further trigger
        // contacts in that frame from hitting again.
        if(m_HasExploded)
        {
            return;
        }

        Destructible destructible = i_Collider.gameObject.GetComponentInParent<Destructible>();
        if (destructible != null)
        {
            destructible.Damage(m_Damage, gameObject);
        }
        FXManager.Instance.DisplayFX(m_BulletImpactFx, transform.position);
        AudioManager.Instance.Play(m_ImpactSFX, gameObject);
        m_HasExploded = true;
        Destroy(gameObject);
    }

    protected virtual void Update()
    {
        // The direction comes from the fixed start and target, not the current position, so the
        // bullet keeps going past the target. Speed is in units per second.
        transform.position += (m_Target - m_StartPosition).normalized * m_Speed * Time.deltaTime;
    }

    public virtual void FireAt(Vector3 i_Target, float i_Damage, float i_Speed)
    {
        m_StartPosition = transform.position;

        //-1 to 'NOT_SET'
        if (i_Damage != -1)
        {
            m_Damage = (int)i_Damage;
        }

        //-1 to 'NOT_SET'
        if (i_Speed != -1)
        {
            m_Speed = i_Speed;
        }
        
        //Shoot to target torso
        m_Target = i_Target + Vector3.up;
        transform.LookAt(m_Target);
        // Roll is cleared so only the pitch and yaw from LookAt remain.
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
    }
}
