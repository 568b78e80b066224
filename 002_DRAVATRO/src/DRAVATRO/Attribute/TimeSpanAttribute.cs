/*
 * Property attribute naming which time units to show, combined as flags.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class TimeSpanAttribute : PropertyAttribute
    {
        public Value m_Value;

        [Flags]
        public enum Value
        {
            Milliseconds = 1,
            Seconds = 2,
            Minutes = 4,
            Hours = 8,
            Days = 16,

            /// <summary>
            /// Sum of all five units, 1+2+4+8+16, and the constructor's default.
            /// </summary>
            All = 31,
        }

        public TimeSpanAttribute( Value i_Value = Value.All )
        {
            m_Value = i_Value;
        }
    }
}
