/*
 * Shows one player's end-of-game results. Setup fetches that player's score infos and hides the
 * panel if there are none. Otherwise it fills the labels, decides the ticket and jackpot display
 * for redemption mode, flags the best player and spawns the character model. The Display*Anim
 * methods count a stat label up from 0 through RollRoutine with a looping sound, and
 * OnFxBestAppear plays the best-player voice and the Win animation. Audio in the rolls and in
 * PlayStatsShown only goes ahead when m_SoundID is -1 or equals this panel's ID, and each of them
 * sets it to this ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using TMPro;
using DRAVATRO;
using Audio = DRAVATRO.Audio;

public class PlayerResultDisplay : MonoBehaviour
{
    private delegate void DisplayFunction(float i);

    public ID m_ID;
    /// <summary>
    /// This is the largest gap between start and final value for which RollRoutine shows random
    /// numbers before settling, e.g. a final value of 8 against the default 10.
    /// </summary>
    public int m_FakeRollValue = 10;

    public TextMeshProUGUI m_MonsterLabel;
    public TextMeshProUGUI m_ScoreLabel;
    public TextMeshProUGUI m_ScoreValue;

    [SerializeField]
    private GameObject m_FxBestGameObject;

    public TextMeshProUGUI m_PeopleLabel;
    public TextMeshProUGUI m_PeopleValue;

    public TextMeshProUGUI m_VehicleLabel;
    public TextMeshProUGUI m_VehicleValue;

    public TextMeshProUGUI m_BuildingLabel;
    public TextMeshProUGUI m_BuildingValue;

    public GameObject m_TicketObj;
    public TextMeshProUGUI m_Ticket;

    [Header("Character")]

    [SerializeField]
    private Transform m_CharacterParent;

    [SerializeField]
    private GameObject m_CharacterPrefab;

    [SerializeField]
    private GameObject m_BonusWonFx;

    [SerializeField]
    private TextMeshProUGUI m_BonusNumberText;

    /// <summary>
    /// Only set in Setup when score infos exist, which is also where m_CharacterAnim is assigned,
    /// so OnFxBestAppear never reaches the animator before it has been looked up.
    /// </summary>
    private bool m_BestPlayer = false;

    private ScoreManager.ScoreInfos m_ScoreInfos;

    private GameObject m_Character;

    private Animator m_CharacterAnim;

    public int m_SoundID = -1;

    public void Setup(ResultPopup i_Window)
    {
        m_SoundID = -1;

        m_ScoreInfos = Singleton<ScoreManager>.Instance.GetPlayerScoreInfos(m_ID);
        if (m_ScoreInfos != null)
        {
            m_ScoreLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_HUD_PlayersScore);
            m_PeopleLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ResultWindow_People);
            m_VehicleLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ResultWindow_Vehicle);
            m_BuildingLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ResultWindow_Building);


            m_ScoreInfos = m_ScoreInfos.Copy();

            m_TicketObj.gameObject.SetActive(Singleton<OperatorMenu>.Instance.IsRedemptionMode());

            m_Ticket.gameObject.SetActive(Singleton<OperatorMenu>.Instance.IsRedemptionMode());

            // Invoked by method name 7 seconds later, so renaming PrintTickets silences the payout
            // sound without a compile error; it is only scheduled in redemption mode.
            if (Singleton<OperatorMenu>.Instance.IsRedemptionMode())
            {
                Invoke("PrintTickets", 7f);
            }

            // This is the default ticket text; the jackpot branch below may replace it.
            m_Ticket.text = m_ScoreInfos.ScaledTicket.ToString();

            if (Singleton<ScoreManager>.Instance.GetBestPlayer() == m_ID)
            {
                m_FxBestGameObject.SetActive(true);
                m_BestPlayer = true;
            }

            if (m_ScoreInfos.HasWonJackpot)
            {
                if (Singleton<OperatorMenu>.Instance.FixedTicketsEnabled)
                {
                    m_Ticket.text = Singleton<OperatorMenu>.Instance.FixedTickets.ToString();

                    m_BonusWonFx.SetActive(false);
                }
                else
                {
                    // Jackpot tickets are shown separately: ScaledTicket 150 with JackpotTicket
                    // 100 shows 50 here and +100 in the bonus text, which only appears in
                    // redemption mode. With fixed tickets, the fixed count is shown instead and
                    // the bonus is hidden.
                    m_Ticket.text = (m_ScoreInfos.ScaledTicket - Singleton<OperatorMenu>.Instance.JackpotTicket).ToString();

                    m_BonusWonFx.SetActive(Singleton<OperatorMenu>.Instance.IsRedemptionMode());

                    m_BonusNumberText.text = "+" + Singleton<OperatorMenu>.Instance.JackpotTicket.ToString();
                }
            }

            // Add Character
            m_Character = Instantiate(m_CharacterPrefab, m_CharacterParent);
            // The spawned model gets the UI layer index through SetLayerRecursive, and its
            // Animator is cached for the Win trigger.
            m_Character.transform.SetLayerRecursive(LayerMask.NameToLayer("UI"));
            m_CharacterAnim = m_Character.GetComponent<Animator>();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void PrintTickets()
    {
        Singleton<Audio.AudioManager>.Instance.Play(Audio.AudioID_Global.result_tickets_payout);
    }

    private void StopLoopingSound()
    {
        Singleton<Audio.AudioManager>.Instance.Stop(Audio.AudioID_Global.result_stat_increase_loop);
    }

    private void PlayStatsShown()
    {
        if (m_SoundID == -1 || m_SoundID == (int)m_ID)
        {
            m_SoundID = (int)m_ID;
            Singleton<Audio.AudioManager>.Instance.Play(Audio.AudioID_Global.result_stat_shown);
        }
    }

    public void DisplayScoreAnim()
    {
        if (m_ScoreInfos != null)
        {
            StartCoroutine(RollRoutine(DisplayScore, 0, m_ScoreInfos.Score, 1.0f, Audio.AudioID_Global.result_stat_increase_loop.ToString()));
        }
    }

    private void DisplayScore(float i_Value)
    {
        // The custom format keeps at least three digits, groups thousands and rounds fractions
        // from the roll: 5 shows "$ 005" and 1234.6 shows "$ 1,235".
        m_ScoreValue.text = "$ " + i_Value.ToString("###,###,000");
    }

    public void DisplayPeopleAnim()
    {
        if (m_ScoreInfos != null)
        {
            StartCoroutine(RollRoutine(DisplayPeople, 0, m_ScoreInfos.PeopleDefeated, 1.0f, Audio.AudioID_Global.result_stat_increase_loop.ToString()));
        }
    }

    private void DisplayPeople(float i_Value)
    {
        m_PeopleValue.text = "$ " + i_Value.ToString("###,###,000");
    }

    public void DisplayVehicleAnim()
    {
        if (m_ScoreInfos != null)
        {
            StartCoroutine(RollRoutine(DisplayVehicle, 0, m_ScoreInfos.VehicleDefeated, 1.0f, Audio.AudioID_Global.result_stat_increase_loop.ToString()));
        }
    }

    private void DisplayVehicle(float i_Value)
    {
        m_VehicleValue.text = "$ " + i_Value.ToString("###,###,000");
    }

    public void DisplayBuildingAnim()
    {
        if (m_ScoreInfos != null)
        {
            StartCoroutine(RollRoutine(DisplayBuilding, 0, m_ScoreInfos.BuildingDestroy, 1.0f, Audio.AudioID_Global.result_stat_increase_loop.ToString()));
        }
    }

    private void DisplayBuilding(float i_Value)
    {
        m_BuildingValue.text = "$ " + i_Value.ToString("###,###,000");
    }

    private void DisplayTicket(float i_Value)
    {
        // Pads to three digits, so 7 shows "007".
        m_Ticket.text = i_Value.ToString("000");
    }

    IEnumerator RollRoutine(DisplayFunction i_Func, float i_InitValue, float i_FinalValue, float i_Time, string i_Audio)
    {
        if (m_SoundID == -1 || m_SoundID == (int)m_ID)
        {
            Audio.AudioEventInterface sound = null;
            // The looping sound starts only when there is something to count; with equal values it
            // is skipped and sound stays null.
            if (i_InitValue != i_FinalValue)
            {
                sound = Singleton<Audio.AudioManager>.Instance.Play(i_Audio);
            }

            m_SoundID = (int)m_ID;

            // Small gaps would barely move when interpolated, so part of the time goes to random
            // values. From 0 to 8 over 1.0, random numbers run for 0.8 and the remaining 0.2
            // interpolates. A larger gap such as 0 to 500 interpolates across the whole 1.0 and
            // reaches 250 halfway.
            if (i_FinalValue - i_InitValue <= m_FakeRollValue)
            {
                float finalDelay = 0.2f;
                yield return StartCoroutine(FakeRollRoutine(i_Func, i_InitValue, i_FinalValue, i_Time - finalDelay));

                i_Time = finalDelay;
            }


            float totalTime = i_Time;
            while (i_Time > 0)
            {
                float ratio = 1 - i_Time / totalTime;

                float number = i_InitValue + ((i_FinalValue - i_InitValue) * ratio);

                i_Func(number);

                yield return null;

                // Steps down by the unscaled time of each rendered frame, independent
                // of timeScale.
                i_Time -= Time.unscaledDeltaTime;
            }

            // Writes the exact final value, since the loop exits before ratio reaches 1.
            i_Func(i_FinalValue);

            if (sound != null)
            {
                sound.Stop();
            }
        }
    }

    IEnumerator FakeRollRoutine(DisplayFunction i_Func, float i_InitValue, float i_FinalValue, float i_Time)
    {
        while (i_Time > 0)
        {
            // The float Random.Range includes both ends, so values stay between the start and
            // final values.
            float number = Random.Range(i_InitValue, i_FinalValue);

            i_Func(number);

            yield return null;

            i_Time -= Time.unscaledDeltaTime;
        }
    }

    private void OnFxBestAppear()
    {
        if (m_BestPlayer)
        {
            // Each of the first three IDs has its own voice clip; other IDs get no clip but still
            // trigger Win.
            switch (m_ID)
            {
                case ID.One:
                    Singleton<Audio.AudioManager>.Instance.Play(Audio.AudioID_Global.result_best_player_lizzie);
                    break;
                case ID.Two:
                    Singleton<Audio.AudioManager>.Instance.Play(Audio.AudioID_Global.result_best_player_george);
                    break;
                case ID.Three:
                    Singleton<Audio.AudioManager>.Instance.Play(Audio.AudioID_Global.result_best_player_ralph);
                    break;
            }

            m_CharacterAnim.SetTrigger("Win");
        }
    }
}
