/*
 * Shows a pooled score popup in the scoring player's colour. It returns itself to the pool after
 * m_TimeActive seconds, or at once when the result screen's ShowResult event fires. PoolOnStart
 * resets the timer and subscribes to that event; PoolOnDestroy unsubscribes.
 */
using TMPro;
using UnityEngine;

public class HudScoreFx : MonoBehaviour
{

    public TextMeshProUGUI m_ScoreLabel;

    public float m_TimeActive = 2;
    public Animator m_Anim;
    public Color[] m_Color;
    private float m_TimeDone = 0;


    private void PoolOnStart()
    {
        m_TimeDone = 0;
        EventManager.StartListening(ArcadeResultWindow.BaseMessage.ShowResult.ToString(), ForceToPool);
    }

    private void PoolOnDestroy()
    {
        EventManager.StopListening(ArcadeResultWindow.BaseMessage.ShowResult.ToString(), ForceToPool);

    }

    private void ForceToPool()
    {
        DRAVATRO.Singleton<PoolManager>.Instance.PoolObject(this.gameObject);
    }

    void Update()
    {
        m_TimeDone += Time.deltaTime;
        if (m_TimeDone > m_TimeActive)
        {
            ForceToPool();
        }
    }

    public void Setup(string i_Score, ID i_ID)
    {
        m_ScoreLabel.text = i_Score;
        // m_Color is indexed by the player ID cast to int, so it needs an entry for each ID.
        m_ScoreLabel.color = m_Color[(int)i_ID];
    }
}
