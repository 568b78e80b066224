// Part of the Unity engine stand-in: yield instructions, Coroutine, AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// The wait starts at each yield, so a cached instance can be yielded again.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	// Yielded, it runs like a nested routine: the coroutine waits while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Time;
		float m_End = -1f;
		public WaitForSecondsRealtime(float time) { m_Time = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_End < 0f)
					m_End = Time.realtimeSinceStartup + m_Time;
				if (Time.realtimeSinceStartup < m_End)
					return true;
				m_End = -1f;
				return false;
			}
		}
	}

	// Yielded, the coroutine waits until isDone. A plain one (and any subclass that sets nothing) is done at once.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		public float progress { get; internal set; } = 1f;
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_Frame;
		internal bool m_Done, m_YieldedAtEndOfFrame;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
		internal Coroutine() { }
	}
}
