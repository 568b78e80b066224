/*
 * Applies Operation to a list's elements in order, spread across frames. The constructor registers
 * CheckSequence with the UpdateManager's default dispatcher, and each check advances from the
 * stored index while Condition holds. After the last element it raises SequenceCompleted and
 * disposes itself; otherwise the caller must call Dispose to stop the checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarleRex
{ 
    public class SequentialOperation<T> : IDisposable
    {
        public Func<T, int, bool> Condition { get; set; }
        public Action<T, int> Operation { get; set; }

        private List<T> m_List;
        
        private int m_Index;
        private int m_Interval;
        private int m_FrameCount;
        private int m_MaximumPerCheck;

        public SequentialOperation(List<T> i_List, Func<T, int, bool> i_Condition, Action<T, int> i_Operation, int i_Interval = 1, int i_MaximumPerCheck = int.MaxValue)
        {
            m_List = i_List;
            Condition = i_Condition;
            Operation = i_Operation;
            // Both limits are clamped to at least 1; an interval of 3 runs a check every third
            // frame.
            m_Interval = Mathf.Max(i_Interval, 1);
            m_MaximumPerCheck = Mathf.Max(i_MaximumPerCheck, 1);

            DRAVATRO.Singleton<UpdateManager>.Instance.RegisterListener(CheckSequence);
        }

        public event Action SequenceCompleted;

        public void Dispose()
        {
            DRAVATRO.Singleton<UpdateManager>.Instance.UnregisterListener(CheckSequence);
            SequenceCompleted = null;
            m_List = null;
        }
        
        private void CheckSequence()
        {
            if (++m_FrameCount < m_Interval) return;
            m_FrameCount = 0;

            if (m_List == null || Condition == null || Operation == null) return;
            
            int l_Count = m_List.Count;
            if (l_Count <= 0 || m_Index >= l_Count) return;

            int l_CheckCount = 0;
            T l_Element = m_List[m_Index];
            // Stops at the first element whose Condition is false and retries that same element on
            // the next check, so no element is ever skipped.
            while (Condition.Invoke(l_Element, m_Index))
            {
                Operation.Invoke(l_Element, m_Index++);
                if (m_Index >= l_Count)
                {
                    DRAVATRO.Singleton<UpdateManager>.Instance.UnregisterListener(CheckSequence);
                    SequenceCompleted.Call();
                    Dispose();
                    return;
                }

                // With a maximum of 2, at most two elements are processed per check even if more
                // qualify.
                if (++l_CheckCount >= m_MaximumPerCheck)
                {
                    return;
                }

                l_Element = m_List[m_Index];
            }
        }
    }
}
