/*
 * Keeps a list of per-frame callbacks. Changes to it are queued and applied at the start of the
 * next Dispatch, so listeners can register or unregister while being invoked without altering
 * m_Listeners during the ForEach. Subclasses call Dispatch from a Unity update message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarleRex
{
    public abstract class AbstractUpdateDispatcher : MonoBehaviour
    {
        private readonly List<Action> m_Listeners = new List<Action>();
        private readonly List<Action> m_ToRegister = new List<Action>();
        private readonly List<Action> m_ToUnregister = new List<Action>();

        private void OnDestroy()
        {
            // Clears the listeners and both queues so none are kept after the component is gone.
            Reset();
        }

        public void Reset()
        {
            m_Listeners.Clear();
            m_ToRegister.Clear();
            m_ToUnregister.Clear();
        }

        protected void Dispatch()
        {
            // Removals run before additions; since each register call drops the listener from the
            // removal queue and each unregister call does the reverse, the last call for a
            // listener wins.
            if (m_ToUnregister.Count > 0)
            {
                m_Listeners.RemoveRange(m_ToUnregister);
                m_ToUnregister.Clear();
            }

            if (m_ToRegister.Count > 0)
            {
                m_Listeners.AddRangeUnique(m_ToRegister, true);
                m_ToRegister.Clear();
            }

            m_Listeners.ForEach(action => action.Invoke());
        }

        public void Register(Action i_Listener)
        {
            m_ToRegister.AddUnique(i_Listener);
            // Cancels an unregister queued since the last Dispatch.
            m_ToUnregister.Remove(i_Listener);
        }

        public void Register(List<Action> i_Listeners, bool i_EnableRangeModification)
        {
            m_ToRegister.AddRangeUnique(i_Listeners, i_EnableRangeModification);
            m_ToUnregister.RemoveRange(i_Listeners);
        }

        public void Unregister(Action i_Listener)
        {
            m_ToUnregister.AddUnique(i_Listener);
            m_ToRegister.Remove(i_Listener);
        }

        public void Unregister(List<Action> i_Listeners, bool i_EnableRangeModification)
        {
            m_ToUnregister.AddRangeUnique(i_Listeners, i_EnableRangeModification);
            m_ToRegister.RemoveRange(i_Listeners);
        }
    }
}
