/*
 * A civilian that, while wandering, looks for a monster within its panic range and then either
 * flees or stops for a photo or selfie, chosen at random by its narcissist tendency. Fleeing picks
 * the side away from the monster and either runs at once or plays a turn animation whose events
 * rotate it and then start the run. Running moves the rigidbody along x only, in fixed update. The
 * photo state keeps the pedestrian turned sideways toward the monster.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using System.Collections;
using UnityEngine;

public class Pedestrian : BaseCivilian
{
    [SerializeField]
    string m_TurnAndRunLeftTrigger = "";

    [SerializeField]
    string m_TurnAndRunRightTrigger = "";

    [SerializeField]
    string m_RunLeftTrigger = "";

    [SerializeField]
    string m_RunRightTrigger = "";

    [SerializeField]
    string m_TakePhotoTrigger = "";

    [SerializeField]
    string m_TakeSelfieTrigger = "";

    bool m_IsRunning = false;
    bool m_IsTakingPhoto = false;

    const int TURN_DURATION = 18;

    [SerializeField]
    protected float m_PanicSpeed = 5;

    [SerializeField]
    protected float m_PanicRange = 40;

    [SerializeField]
    protected float m_NarcisistTendency = 0.25f;


    #region WANDER
    protected override void OnWanderUpdate()
    {
        if (!Dead)
        {
            // OnPanicEnter and the selfie facing read m_ClosestMonster after the state change, so
            // it is stored here.
            m_ClosestMonster = RampageFunctions.FindClosestMonsterInRange(transform.position, m_PanicRange);
            if (m_ClosestMonster != null)
            {
                //Random Narcisic behavior
                float narcissistness = UnityEngine.Random.Range(0.0f, 1.0f);
                // With the default 0.25, a roll below 0.25 (about one time in four) gives a
                // selfie, and anything else panics.
                if (narcissistness < m_NarcisistTendency)
                {
                    SetState(State.Selfie);
                }
                else
                {
                    AudioManager.Instance.Play(AudioID_Global.props_civilian_panic, gameObject);
                    SetState(State.Panic);
                }
            }
        }

        // The base wander update still runs on the frame a new state was set.
        base.OnWanderUpdate();
    }
    #endregion

    #region PANIC
    protected override void OnPanicEnter()
    {
        // A monster to the right means running left (direction -1). If the pedestrian faces the
        // wrong way, it plays a turn trigger and leaves m_IsRunning false until the OnRunBegin
        // animation event. If it already faces the right way, it starts running at once.
        if (transform.position.x < m_ClosestMonster.transform.position.x)
        {
            if (m_CurrentDirection == 1)
            {
                m_CurrentDirection = -1;
                SetAnimatorTrigger(m_TurnAndRunLeftTrigger);
            }
            else
            {
                SetAnimatorTrigger(m_RunLeftTrigger);
                m_IsRunning = true;
            }
        }
        else
        {
            if (m_CurrentDirection == -1)
            {
                m_CurrentDirection = 1;
                SetAnimatorTrigger(m_TurnAndRunRightTrigger);
            }
            else
            {
                SetAnimatorTrigger(m_RunRightTrigger);
                m_IsRunning = true;
            }
        }
    }

    protected override void OnPanicUpdate()
    {
        // Try to destroy pedestrian if it is far away from monster
        m_NextOutOfBoundTimeRemaining -= Time.deltaTime;
        if (m_NextOutOfBoundTimeRemaining <= 0.0f)
        {
            DestroyIfOutOfBounds();
        }
    }

    protected override void OnPanicFixedUpdate()
    {
        if (!Dead && m_IsRunning)
        {
            Vector3 currentPosition = m_Rigidbody.position;
            // Only x changes. For example, speed 5 with direction -1 and a 0.02 s fixed step moves
            // the body 0.1 units left.
            currentPosition.x += m_PanicSpeed * m_CurrentDirection * Time.fixedDeltaTime;
            m_Rigidbody.MovePosition(currentPosition);
        }
    }
    #endregion

    #region SELFIE
    protected override void OnSelfieEnter()
    {
        //Random select selfie or photo
        m_IsTakingPhoto = UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f ? true : false;

        // A roll above 0.5 picks the photo trigger, otherwise the selfie trigger.
        SetAnimatorTrigger(m_IsTakingPhoto ? m_TakePhotoTrigger : m_TakeSelfieTrigger);
    }

    protected override void OnSelfieUpdate()
    {
        if (!Dead)
        {
            // This range is 5 units wider than the wander check (45 with the default 40). While a
            // monster is found, the pedestrian stays; once none is found, it goes back to wandering,
            // where the flee-or-photo roll is made again.
            m_ClosestMonster = RampageFunctions.FindClosestMonsterInRange(transform.position, m_PanicRange + 5);
            if (m_ClosestMonster == null)
            {
                SetState(State.Wander);
            }
        }
    }

    protected override void OnSelfieFixedUpdate()
    {
        if (m_ClosestMonster != null)
        {
            // Make pedestrian look at monster
            transform.LookAt(m_ClosestMonster.transform);
        }

        // Look at the camera
        Vector3 eulerAngle = transform.localRotation.eulerAngles;
        if (m_IsTakingPhoto)
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0, eulerAngle.y + 90, 0));
        }
        else
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0, eulerAngle.y - 90, 0));
        }
    }

    protected override void PlayDeathMovement()
    {
        if (m_Rigidbody != null)
        {
            m_Rigidbody.useGravity = true;
            // The push is a random 1000 to 2400 from a point half a unit below, 1 to 2 units along
            // +z and up to 2 units aside on x, with radius 500. Bodies are thrown upward and
            // toward -z.
            m_Rigidbody.AddExplosionForce(UnityEngine.Random.Range(1000f, 2400f), transform.position + new Vector3(UnityEngine.Random.Range(-2f, 2f), -0.5f, UnityEngine.Random.Range(1f, 2f)), 500);
        }
    }


    #endregion


    #region ANIMATION EVENTS

    /// <summary>
    /// Make pedestrian turn left
    /// </summary>
    public void OnTurnLeft()
    {
        // These are called by animation events, and the turn lerps from one facing constant to the
        // other over TURN_DURATION frames.
        StartCoroutine(Turn(TURN_DURATION, Quaternion.Euler(FACE_RIGHT), Quaternion.Euler(FACE_LEFT)));
    }

    /// <summary>
    /// Make pedestrian turn right
    /// </summary>
    public void OnTurnRight()
    {
        StartCoroutine(Turn(TURN_DURATION, Quaternion.Euler(FACE_LEFT), Quaternion.Euler(FACE_RIGHT)));
    }

    /// <summary>
    /// Make pedestrian start run
    /// </summary>
    public void OnRunBegin()
    {
        m_IsRunning = true;
    }
    #endregion

    IEnumerator Turn(int i_FrameDuration, Quaternion i_StartRotation, Quaternion i_FinalRotation)
    {
        int frameCounter = 0;
        // The loop includes frameCounter equal to i_FrameDuration, so it runs 19 times for 18 and
        // ends exactly on the final rotation. Its length is counted in frames, not seconds.
        while (frameCounter <= i_FrameDuration)
        {
            transform.localRotation = Quaternion.Lerp(i_StartRotation, i_FinalRotation, frameCounter / (float)i_FrameDuration);
            frameCounter++;
            yield return new WaitForEndOfFrame();
        }
    }
}
