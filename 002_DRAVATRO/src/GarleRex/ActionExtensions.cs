/*
 * Lets callers invoke an Action of zero to four arguments without writing their own null check.
 * Each Call overload invokes the delegate only when it is non-null and otherwise does nothing.
 */
using System;

namespace GarleRex
{
    public static class ActionExtensions
    {
        /// <summary>
        /// An extension method can be called on a null reference, so someCallback.Call() works even
        /// when no handler was ever assigned.
        /// </summary>
        public static void Call(this Action i_Instance)
        {
            // The delegate arrives as a parameter, so the null test and the call use the same
            // reference even if the field it came from is reassigned in between.
            if (i_Instance != null)
                i_Instance();
        }

        public static void Call<I1>(this Action<I1> i_Instance, I1 i_Argument1)
        {
            if (i_Instance != null)
                i_Instance(i_Argument1);
        }

        public static void Call<I1, I2>(this Action<I1, I2> i_Instance, I1 i_Argument1, I2 i_Argument2)
        {
            if (i_Instance != null)
                i_Instance(i_Argument1, i_Argument2);
        }

        public static void Call<I1, I2, I3>(this Action<I1, I2, I3> i_Instance, I1 i_Argument1, I2 i_Argument2, I3 i_Argument3)
        {
            if (i_Instance != null)
                i_Instance(i_Argument1, i_Argument2, i_Argument3);
        }

        public static void Call<I1, I2, I3, I4>(this Action<I1, I2, I3, I4> i_Instance, 
                                                I1 i_Argument1, I2 i_Argument2, I3 i_Argument3, I4 i_Argument4)
        {
            if (i_Instance != null)
                i_Instance(i_Argument1, i_Argument2, i_Argument3, i_Argument4);
        }
    }
}
