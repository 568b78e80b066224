/*
 * Holds the shared list of AI targets and switches computer control of the monsters on and off. A
 * target is registered by attaching an AITarget component, whose type setter looks up its value in
 * m_AIData. Turning AI on adds an AIBehaviour to every monster, using the priority at the same
 * index. Turning it off destroys those components. Both directions broadcast the new state through
 * EventManager.
 */
using System;

using System.Collections.Generic;

using UnityEngine;

using DRAVATRO;

public class AIManager : Singleton<AIManager> {

    public enum BaseMessage {
        AISetting
    }

    public AIData               m_AIData;

    private bool                m_IsActive;

    private List<AITarget>      m_AITargetList;

    public bool IsActive
    {
        get { return m_IsActive; }
    }

    public List<AITarget> AITargetList
    {
        get { return m_AITargetList; }
    }

    public override void Awake()
    {
        base.Awake();
        m_AITargetList = new List<AITarget>();
    }

    public AITarget AddTarget(GameObject i_Go, AITarget.TargetType i_Type)
    {
        // Setting Type here computes the target's value, so m_AIData must be assigned before any
        // target is added.
        AITarget t = i_Go.AddComponent<AITarget>();
        t.Type = i_Type;

        m_AITargetList.Add(t);
        return t;
    }

    public void RemoveTarget(AITarget i_Target)
    {
        if (m_AITargetList.Contains(i_Target))
            m_AITargetList.Remove(i_Target);

        // The component is destroyed even when it was not in the list.
        Destroy(i_Target);
    }

    public void ClearTarget()
    {
        foreach (AITarget t in m_AITargetList)
            Destroy(t);

        m_AITargetList.Clear();
    }

    public void SetAIActive(bool i_Active)
    {
        // Without GameData nothing changes and IsActive keeps its old value.
        if (Singleton<GameData>.Exists())
        {
            for (int i = 0; i < Singleton<GameData>.Instance.Monsters.Count; ++i)
            {
                if (i_Active)
                {
                    AIBehaviour ai = Singleton<GameData>.Instance.Monsters[i].gameObject.AddComponent<AIBehaviour>();
                    ai.InitPriority(m_AIData.m_MonsterPriorityList[i]);
                }
                else
                {
                    AIBehaviour ai = Singleton<GameData>.Instance.Monsters[i].gameObject.GetComponent<AIBehaviour>();
                    if (ai != null)
                        Destroy(ai);
                }
            }
            
            m_IsActive = i_Active;
            EventManager<bool>.TriggerEvent(BaseMessage.AISetting.ToString(), m_IsActive);
        }
        else
            Debug.LogError("AI MANAGER ERROR: SET AI ACTIVE WITHOUT GAMEDATA MANAGER");
    }

	void Start ()
    {
        CheatsManager.Instance.Register(this.GetType().ToString(), DrawCheats);
    }

    void Update()
    {
        // The Z key toggles AI at any time.
        if (Input.GetKeyDown(KeyCode.Z))
            SetAIActive(!m_IsActive);
    }

    public bool DrawCheats()
    {
        AIDataDrawer.DrawAIContent(m_AIData);

        return true;
    }

}
