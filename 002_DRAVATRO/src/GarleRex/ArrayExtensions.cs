/*
 * Adds linear-scan helpers to one- and two-dimensional arrays: searching, predicate tests,
 * counting, iteration with an optional index or shared extra argument, random pick, resizing and
 * bulk overwrite. Two-dimensional methods take width from dimension 0 and height from dimension 1.
 * Except for Find's default mode, they walk x in the outer loop and y in the inner one, so element
 * [0,1] is visited before [1,0]. None of the methods check the array or delegate for null, so a
 * null argument throws when it is first used. None is built by negating Any, so each pair always
 * gives opposite answers for the same input.
 */
using System;
using UnityEngine;

namespace GarleRex
{
    public static class ArrayExtensions
    {
        #region - Contains -

        /// <summary>
        /// Returns true if the collection contains an element that equals the specified item
        /// </summary>
        public static bool Contains<T>(this T[,] i_Instance, T i_Item)
        {
            // Returns on the first match. An array with a zero-length dimension returns false
            // without any comparison. The item goes through Equals(object), so for value types it
            // is boxed on every test.
            int i_Instance_w = i_Instance.GetLength(0);
            int i_Instance_h = i_Instance.GetLength(1);

            for (int x = 0; x < i_Instance_w; ++x)
                for (int y = 0; y < i_Instance_h; ++y)
                    if (object.Equals(i_Instance[x, y], i_Item))
                        return true;

            return false;
        }

        #endregion

        #region - FindIndex -

        /// <summary>
        /// Returns the index of the first occurrence of the item, or ArrayUtil.Index2.INVALID
        /// if the item is not in <paramref name="i_Instance"/>
        /// </summary>
        public static ArrayUtil.Index2 FindIndex2<T>(this T[,] i_Instance, T i_Item)
        {
            // Scans column by column, x outer and y inner. For a 2x2 grid holding the item at both
            // [1,0] and [0,1], x = 0 reaches [0,1] first, so the result is (0,1).
            int i_Instance_w = i_Instance.GetLength(0);
            int i_Instance_h = i_Instance.GetLength(1);

            for (int x = 0; x < i_Instance_w; ++x)
                for (int y = 0; y < i_Instance_h; ++y)
                    if (object.Equals(i_Instance[x, y], i_Item))
                        return new ArrayUtil.Index2(x, y);

            // Every path returns an Index2, so callers detect a miss by comparing the result with
            // ArrayUtil.Index2.INVALID.
            return ArrayUtil.Index2.INVALID;
        }

        #endregion

        #region - Any -

        /// <summary>
        /// Returns true if any element in the collection satisfies the specified condition, false otherwise
        /// </summary>
        public static bool Any<T>(this T[] i_Instance, Predicate<T> i_Predicate)
        {
            // Stops at the first element the predicate accepts. An empty array yields false
            // without calling the predicate.
            int i_Instance_Length = i_Instance.Length;

            for (int index = 0; index < i_Instance_Length; ++index)
                if (i_Predicate(i_Instance[index]))
                    return true;

            return false;
        }

        /// <summary>
        /// Returns true if any element in the collection is not null, false otherwise
        /// </summary>
        public static bool Any<T>(this T[] i_Instance) where T : class
        {
            // T is only constrained to class, so this null test is a plain reference comparison. A
            // destroyed UnityEngine.Object element therefore still counts as present.
            return i_Instance.Any(item => item != null);
        }

        public static bool Any(this bool[] i_Instance)
        {
            // Each flag serves as its own predicate result, so the answer is true when at least
            // one flag is set.
            return i_Instance.Any(item => item);
        }

        #endregion

        #region - Find -

        /// <summary>
        /// Looks for the first element that satisfies the specified condition and returns it, or default(T) if
        /// no element satisfied the condition
        /// A clear advantage over FindIndex2 is the fact that it doesn't matter which dimension the collection uses
        /// </summary>
        public static T Find<T>(this T[,] i_Instance, Predicate<T> i_Predicate, bool i_VerticalScan = false)
        {
            // By default the scan goes row by row (y outer), the reverse of FindIndex2. In a 2x2
            // grid whose matches sit at [1,0] and [0,1], the default returns the [1,0] element,
            // and i_VerticalScan true returns the [0,1] one.
            int i_Instance_w = i_Instance.GetLength(0);
            int i_Instance_h = i_Instance.GetLength(1);

            if (i_VerticalScan)
            {
                for (int x = 0; x < i_Instance_w; ++x)
                {
                    for (int y = 0; y < i_Instance_h; ++y)
                    {
                        T item = i_Instance[x, y];
                        if (i_Predicate(item))
                            return item;
                    }
                }
            }
            else
            {
                for (int y = 0; y < i_Instance_h; ++y)
                {
                    for (int x = 0; x < i_Instance_w; ++x)
                    {
                        T item = i_Instance[x, y];
                        if (i_Predicate(item))
                            return item;
                    }
                }
            }

            // A miss also returns default(T), so a matching element that is itself null or zero
            // cannot be told apart from no match.
            return default(T);
        }
        
