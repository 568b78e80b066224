/*
 * Sends a pooled effect back to the pool when the poolFx message is triggered, which happens when
 * the demo ends, a round ends and the result screen opens, so effects still playing do not carry
 * over. It listens only while taken from the pool: PoolOnStart subscribes and PoolOnDestroy
 * unsubscribes.
 */
using UnityEngine;

public class FxEvent : MonoBehaviour
{
    public enum BaseMessage
    {
        poolFx,
    }

    private void PoolOnStart()
    {
        EventManager.StartListening(BaseMessage.poolFx.ToString(), PoolFx);
    }

    private void PoolOnDestroy()
    {
        EventManager.StopListening(BaseMessage.poolFx.ToString(), PoolFx);
    }

    private void PoolFx()
    {
        DRAVATRO.Singleton<PoolManager>.Instance.PoolObject(gameObject);
    }
}
