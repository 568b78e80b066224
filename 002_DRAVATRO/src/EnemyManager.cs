/*
 * Hands out the enemy values of m_EnemyData by destructible type. Its cheats panel edits the data
 * in place and, when something changed, triggers EnemySetting, on which every enemy and window
 * object reads its values again.
 */
using DRAVATRO;
using DRAVATRO.Cheats;
using UnityEngine;

public class EnemyManager : Singleton<EnemyManager>
{
    public enum BaseMessage
    {
        EnemySetting,
    }

    public EnemyData m_EnemyData;

    private void Start()
    {
        CheatsManager.Instance.Register("Enemy Data", DrawCheats);
    }

    /// <summary>
    /// The first entry of that type, or null when the data has none, in which case callers keep
    /// their inspector values.
    /// </summary>
    public EnemyData.EnemyType GetEnemyValue(Destructible.DestructibleType i_Type)
    {
        return m_EnemyData.m_EnemyTypeList.Find(x => x.m_EnemyType == i_Type);
    }

    public bool DrawCheats()
    {
        EnemyDataDrawer.DrawEnemyDataContent(m_EnemyData);
        if (GUI.changed)
        {
            EventManager.TriggerEvent(BaseMessage.EnemySetting.ToString());
        }

        return true;
    }
}
