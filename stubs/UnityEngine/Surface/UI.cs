// Part of the Unity engine stand-in: stands in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems), TextMesh Pro (TMPro), Canvas and CanvasGroup.
// Nothing is drawn: widgets keep the text, colour, sprite and fill set on them. ExecuteEvents really calls the handlers.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_Alpha = 1f;
		[SerializeField] private bool m_Interactable = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public class EventSystem : UIBehaviour
	{
		// The first enabled event system is the current one, as in Unity.
		private static readonly List<EventSystem> ms_Systems = new List<EventSystem>();

		public static EventSystem current { get { return ms_Systems.Count > 0 ? ms_Systems[0] : null; } }

		protected virtual void OnEnable()
		{
			ms_Systems.Add(this);
		}

		protected virtual void OnDisable()
		{
			ms_Systems.Remove(this);
		}
	}

	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		private static readonly EventFunction<IPointerClickHandler> ms_PointerClickHandler = (i_Handler, i_Data) => i_Handler.OnPointerClick((PointerEventData)i_Data);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return ms_PointerClickHandler; } }

		// Calls functor on every component of target that implements T (a behaviour only while active
		// and enabled); true when at least one handler was called.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			bool l_Handled = false;
			foreach (T l_Handler in target.GetComponents<T>())
			{
				Behaviour l_Behaviour = l_Handler as Behaviour;
				if (l_Behaviour != null && !l_Behaviour.isActiveAndEnabled)
					continue;
				functor(l_Handler, eventData);
				l_Handled = true;
			}
			return l_Handled;
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text = string.Empty;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// Selection only highlights in Unity; nothing is drawn here.
		public virtual void Select() { }
	}

	public class Button : Selectable
	{
	}

	public class GraphicRaycaster : BaseRaycaster
	{
		// No graphic is ever under a pointer in the stand-in, so nothing is hit.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}
}

namespace TMPro
{
	using UnityEngine;
	using UnityEngine.UI;

	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] private string m_text = string.Empty;
		[SerializeField] private float m_fontSize = 36f;
		[SerializeField] private Material m_fontMaterial;

		public virtual string text { get { return m_text; } set { m_text = value; } }
		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
		public virtual Material fontMaterial { get { return m_fontMaterial; } set { m_fontMaterial = value; } }
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}
}
