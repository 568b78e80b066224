/*
 * Polls keyboard keys, Unity joystick axes and the DRAVATRO cabinet input every frame and reduces
 * them to one digital state per player. Each InputControl entry is written into fixed three-slot
 * arrays indexed by its ID. Movement becomes -1, 0 or 1 per axis, and attack becomes a one-frame
 * press. Gameplay reads these results through the getters, which return the values stored by the
 * most recent Update.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;

public class InputManager : Singleton<InputManager>
{
    /// <summary>
    /// Axis readings with a magnitude below 0.2 count as neutral, e.g. -0.15 gives 0 but -0.25
    /// counts as a direction.
    /// </summary>
    const float CONTROLLER_DEAD_ZONE = 0.2f;

    [System.Serializable]
    public class InputControl
    {
        public ID m_ID;
        [Header("General Controls")]
        public KeyCode m_AttackInput;

        [Header("Total Control Controls")]
        public KeyCode m_LeftInputTC;
        public KeyCode m_RightInputTC;
        public KeyCode m_UpInputTC;
        public KeyCode m_DownInputTC;

        [Header("Gamepad Controls")]
        public string m_HorizontalAxis;
        public string m_VerticalAxis;
        public KeyCode m_AttackJoystick;
    }

    public List<InputControl> m_InputList;

    /// <summary>
    /// Sized for three players; each ID cast to int must be 0, 1 or 2, or indexing throws
    /// IndexOutOfRangeException.
    /// </summary>
    bool[] m_InputAttack = new bool[3];
    bool[] m_InputAttackRelease = new bool[3];
    float[] m_Input_xAxis = new float[3];
    float[] m_Input_yAxis = new float[3];

    void Update()
    {
        for (int i = 0; i < m_InputList.Count; i++)
        {
            SetHorizontalAxis(m_InputList[i]);
            SetVerticalAxis(m_InputList[i]);
            SetAttackBtn(m_InputList[i]);
        }
    }

    public void SetHorizontalAxis(InputControl i_InputControl)
    {
        float l_Axis = string.IsNullOrEmpty(i_InputControl.m_HorizontalAxis) ? 0 : Input.GetAxis(i_InputControl.m_HorizontalAxis);
        // Opposing keyboard keys held together cancel each other out, and if both left and right
        // still resolve to true, left wins.
        bool l_Left = DRAVATROInputManager.Instance.GetLeft(i_InputControl.m_ID) || l_Axis <= -CONTROLLER_DEAD_ZONE || (Input.GetKey(i_InputControl.m_LeftInputTC) && !Input.GetKey(i_InputControl.m_RightInputTC));
        bool l_Right = DRAVATROInputManager.Instance.GetRight(i_InputControl.m_ID) || l_Axis >= CONTROLLER_DEAD_ZONE || (Input.GetKey(i_InputControl.m_RightInputTC) && !Input.GetKey(i_InputControl.m_LeftInputTC));

        if (l_Left)
        {
            m_Input_xAxis[(int)i_InputControl.m_ID] = -1;
        }
        else if (l_Right)
        {
            m_Input_xAxis[(int)i_InputControl.m_ID] = 1;
        }
        else
        {
            m_Input_xAxis[(int)i_InputControl.m_ID] = 0;
        }
    }

    public void SetVerticalAxis(InputControl i_InputControl)
    {
        float l_Axis = string.IsNullOrEmpty(i_InputControl.m_VerticalAxis) ? 0 : Input.GetAxis(i_InputControl.m_VerticalAxis);
        // A negative vertical axis reading counts as up and yields +1, and when both directions
        // are true, up wins.
        bool l_Up = DRAVATROInputManager.Instance.GetUp(i_InputControl.m_ID) || l_Axis <= -CONTROLLER_DEAD_ZONE || (Input.GetKey(i_InputControl.m_UpInputTC) && !Input.GetKey(i_InputControl.m_DownInputTC));
        bool l_Down = DRAVATROInputManager.Instance.GetDown(i_InputControl.m_ID) || l_Axis >= CONTROLLER_DEAD_ZONE || (Input.GetKey(i_InputControl.m_DownInputTC) && !Input.GetKey(i_InputControl.m_UpInputTC));

        if (l_Up)
        {
            m_Input_yAxis[(int)i_InputControl.m_ID] = 1;
        }
        else if (l_Down)
        {
            m_Input_yAxis[(int)i_InputControl.m_ID] = -1;
        }
        else
        {
            m_Input_yAxis[(int)i_InputControl.m_ID] = 0;
        }
    }

    public void SetAttackBtn(InputControl i_InputControl)
    {
        // The keyboard attack uses GetKeyDown while the joystick button uses GetKey, so the
        // release latch below is what turns a held button into a single press.
        bool l_Attack = DRAVATROInputManager.Instance.GetAttack(i_InputControl.m_ID) || Input.GetKeyDown(i_InputControl.m_AttackInput) || Input.GetKey(i_InputControl.m_AttackJoystick);

        // The release flag starts false, so a frame with no attack must pass before the first
        // press registers. Trace: release seen, then press gives true once; while held it stays
        // false; after letting go the flag re-arms.
        if (l_Attack && m_InputAttackRelease[(int)i_InputControl.m_ID])
        {
            m_InputAttack[(int)i_InputControl.m_ID] = true;
            m_InputAttackRelease[(int)i_InputControl.m_ID] = false;
        }
        else
        {
            m_InputAttack[(int)i_InputControl.m_ID] = false;
            if (!l_Attack)
            {
                m_InputAttackRelease[(int)i_InputControl.m_ID] = true;
            }
        }
    }

    public float GetHorizontalAxis(ID m_ID)
    {
        return m_Input_xAxis[(int)m_ID];
    }
    public float GetVerticalAxis(ID m_ID)
    {
        return m_Input_yAxis[(int)m_ID];
    }
    public bool GetAttackBtn(ID m_ID)
    {
        return m_InputAttack[(int)m_ID];
    }

}
