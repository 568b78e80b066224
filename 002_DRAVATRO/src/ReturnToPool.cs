/*
 * Sends its object back to the pool m_ReturnIn seconds after PoolOnStart; -1 marks no countdown,
 * and PoolOnDestroy cancels the countdown on an early return.
 */
using UnityEngine;

public class ReturnToPool : MonoBehaviour
{
	public float m_ReturnIn = 1.5f;
	float m_Timer = -1.0f;

	void PoolOnStart()
	{
		m_Timer = Time.time;
	}

	void PoolOnDestroy()
	{
		m_Timer = -1.0f;
	}

	void Update()
	{
		if (m_Timer != -1.0f && Time.time - m_Timer >= m_ReturnIn)
		{
			PoolManager.Instance.PoolObject(gameObject);
			m_Timer = -1.0f;
		}
	}

	void ForcePoolObject()
	{
		PoolManager.Instance.PoolObject(gameObject);
		m_Timer = -1.0f;
	}
}
