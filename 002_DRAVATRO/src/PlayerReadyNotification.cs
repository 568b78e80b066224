/*
 * Shows the m_Ready object while this player is playing. The check runs at Start and again each
 * time this player joins; joins by other players are ignored.
 */
using DRAVATRO;
using UnityEngine;

public class PlayerReadyNotification : MonoBehaviour
{
    public ID   m_Player;
    public GameObject m_Ready;

    /// <summary> Start this instance. </summary>
    void Start()
    {
        EnableText(m_Player);
        EventManager<ID>.StartListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), EnableText);
    }

    /// <summary> Cleanup before destorying the component. </summary>
    void OnDestroy()
    {
        EventManager<ID>.StopListening(ArcadeManager.BaseMessage.PlayerJoined.ToString(), EnableText);
    }

    private void EnableText(ID i_ID)
    {
        if (i_ID == m_Player)
        {
            bool _bPlayerActive = DRAVATRO.Singleton<ArcadeManager>.Instance.IsPlayerPlaying(m_Player);
            m_Ready.gameObject.SetActive(_bPlayerActive);
        }
    }
}