        #endregion

        #region - None -

        /// <summary>
        /// Returns true if the collection contains no element that satisfies the specified condition
        /// </summary>
        public static bool None<T>(this T[] i_Instance, Predicate<T> i_Predicate)
        {
            // Because it negates Any, an empty array gives true.
            return !i_Instance.Any(i_Predicate);
        }

        /// <summary>
        /// Returns true if the collection contains no element that is not null
        /// </summary>
        public static bool None<T>(this T[] i_Instance) where T : class
        {
            // Negates the null-checking Any, so this is true when the array is empty or every slot
            // holds null.
            return !i_Instance.Any();
        }

        public static bool None(this bool[] i_Instance)
        {
            // True when no flag is set, including for an empty array.
            return !i_Instance.Any();
        }

        #endregion

        #region - ForEach -

        public static void ForEach<T>(this T[] i_Instance, Action<T> i_Action)
        {
            // Length is read once before the loop. The action may overwrite elements, but an array
            // cannot change size, so the bound stays valid.
            int i_Instance_Length = i_Instance.Length;

            for (int index = 0; index < i_Instance_Length; ++index)
                i_Action(i_Instance[index]);
        }

        public static void ForEach<T>(this T[] i_Instance, Action<T, int> i_Action)
        {
            int i_Instance_Length = i_Instance.Length;

            for (int index = 0; index < i_Instance_Length; ++index)
                i_Action(i_Instance[index], index);
        }

        /// <summary>
        /// The same i_Value is passed to every call, so callers can supply context without
        /// capturing it in a closure.
        /// </summary>
        public static void ForEach<T1, T2>(this T1[] i_Instance, Action<T1, T2> i_Action, T2 i_Value)
        {
            int i_Instance_Length = i_Instance.Length;

            for (int index = 0; index < i_Instance_Length; ++index)
                i_Action(i_Instance[index], i_Value);
        }

        public static void ForEach<T1, T2>(this T1[] i_Instance, Action<T1, int, T2> i_Action, T2 i_Value)
        {
            int i_Instance_Length = i_Instance.Length;

            for (int index = 0; index < i_Instance_Length; ++index)
                i_Action(i_Instance[index], index, i_Value);
        }

        /// <summary>
        /// <paramref name="i_Action"/> is called on each element, iterating vertically
        /// </summary>
        public static void ForEach<T>(this T[,] i_Instance, Action<T> i_Action)
        {
            // Visits [0,0], [0,1] … [0,h-1] before moving on to x = 1.
            int i_Instance_w = i_Instance.GetLength(0);
            int i_Instance_h = i_Instance.GetLength(1);

            for (int x = 0; x < i_Instance_w; ++x)
                for (int y = 0; y < i_Instance_h; ++y)
                    i_Action(i_Instance[x, y]);
        }

        public static void ForEach<T>(this T[,] i_Instance, Action<T, int, int> i_Action)
        {
            int i_Instance_w = i_Instance.GetLength(0);
            int i_Instance_h = i_Instance.GetLength(1);

            // The action receives the element followed by its x and y indices, in that order.
            for (int x = 0; x < i_Instance_w; ++x)
                for (int y = 0; y < i_Instance_h; ++y)
                    i_Action(i_Instance[x, y], x, y);
        }

        public static void ForEach<T1, T2>(this T1[,] i_Instance, Action<T1, int, int, T2> i_Action, T2 i_Value)
        {
            int i_Instance_w = i_Instance.GetLength(0);
            int i_Instance_h = i_Instance.GetLength(1);

            for (int x = 0; x < i_Instance_w; ++x)
                for (int y = 0; y < i_Instance_h; ++y)
                    i_Action(i_Instance[x, y], x, y, i_Value);
        }

