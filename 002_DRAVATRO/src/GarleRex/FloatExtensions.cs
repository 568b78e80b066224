/*
 * Float helpers for tolerance comparison, snapping to multiples of a step, wrapping angles into 0
 * to 360, and inclusive range tests. The Range<float> overload forwards to the version that takes
 * the bounds.
 */
using UnityEngine;

namespace GarleRex
{
    public static class FloatExtensions
    {
        public static bool ApproximateTo(this float i_Instance, float i_Other, 
                                         float i_Precision = float.Epsilon)
        {
            // The default tolerance, float.Epsilon, is the smallest positive float, so for
            // ordinary magnitudes this is effectively an exact comparison. Pass a larger precision
            // to get a real tolerance.
            return i_Instance <= i_Other + i_Precision &&
                   i_Instance >= i_Other - i_Precision;
        }

        public static float Floor(this float i_Instance, float i_Factor = 1.0f)
        {
            // Snaps down to a multiple of i_Factor: 7.3 with a factor of 0.5 gives 14.6, floored
            // to 14, times 0.5, which is 7.
            return Mathf.Floor(i_Instance / i_Factor) * i_Factor;
        }

        public static float Round(this float i_Instance, float i_Factor = 1.0f)
        {
            return Mathf.Round(i_Instance / i_Factor) * i_Factor;
        }

        public static float Ceil(this float i_Instance, float i_Factor = 1.0f)
        {
            return Mathf.Ceil(i_Instance / i_Factor) * i_Factor;
        }

        public static float Angle0To360(this float i_Instance)
        {
            // C# % keeps the sign of the dividend, so -30 stays -30 here and then becomes 330,
            // while 370 becomes 10.
            i_Instance %= 360.0f;
            return i_Instance < 0.0f ? i_Instance + 360.0f : i_Instance;
        }
        
        public static bool IsWithinRange(this float i_Instance, float i_Minimum, float i_Maximum)
        {
            return i_Instance >= i_Minimum && i_Instance <= i_Maximum;
        }

        public static bool IsWithinRange(this float i_Instance, Range<float> i_Range)
        {
            return i_Instance.IsWithinRange(i_Range.Minimum, i_Range.Maximum);
        }
    }
}
