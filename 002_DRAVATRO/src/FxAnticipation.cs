/*
 * Warning effect shown on an enemy's gun while its attack delay runs. It is scaled as asked and
 * goes back to the pool by itself once the delay is over; an attack stopped earlier pools it
 * sooner.
 */
using UnityEngine;

public class FxAnticipation : MonoBehaviour
{
    private float m_Duration;
    private float m_Timer;

    /// <summary>
    /// Also restarts the timer, since the effect is set up each time it is taken from the pool.
    /// </summary>
    public void SetAnticipationDuration(float i_Duration)
    {
        m_Duration = i_Duration;
        m_Timer = 0f;
    }

    public void SetAnticipationScale(float i_Scale)
    {
        transform.localScale = Vector3.one * i_Scale;
    }

    private void Update()
    {
        m_Timer += Time.deltaTime;
        if (m_Timer >= m_Duration)
        {
            DRAVATRO.Singleton<PoolManager>.Instance.PoolObject(gameObject);
        }
    }
}
