/*
 * Moves a best-player marker between per-player slots, following whichever living player
 * ScoreManager reports as best. While that player's score is zero, the marker plays its exit
 * animation. When a score appears, the marker snaps to the leader and plays its entry animation.
 * After that, each change of leader starts an eased move to the new slot. m_ListPos is indexed by
 * the player ID cast to int, so it needs one entry per ID in that order.
 */
using DRAVATRO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BestPlayer : MonoBehaviour
{
    public List<Transform> m_ListPos;

    public float m_MoveDuration = 0;
    public AnimationCurve m_AnimCurve;
    public TrailRenderer m_TrailRenderer;

    private ID m_Current;
    private Animator m_Animator;
    private Coroutine m_CurrentMove;
    private float m_InitialTrailTime;

    private bool m_InitialScore = false;

    // Use this for initialization
    void Start()
    {
        m_Current = Singleton<ScoreManager>.Instance.GetBestPlayer();
        transform.position = m_ListPos[(int)m_Current].position;
        m_Animator = GetComponent<Animator>();
        m_InitialTrailTime = m_TrailRenderer.time;
    }

    private void Update()
    {
        // m_InitialScore latches the zero-score case, so IDLEOUT fires only once and the next
        // nonzero score snaps the marker instead of gliding it.
        ID newBest = Singleton<ScoreManager>.Instance.GetBestAlivePlayer(false);
        if (Singleton<ScoreManager>.Instance.GetPlayerScoreInfos(newBest).Score == 0)
        {
            if (!m_InitialScore)
            {
                m_Animator.SetTrigger("IDLEOUT");
                m_InitialScore = true;
            }
        }
        else
        {
            if (m_InitialScore)
            {
                if (m_InitialScore)
                {
                    m_Current = newBest;
                    transform.position = m_ListPos[(int)m_Current].position;
                    m_Animator.SetTrigger("IN");
                    m_InitialScore = false;
                }
            }
            else if (newBest != m_Current)
            {
                m_Current = newBest;
                // Stopping the running move makes the new one start from wherever the marker is
                // mid-flight.
                if (m_CurrentMove != null)
                    StopCoroutine(m_CurrentMove);

                m_CurrentMove = StartCoroutine(MoveToPlayer());
            }
        }

        // The trail lifetime scales with timeScale: at 0.5, the trail keeps half its usual time.
        m_TrailRenderer.time = m_InitialTrailTime * Time.timeScale;

    }

    private IEnumerator MoveToPlayer()
    {
        Vector3 startPos = this.transform.position;
        Vector3 dest = m_ListPos[(int)m_Current].position;
        Debug.Log(dest);
        float time = 0;

        // Unscaled time keeps the move at m_MoveDuration real seconds even in slow motion; with a
        // duration of 0 the loop is skipped and the marker jumps straight to the slot.
        while (time < m_MoveDuration)
        {
            // Clamping stops a curve that overshoots from pushing the marker past either end.
            var ratio = Mathf.Clamp(m_AnimCurve.Evaluate(time / m_MoveDuration), 0f, 1f);
            this.transform.position = Vector3.Lerp(startPos, dest, ratio);
            yield return new WaitForEndOfFrame();
            time += Time.unscaledDeltaTime;
        }

        this.transform.position = m_ListPos[(int)m_Current].position;
        m_Animator.SetTrigger("NewBestPlayer");
    }
}
