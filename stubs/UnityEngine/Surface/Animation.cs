// Part of the Unity engine stand-in: stands in for Unity's animation types (Animator, Animation, clips, StateMachineBehaviour).
// Nothing is animated: Animator keeps its parameters and reports a default state; Animation holds no clips.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public struct AnimatorStateInfo
	{
		private int m_FullPath;
		private float m_NormalizedTime;
		private bool m_Loop;

		public int fullPathHash { get { return m_FullPath; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public bool loop { get { return m_Loop; } }
	}

	public class Motion : Object
	{
	}

	public sealed class AnimationClip : Motion
	{
		[SerializeField] private float m_Length;
		public float length { get { return m_Length; } }
	}

	public class RuntimeAnimatorController : Object
	{
		[SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];
		public AnimationClip[] animationClips { get { return m_AnimationClips; } }
	}

	public class TrackedReference
	{
	}

	public sealed class AnimationState : TrackedReference
	{
		public AnimationClip clip { get; set; }
	}

	public sealed class Animator : Behaviour
	{
		[SerializeField] private RuntimeAnimatorController m_Controller;
		[SerializeField] private float m_Speed = 1f;
		[SerializeField] private AnimatorUpdateMode m_UpdateMode;
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		private readonly HashSet<string> m_Triggers = new HashSet<string>();
		private readonly HashSet<int> m_TriggerIds = new HashSet<int>();

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetInteger(string name, int value) { m_Ints[name] = value; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public void SetTrigger(string name) { m_Triggers.Add(name); }
		/// <summary>
		/// Ids are stored apart from names, so a trigger set by id is not the one set by name, and
		/// ResetTrigger never clears it; in Unity the id is the hash of the name and both refer to
		/// one parameter.
		/// </summary>
		public void SetTrigger(int id) { m_TriggerIds.Add(id); }
		public void ResetTrigger(string name) { m_Triggers.Remove(name); }

		// No state machine runs, so no state is ever current or next.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		/// <summary>
		/// Does nothing; Unity switches the layer to the given state.
		/// </summary>
		public void Play(int stateNameHash, int layer, float normalizedTime) { }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		// No clips are held, so there are no states to enumerate and nothing to play.
		private readonly List<AnimationState> m_States = new List<AnimationState>();

		public bool Play(string animation) { return false; }

		public IEnumerator GetEnumerator() { return m_States.GetEnumerator(); }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
