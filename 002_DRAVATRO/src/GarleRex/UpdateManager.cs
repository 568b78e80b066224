/*
 * Central access point that routes callbacks to one of several dispatcher components added to its
 * own GameObject. The first lookup creates the Update, FixedUpdate and LateUpdate dispatchers, so
 * listeners can register at any time without a setup call. Dispatchers are keyed by byte, so extra
 * ids beyond the enum can be added. Every enum overload simply casts and forwards, and leaving out
 * the id targets the Update dispatcher.
 */
using System;
using System.Collections.Generic;
using DRAVATRO;
using UnityEngine;

namespace GarleRex
{
    public class UpdateManager : Singleton<UpdateManager>
    {
        /// <summary>
        /// Set only by Initialize; AddDispatcher alone does not set it.
        /// </summary>
        private bool m_IsInitialized;

        public enum DispatcherId : byte
        {
            Update = 0,
            FixedUpdate,
            LateUpdate
        }
        
        /// <summary>
        /// Keyed by byte rather than DispatcherId, so custom dispatchers can use ids above 2.
        /// </summary>
        private readonly Dictionary<byte, AbstractUpdateDispatcher> m_Dispatchers = new Dictionary<byte, AbstractUpdateDispatcher>();

        /// <summary>
        /// An id already added by an earlier AddDispatcher call keeps its component, so a custom
        /// dispatcher on 0, 1 or 2 takes the place of the built-in one.
        /// </summary>
        private void Initialize()
        {
            AddDispatcher<UpdateDispatcher>((byte)DispatcherId.Update);
            AddDispatcher<FixedUpdateDispatcher>((byte)DispatcherId.FixedUpdate);
            AddDispatcher<LateUpdateDispatcher>((byte)DispatcherId.LateUpdate);

            m_IsInitialized = true;
        }
        
        public void AddDispatcher<T>(byte i_Id) where T : AbstractUpdateDispatcher
        {
            // Duplicate ids are ignored, so each id has exactly one component on this GameObject.
            if (!m_Dispatchers.ContainsKey(i_Id))
            {
                m_Dispatchers.Add(i_Id, gameObject.AddComponent<T>());
            }
        }

        public void AddDispatcher<T>(DispatcherId i_Id) where T : AbstractUpdateDispatcher
        {
            AddDispatcher<T>((byte)i_Id);
        }
        
        private AbstractUpdateDispatcher GetDispatcher(byte i_Type)
        {
            // Lazy setup on first use, so registrations made from other components' Awake still
            // find their dispatcher.
            if (!m_IsInitialized)
            {
                Initialize();
            }

            AbstractUpdateDispatcher l_Dispatcher;
            if (m_Dispatchers.TryGetValue(i_Type, out l_Dispatcher))
            {
                return l_Dispatcher;
            }
            
            // Thrown for an id that was never added, e.g. 5 without an earlier AddDispatcher call
            // for 5.
            throw new NullReferenceException();
        }
        
        private AbstractUpdateDispatcher GetDispatcher(DispatcherId i_Type)
        {
            return GetDispatcher((byte)i_Type);
        }

        public void EnableDispatcher(byte i_Id)
        {
            // A disabled component gets no Unity update calls, so its listeners pause but stay
            // registered.
            GetDispatcher(i_Id).enabled = true;
        }

        public void EnableDispatcher(DispatcherId i_Id = DispatcherId.Update)
        {
            EnableDispatcher((byte)i_Id);
        }

        public void DisableDispatcher(byte i_Id)
        {
            GetDispatcher(i_Id).enabled = false;
        }

        public void DisableDispatcher(DispatcherId i_Id = DispatcherId.Update)
        {
            DisableDispatcher((byte)i_Id);
        }

        public void RegisterListener(Action i_Listener, byte i_DispatcherId)
        {
            GetDispatcher(i_DispatcherId).Register(i_Listener);
        }

        public void RegisterListener(Action i_Listener, DispatcherId i_DispatcherId = DispatcherId.Update)
        {
            RegisterListener(i_Listener, (byte)i_DispatcherId);
        }

        public void RegisterListeners(List<Action> i_Listeners, bool i_EnableRangeModification, byte i_DispatcherId)
        {
            GetDispatcher(i_DispatcherId).Register(i_Listeners, i_EnableRangeModification);
        }

        public void RegisterListeners(List<Action> i_Listeners, bool i_EnableRangeModification, DispatcherId i_DispatcherId = DispatcherId.Update)
        {
            RegisterListeners(i_Listeners, i_EnableRangeModification, (byte)i_DispatcherId);
        }

        public void UnregisterListener(Action i_Listener, byte i_DispatcherId)
        {
            GetDispatcher(i_DispatcherId).Unregister(i_Listener);
        }

        public void UnregisterListener(Action i_Listener, DispatcherId i_DispatcherId = DispatcherId.Update)
        {
            UnregisterListener(i_Listener, (byte)i_DispatcherId);
        }

        public void UnregisterListeners(List<Action> i_Listeners, bool i_EnableRangeModification, byte i_DispatcherId)
        {
            GetDispatcher(i_DispatcherId).Unregister(i_Listeners, i_EnableRangeModification);
        }

        public void UnregisterListeners(List<Action> i_Listeners, bool i_EnableRangeModification, DispatcherId i_DispatcherId = DispatcherId.Update)
        {
            UnregisterListeners(i_Listeners, i_EnableRangeModification, (byte)i_DispatcherId);
        }
    }
}