        public static void ForAll<T>(this T[] i_Instance, Predicate<T> i_Predicate, 
                                     Action<T> i_Action)
        {
            int i_Instance_Length = i_Instance.Length;

            for (int index = 0; index < i_Instance_Length; ++index)
            {
                // The element is read once into a local, so the action gets the value the
                // predicate tested even if the predicate writes to the array.
                T arg = i_Instance[index];
                if (i_Predicate(arg))
                    i_Action(arg);
            }
        }

        public static void ForAll<T1, T2>(this T1[] i_Instance, Predicate<T1> i_Predicate, 
                                          Action<T1, T2> i_Action, T2 i_Value)
        {
            int i_Instance_Length = i_Instance.Length;

            for (int index = 0; index < i_Instance_Length; ++index)
            {
                T1 arg = i_Instance[index];
                if (i_Predicate(arg))
                    i_Action(arg, i_Value);
            }
        }
        
        #endregion

        #region - Enumerate -

        /// <summary>
        /// Counts matches and never stops early, so every element is tested. For {1,2,3,4} with an
        /// even-number test the result is 2.
        /// </summary>
        public static int Enumerate<T>(this T[] i_Instance, Predicate<T> i_Predicate)
        {
            int result = 0;

            int i_Instance_Length = i_Instance.Length;

            for (int index = 0; index < i_Instance_Length; ++index)
            {
                if (i_Predicate(i_Instance[index]))
                    ++result;
            }

            return result;
        }

        public static int Enumerate<T1, T2>(this T1[] i_Instance, Func<T1, T2, bool> i_Predicate, T2 i_Value)
        {
            int result = 0;

            int i_Instance_Length = i_Instance.Length;

            for (int index = 0; index < i_Instance_Length; ++index)
            {
                // Each element is tested together with the shared i_Value, for example to count
                // the elements equal to a given value.
                if (i_Predicate(i_Instance[index], i_Value))
                    ++result;
            }

            return result;
        }

        #endregion

        public static T Random<T>(this T[] i_Instance)
        {
            // The int overload of UnityEngine.Random.Range excludes its maximum, so indices 0 to
            // Length-1 can be drawn. An empty array makes Range return 0, and the indexer then
            // throws IndexOutOfRangeException.
            return i_Instance[UnityEngine.Random.Range(0, i_Instance.Length)];
        }

        public static T[] Resize<T>(this T[] i_Instance, int i_Size)
        {
            // Returns the same instance when the size is unchanged and a new array otherwise; the
            // input is never modified, so callers must keep the return value.
            if (i_Size == i_Instance.Length)
                return i_Instance;

            var temp = new T[i_Size];
            // Copies only the overlap. Shrinking 5 to 3 keeps items 0 to 2, and growing 3 to 5
            // leaves slots 3 and 4 at default(T).
            for (int i = 0, n = Mathf.Min(i_Instance.Length, i_Size); i < n; ++i)
                temp[i] = i_Instance[i];

            return temp;
        }

        /// <summary>
        /// Replaces all elements in the collection with the default value of type T
        /// </summary>
        public static void Reset<T>(this T[] i_Instance)
        {
            int i_Instance_Length = i_Instance.Length;

            // Length is unchanged: reference slots become null and numeric slots become zero.
            for (int index = 0; index < i_Instance_Length; ++index)
                i_Instance[index] = default(T);
        }

        /// <summary>
        /// Replaces all elements in the collection with the default value of type T, vertically
        /// </summary>
        public static void Reset<T>(this T[,] i_Instance)
        {
            int x = 0;
            int i_Instance_w = i_Instance.GetLength(0);
            int i_Instance_h = i_Instance.GetLength(1);

            // Visits every cell, so after the call the whole grid holds default(T).
            for (; x < i_Instance_w; ++x)
                for (int y = 0; y < i_Instance_h; ++y)
                    i_Instance[x, y] = default(T);
        }

        public static void ReplaceAll<T>(this T[] i_Instance, T i_Value)
        {
            int i_Instance_Length = i_Instance.Length;

            // For a reference type, every slot ends up pointing to the same object.
            for (int index = 0; index < i_Instance_Length; ++index)
                i_Instance[index] = i_Value;
        }

        public static void ReplaceAll<T>(this T[] i_Instance, Func<T, T> i_Operation)
        {
            int i_Instance_Length = i_Instance.Length;

            // Each slot is replaced by the operation applied to its current value. With x => x *
            // 2, {1,2,3} becomes {2,4,6}.
            for (int index = 0; index < i_Instance_Length; ++index)
                i_Instance[index] = i_Operation(i_Instance[index]);
        }
    }
}
