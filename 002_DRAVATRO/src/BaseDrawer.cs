/*
 * Immediate-mode GUI helpers shared by the tuning panels. Each Draw call lays out one labelled row
 * and writes the edited value straight back through its ref argument, so it must run on every GUI
 * pass and the caller's field changes in place. Foldout state for every panel lives in one static
 * dictionary, and one bold label style is built once and reused.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BaseDrawer
{
    private static string m_DownArrow = '▼'.ToString();
    private static string m_LeftArrow = '►'.ToString();

    /// <summary>
    /// Open or closed state per foldout, keyed by section plus ID. Nothing removes entries, so
    /// states last for the whole session and are shared by any panel that uses the same key.
    /// </summary>
    private static Dictionary<string, bool> m_EditorPref = new Dictionary<string, bool>();
    private static GUIStyle m_BoldStyle;

    public static bool DrawSectionButton(string section, string i_Text, string i_ID)
    {
        bool _value = false;
        if (m_EditorPref.ContainsKey(section + i_ID))
        {
            m_EditorPref.TryGetValue(section + i_ID, out _value);
        }

        string arrow = _value ? m_DownArrow : m_LeftArrow;
        string _text = arrow + " " + i_Text;

        // A button in label style looks like plain text but still reports the click. A click flips
        // the state, and the new state is stored and returned in the same pass.
        if (GUILayout.Button(_text, new GUIStyle(GUI.skin.label)))
        {
            _value = !_value;
        }
        m_EditorPref[section + i_ID] = _value;

        return _value;
    }

    public static void DrawFloatValue(string i_Text, ref float i_value, float i_Width = 300)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(i_Text);

        // The field shows two decimals, so 1.234 is redrawn as 1.23 and parsed back as 1.23. Text
        // that does not parse, such as an empty field, makes TryParse write 0.
        float.TryParse(GUILayout.TextField(i_value.ToString("0.00"), GUILayout.Width(i_Width)), out i_value);

        GUILayout.EndHorizontal();
    }

    public static void DrawIntValue(string i_Text, ref int i_value)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(i_Text);

        int.TryParse(GUILayout.TextField(i_value.ToString(), GUILayout.Width(300)), out i_value);

        GUILayout.EndHorizontal();
    }

    public static void DrawSliderValue(string i_Text, float i_Min, float i_Max, ref float i_value)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(i_Text);

        i_value = GUILayout.HorizontalSlider(i_value, i_Min, i_Max, GUILayout.Width(200));
        float.TryParse(GUILayout.TextField(i_value.ToString("0.00"), GUILayout.Width(200)), out i_value);

        GUILayout.EndHorizontal();
    }

    public static void DrawBoolValue(string i_Text, ref bool i_Bool)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(i_Text);

        i_Bool = GUILayout.Toggle(i_Bool, string.Empty);

        GUILayout.EndHorizontal();
    }

    public static void DrawLabel(string i_Label)
    {
        // The style copies GUI.skin.label, so it is created on the first draw during a GUI pass
        // rather than in a static initializer.
        if (m_BoldStyle == null)
        {
            m_BoldStyle = new GUIStyle(GUI.skin.label);
            m_BoldStyle.richText = true;
            m_BoldStyle.fontStyle = FontStyle.Bold;
        }

        GUILayout.Space(5);
        GUILayout.Label(i_Label, m_BoldStyle);
    }
}
