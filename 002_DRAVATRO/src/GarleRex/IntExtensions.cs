/*
 * Treats an int as a repeat count. It can run an action that many times, with or without the
 * index, or build a List by mapping indices 0 to n-1 through a function, optionally reusing a list
 * the caller keeps.
 */
using System;
using System.Collections.Generic;

namespace GarleRex
{
    public static class IntExtensions
    {
        public static void ForEach(this int i_Instance, Action i_Action)
        {
            // A count of zero or less runs the action no times.
            for (int i = 0; i < i_Instance; ++i)
                i_Action();
        }

        public static void ForEach(this int i_Instance, Action<int> i_Action)
        {
            for (int i = 0; i < i_Instance; ++i)
                i_Action(i);
        }

        public static List<T> CreateList<T>(this int i_Instance, Func<int, T> i_Operation)
        {
            return i_Instance.CreateList(i_Operation, new List<T>());
        }

        public static List<T> CreateList<T>(this int i_Instance, Func<int, T> i_Operation, 
                                            List<T> i_CachedResultList)
        {
            if (i_CachedResultList == null)
                throw new ArgumentNullException();

            // The cached list is cleared, so its previous contents are lost. Setting Capacity to a
            // negative count throws ArgumentOutOfRangeException.
            i_CachedResultList.Clear();
            i_CachedResultList.Capacity = i_Instance;

            i_Instance.ForEach(i => i_CachedResultList.Add(i_Operation(i)));
            return i_CachedResultList;
        }
    }
}
