/*
 * Runs a four-state machine that follows the game's own state. The T key toggles between Inactive
 * and whichever of Menu, Gameplay or Result matches ArcadeGameplayManager. Menu picks a random set
 * of bots and feeds them coins until they are ready. Gameplay waits for GameData, adjusts the AI
 * priority list and switches the AI on, turning it off on exit. Result waits for the idle screen
 * and loops back to Menu. Update drives every state callback, so the machine advances only while
 * this component updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;

/// <summary>
/// Copy of the gameplay flow for a game played by up to 3 bots.  
/// To be activated when you need to simulate a full gameplay session.
/// </summary>
public class IntegrationTest : MonoBehaviour
{
    private enum States
    {
        Inactive,
        Menu,
        Gameplay,
        Result
    }

    /// <summary>
    /// Seconds since the last coin round in Menu; it carries over between Menu visits because
    /// entering Menu does not reset it.
    /// </summary>
    private float m_Timer;
    
    [SerializeField]
    private float m_TimeBetweenCoins = 1;
    private StateMachine m_SM = new StateMachine();
    private List<ID> m_PlayingBots = new List<ID>();
    private Coroutine m_SetAICoroutine;

    private void Start()
    {
        InitSM();
    }

    private void Update()
    {
        m_SM.OnUpdate();
        // Pressing T while Inactive activates the test; pressing it in any other state returns to
        // Inactive.
        if (Input.GetKeyDown(KeyCode.T))
            Activate(m_SM.CurrentState == (int)States.Inactive);
    }


    private void InitSM()
    {
        m_SM.AddState((int)States.Inactive);

        m_SM.AddState((int)States.Menu);
        m_SM.AddCallback((int)States.Menu, StateMachine.CallbackType.LOAD, OnMenuStateEnter);
        m_SM.AddCallback((int)States.Menu, StateMachine.CallbackType.UPDATE, OnMenuStateUpdate);

        m_SM.AddState((int)States.Gameplay);
        m_SM.AddCallback((int)States.Gameplay, StateMachine.CallbackType.LOAD, OnGameplayStateEnter);
        m_SM.AddCallback((int)States.Gameplay, StateMachine.CallbackType.UPDATE, OnGameplayStateUpdate);
        m_SM.AddCallback((int)States.Gameplay, StateMachine.CallbackType.UNLOAD, OnGameplayStateExit);

        m_SM.AddState((int)States.Result);
        m_SM.AddCallback((int)States.Result, StateMachine.CallbackType.UPDATE, OnResultStateUpdate);

        m_SM.SetState((int)States.Inactive);
    }

    public void Activate(bool i_Activate)
    {
        // The test stays in its current state when the game is in none of the three matched
        // states.
        if (i_Activate)
        {
            if (Singleton<ArcadeGameplayManager>.Instance.CurrentState == ArcadeGameplayManager.State.MenuState)
            {
                m_SM.SetState((int)States.Menu);
            }
            else
            {
                if (Singleton<ArcadeGameplayManager>.Instance.CurrentState == ArcadeGameplayManager.State.PlayState)
                {
                    m_SM.SetState((int)States.Gameplay);
                }
                else
                {
                    if (Singleton<ArcadeGameplayManager>.Instance.CurrentState == ArcadeGameplayManager.State.ResultScreen)
                    {
                        m_SM.SetState((int)States.Result);
                    }
                }
            }
        }
        else
        {
            m_SM.SetState((int)States.Inactive);
        }
    }
    private void OnMenuStateEnter()
    {
        m_PlayingBots.Clear();
        //Random choice of bots to play
        for (int i = 0; i <= 2; i++)
        {
            // Each of ids 0, 1 and 2 joins with a chance of about one half, so all three are left
            // out about one time in eight.
            float l_RakedNumber = UnityEngine.Random.Range(0f, 1f);
            if (l_RakedNumber >= 0.5f)
            {
                m_PlayingBots.Add((ID)i);
            }
        }

        //But list always needs to have at least one element, so if when doing this raking, we end up with empty list, we force player 1
        if (m_PlayingBots.Count == 0)
        {
            m_PlayingBots.Add(ID.One);
        }
    }

    private void OnMenuStateUpdate()
    {
        m_Timer += Time.deltaTime;
        if (m_Timer >= m_TimeBetweenCoins)
        {
            // Bots already playing are skipped. Each other bot gets one coin per round until its
            // amount reaches CreditsPerGame, and on a later round it is set ready instead.
            foreach (ID l_BotID in m_PlayingBots)
            {
                if (!Singleton<ArcadeManager>.Instance.IsPlayerPlaying(l_BotID))
                {
                    if (Singleton<ArcadeManager>.Instance.GetPlayerCoinAmount(l_BotID) < Singleton<OperatorMenu>.Instance.CreditsPerGame)
                        Singleton<KaboomManager>.Instance.AddCoinToPlayer(l_BotID, 1);
                    else
                        Singleton<ArcadeManager>.Instance.SetPlayerReady(l_BotID);
                }
            }
            m_Timer = 0;
        }

        // Checked every frame, not only on coin rounds, so the switch follows the game as soon as
        // play starts.
        if (Singleton<ArcadeGameplayManager>.Instance.CurrentState == ArcadeGameplayManager.State.PlayState)
        {
            m_SM.SetState((int)States.Gameplay);
        }
    }

    private void OnGameplayStateEnter()
    {
        m_SetAICoroutine = StartCoroutine(SetAIActive());
    }

    private IEnumerator SetAIActive()
    {
        // Polls once per frame until GameData exists before it touches the AI.
        while (!Singleton<GameData>.Exists())
        {
            yield return null;
        }

        //Why +1 ? because i noticed at building 0, the monster will be bypassed by the building AI in starting position, this removes the problem
        for (int i = 0; i < Singleton<AIManager>.Instance.m_AIData.m_MonsterPriorityList.Count; i++)
        {
            Singleton<AIManager>.Instance.m_AIData.m_MonsterPriorityList[i].m_Building++;
        }
        Singleton<AIManager>.Instance.SetAIActive(true);
    }

    private void OnGameplayStateUpdate()
    {
        if (Singleton<ArcadeGameplayManager>.Instance.CurrentState == ArcadeGameplayManager.State.ResultScreen)
        {
            m_SM.SetState((int)States.Result);
        }
    }

    /// <summary>
    /// Paired with the enter step, so the AI is switched off whenever the test leaves Gameplay.
    /// </summary>
    private void OnGameplayStateExit()
    {
        if (m_SetAICoroutine != null)
        {
            StopCoroutine(m_SetAICoroutine);
            m_SetAICoroutine = null;
        }
        Singleton<AIManager>.Instance.SetAIActive(false);
    }

    private void OnResultStateUpdate()
    {
        if (Singleton<ArcadeGameplayManager>.Instance.CurrentState == ArcadeGameplayManager.State.MenuState)
        {
            m_SM.SetState((int)States.Menu);
        }
    }
}
