/*
 * Immutable inclusive range over comparable value types; EncapsulateValue returns a widened copy
 * rather than changing the fields.
 */
using System;

namespace GarleRex
{
    public struct Range<T> where T : struct, IComparable
    {
        public readonly T Minimum;
        public readonly T Maximum;

        /// <summary>
        /// Minimum defaults to default(T), so new Range&lt;int&gt;(5) spans 0..5.
        /// </summary>
        public Range(T i_Maximum)
        {
            Minimum = default(T);
            Maximum = i_Maximum;
        }
        
        public Range(T i_Minimum, T i_Maximum)
        {
            Minimum = i_Minimum;
            Maximum = i_Maximum;
        }

        public bool ValueIsInRange(T i_Value)
        {
            // Both bounds are inclusive; a Minimum above Maximum is not checked and makes every
            // value fail.
            return i_Value.CompareTo(Minimum) >= 0 && i_Value.CompareTo(Maximum) <= 0;
        }
        
        public Range<T> EncapsulateValue(T i_Value)
        {
            if (i_Value.CompareTo(Minimum) < 0)
            {
                return new Range<T>(i_Value, Maximum);
            }
            
            if (i_Value.CompareTo(Maximum) > 0)
            {
                return new Range<T>(Minimum, i_Value);
            }
            
            // Values already inside come back as the same range, e.g. 3 within 1..5.
            return this;
        }
        
        public override string ToString()
        {
            return string.Format("{0}..{1}", Minimum.ToString(), Maximum.ToString());
        }
    }
}
