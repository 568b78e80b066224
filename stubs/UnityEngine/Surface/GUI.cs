// Part of the Unity engine stand-in: stands in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent...).
// Nothing is drawn. GUILayout.Window calls its window function at once, other controls return their input value.
// Two stand-in extras let a host see and use the OnGUI menus:
//  - GUILayout.DrawnTexts: every label, button and toggle text drawn in the current frame, in drawing order. It is
//    cleared when Time.frameCount changes, or by GUILayout.GUIStandIn_BeginFrame() at the start of an OnGUI pass.
//  - GUILayout.ClickNext(label): queues a click, so the next GUILayout.Button or Toggle drawn with that text
//    returns true (a Toggle returns its value flipped) once, and GUI.changed turns true.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	// Layout options are accepted and ignored, since nothing is laid out.
	public sealed class GUILayoutOption
	{
	}

	public sealed class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	public sealed class GUIStyle
	{
		public string name { get; set; }
		public GUIStyleState normal { get; private set; }
		public GUIStyleState hover { get; private set; }
		public GUIStyleState active { get; private set; }
		public GUIStyleState focused { get; private set; }
		public GUIStyleState onNormal { get; private set; }
		public GUIStyleState onHover { get; private set; }
		public GUIStyleState onActive { get; private set; }
		public GUIStyleState onFocused { get; private set; }
		public RectOffset margin { get; set; }
		public RectOffset padding { get; set; }
		public TextAnchor alignment { get; set; }
		public Vector2 contentOffset { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public bool richText { get; set; }
		public bool wordWrap { get; set; }

		public GUIStyle()
		{
			name = string.Empty;
			normal = new GUIStyleState(); hover = new GUIStyleState(); active = new GUIStyleState(); focused = new GUIStyleState();
			onNormal = new GUIStyleState(); onHover = new GUIStyleState(); onActive = new GUIStyleState(); onFocused = new GUIStyleState();
			margin = new RectOffset(4, 4, 4, 4);
			padding = new RectOffset(2, 2, 2, 2);
		}

		public GUIStyle(GUIStyle other) : this()
		{
			name = other.name;
			normal.background = other.normal.background; hover.background = other.hover.background;
			active.background = other.active.background; focused.background = other.focused.background;
			onNormal.background = other.onNormal.background; onHover.background = other.onHover.background;
			onActive.background = other.onActive.background; onFocused.background = other.onFocused.background;
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			alignment = other.alignment; contentOffset = other.contentOffset;
			fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
			fontSize = other.fontSize; fontStyle = other.fontStyle;
			richText = other.richText; wordWrap = other.wordWrap;
		}

		// A style named in a string is the skin's style of that name ("label", "box"...).
		public static implicit operator GUIStyle(string str) { return GUI.skin.Find(str); }

		// One line of text: the fixed height if set, otherwise the font size (13 by default) plus padding.
		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0f)
				return fixedHeight;
			return (fontSize > 0 ? fontSize : 13) + padding.top + padding.bottom;
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box { get; set; }
		public GUIStyle button { get; set; }
		public GUIStyle label { get; set; }
		public GUIStyle textField { get; set; }
		public GUIStyle toggle { get; set; }
		public GUIStyle horizontalSlider { get; set; }
		public GUIStyle horizontalSliderThumb { get; set; }
		public GUIStyle horizontalScrollbar { get; set; }
		public GUIStyle horizontalScrollbarThumb { get; set; }
		public GUIStyle verticalScrollbar { get; set; }
		public GUIStyle verticalScrollbarThumb { get; set; }

		public GUISkin()
		{
			box = Named("box"); button = Named("button"); label = Named("label"); textField = Named("textfield"); toggle = Named("toggle");
			horizontalSlider = Named("horizontalslider"); horizontalSliderThumb = Named("horizontalsliderthumb");
			horizontalScrollbar = Named("horizontalscrollbar"); horizontalScrollbarThumb = Named("horizontalscrollbarthumb");
			verticalScrollbar = Named("verticalscrollbar"); verticalScrollbarThumb = Named("verticalscrollbarthumb");
		}

		private static GUIStyle Named(string i_Name) { return new GUIStyle { name = i_Name }; }

		// An unknown name gives an empty style, as Unity does after its "Unable to find style" warning.
		public GUIStyle Find(string styleName)
		{
			foreach (GUIStyle l_Style in new[] { box, button, label, textField, toggle, horizontalSlider, horizontalSliderThumb, horizontalScrollbar, horizontalScrollbarThumb, verticalScrollbar, verticalScrollbarThumb })
				if (string.Equals(l_Style.name, styleName, StringComparison.OrdinalIgnoreCase))
					return l_Style;
			return Named(styleName);
		}
	}

	public class GUI
	{
		private static GUISkin ms_Skin;
		private static bool ms_Changed;

		public static GUISkin skin { get { return ms_Skin != null ? ms_Skin : (ms_Skin = ScriptableObject.CreateInstance<GUISkin>()); } set { ms_Skin = value; } }
		public static Color contentColor { get; set; } = Color.white;
		public static bool changed { get { GUILayout.CheckFrame(); return ms_Changed; } set { GUILayout.CheckFrame(); ms_Changed = value; } }

		public delegate void WindowFunction(int id);

		public abstract class Scope : IDisposable
		{
			protected abstract void CloseScope();
			public void Dispose() { CloseScope(); }
		}

		internal static void ClearChanged() { ms_Changed = false; }
	}

	public class GUILayout
	{
		/// <summary>Stand-in extra: texts drawn in the current frame by Label, Button and Toggle.</summary>
		public static readonly List<string> DrawnTexts = new List<string>();
		private static readonly List<string> ms_Clicks = new List<string>();
		private static int ms_Frame = -1;

		/// <summary>Stand-in extra: starts a new OnGUI pass (clears DrawnTexts and GUI.changed).</summary>
		public static void GUIStandIn_BeginFrame()
		{
			ms_Frame = Time.frameCount;
			DrawnTexts.Clear();
			GUI.ClearChanged();
		}

		/// <summary>Stand-in extra: the next Button or Toggle drawn with this text is clicked once.</summary>
		public static void ClickNext(string label)
		{
			ms_Clicks.Add(label ?? string.Empty);
		}

		internal static void CheckFrame()
		{
			if (ms_Frame != Time.frameCount)
				GUIStandIn_BeginFrame();
		}

		private static void Drawn(string i_Text)
		{
			CheckFrame();
			DrawnTexts.Add(i_Text ?? string.Empty);
		}

		private static bool Clicked(string i_Text)
		{
			Drawn(i_Text);
			if (!ms_Clicks.Remove(i_Text ?? string.Empty))
				return false;
			GUI.changed = true;
			return true;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options) { Drawn(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Drawn(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return Clicked(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Clicked(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Clicked(text) ? !value : value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Clicked(text) ? !value : value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static void Space(float pixels) { }

		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }

		// The window's contents are laid out at once, inside the caller's OnGUI pass.
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			func(id);
			return screenRect;
		}

		public class HorizontalScope : GUI.Scope
		{
			public HorizontalScope(params GUILayoutOption[] options) { BeginHorizontal(options); }
			protected override void CloseScope() { EndHorizontal(); }
		}
	}
}
