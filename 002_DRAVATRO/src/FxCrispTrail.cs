/*
 * Trail of an absorbed power-up: it flies at m_Speed to the target (a monster's head), following
 * it, then shows the absorbed effect on the target and goes back to the pool.
 */
using UnityEngine;

public class FxCrispTrail : MonoBehaviour
{
    public float m_Speed = 30f;

    private Transform m_Target;
    private GameObject m_AbsorbedFx;

    public void SetCrispTrail(Transform i_Target, GameObject i_AbsorbedFx)
    {
        m_Target = i_Target;
        m_AbsorbedFx = i_AbsorbedFx;
    }

    private void Update()
    {
        if (m_Target == null)
        {
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position, m_Target.position, m_Speed * Time.deltaTime);

        if (transform.position == m_Target.position)
        {
            DRAVATRO.Singleton<FXManager>.Instance.DisplayFX(m_AbsorbedFx, m_Target);
            m_Target = null;
            DRAVATRO.Singleton<PoolManager>.Instance.PoolObject(gameObject);
        }
    }
}
