/*
 * Reports the end of a game-over animation through the ID-keyed GameOverAnimCompleted event, then
 * hides itself.
 */
using UnityEngine;

public class GameOverAnim : MonoBehaviour
{
    public ID m_Player;
    public bool m_GameOverCentral = false;

    public enum BaseMessage
    {
        GameOverAnimCompleted
    }

    public void AnimCompleted()
    {
        // The central animation completes for all four players at once, with one event per ID;
        // otherwise only m_Player is reported.
        if (m_GameOverCentral == true)
        {
            EventManager<ID>.TriggerEvent(BaseMessage.GameOverAnimCompleted.ToString(), ID.One);
            EventManager<ID>.TriggerEvent(BaseMessage.GameOverAnimCompleted.ToString(), ID.Two);
            EventManager<ID>.TriggerEvent(BaseMessage.GameOverAnimCompleted.ToString(), ID.Three);
            EventManager<ID>.TriggerEvent(BaseMessage.GameOverAnimCompleted.ToString(), ID.Four);
        }
        else
        {
            EventManager<ID>.TriggerEvent(BaseMessage.GameOverAnimCompleted.ToString(), m_Player);
        }
        this.gameObject.SetActive(false);


    }
}
