/*
 * Plain state machine driven by its owner. States are int ids (enum values cast to int or uint)
 * with optional LOAD (enter), UNLOAD (exit), UPDATE and FIXED_UPDATE callbacks. SetState only
 * records NextState; the change itself (UNLOAD of the current state, then LOAD of the new one)
 * happens at the start of the owner's next OnUpdate, OnFixedUpdate or OnLateUpdate, one change per
 * call, so a SetState made inside a callback waits for the next tick. ForceSetState changes state
 * at once. A new machine is in state -1 (no state) until its first change.
 */
using System;
using System.Collections.Generic;

namespace DRAVATRO
{
    public class StateMachine
    {
        public enum CallbackType
        {
            LOAD = 0,
            UNLOAD,
            UPDATE,
            FIXED_UPDATE
        }

        private const int NO_STATE = -1;

        /// <summary>
        /// One callback slot per CallbackType for each added state.
        /// </summary>
        private Dictionary<int, Action[]> m_States = new Dictionary<int, Action[]>();
        private int m_CurrentState = NO_STATE;
        private int m_NextState = NO_STATE;

        public int CurrentState { get { return m_CurrentState; } }

        /// <summary>
        /// The state asked for last; equal to CurrentState once the change has been made.
        /// </summary>
        public int NextState { get { return m_NextState; } }

        public void AddState(int i_State)
        {
            m_States[i_State] = new Action[(int)CallbackType.FIXED_UPDATE + 1];
        }

        public void AddState(uint i_State)
        {
            AddState((int)i_State);
        }

        public void AddCallback(int i_State, CallbackType i_Type, Action i_Callback)
        {
            m_States[i_State][(int)i_Type] += i_Callback;
        }

        public void AddCallback(uint i_State, CallbackType i_Type, Action i_Callback)
        {
            AddCallback((int)i_State, i_Type, i_Callback);
        }

        public void SetState(int i_State)
        {
            m_NextState = i_State;
        }

        public void SetState(uint i_State)
        {
            SetState((int)i_State);
        }

        /// <summary>
        /// Changes state now. Forcing the current state does nothing and keeps a change already
        /// asked for, so a window closed twice still leaves Outro.
        /// </summary>
        public void ForceSetState(int i_State)
        {
            if (i_State != m_CurrentState)
            {
                m_NextState = i_State;
                ChangeState();
            }
        }

        public void ForceSetState(uint i_State)
        {
            ForceSetState((int)i_State);
        }

        public void OnUpdate()
        {
            ChangeState();
            Call(m_CurrentState, CallbackType.UPDATE);
        }

        public void OnFixedUpdate()
        {
            ChangeState();
            Call(m_CurrentState, CallbackType.FIXED_UPDATE);
        }

        /// <summary>
        /// There is no late-update callback: this only makes a change asked for during the frame.
        /// </summary>
        public void OnLateUpdate()
        {
            ChangeState();
        }

        /// <summary>
        /// Drops every state and callback, so the owner's methods are no longer referenced.
        /// </summary>
        public void Destroy()
        {
            m_States.Clear();
        }

        private void ChangeState()
        {
            if (m_NextState == m_CurrentState)
            {
                return;
            }

            // Taken before UNLOAD, so a SetState made by UNLOAD or LOAD waits for the next tick.
            int next = m_NextState;
            Call(m_CurrentState, CallbackType.UNLOAD);
            m_CurrentState = next;
            Call(next, CallbackType.LOAD);
        }

        private void Call(int i_State, CallbackType i_Type)
        {
            Action[] callbacks;
            if (m_States.TryGetValue(i_State, out callbacks) && callbacks[(int)i_Type] != null)
            {
                callbacks[(int)i_Type]();
            }
        }
    }
}
