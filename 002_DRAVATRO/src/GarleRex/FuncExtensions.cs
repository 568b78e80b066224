/*
 * Invokes a Func of zero to four arguments only when it is non-null and returns default(Out)
 * otherwise. An unassigned callback therefore yields null, zero or false instead of throwing.
 * Because the delegate is a parameter, the null test and the call always use the same reference.
 */
using System;

namespace GarleRex
{
    public static class FuncExtensions
    {
        public static Out Call<Out>(this Func<Out> i_Instance)
        {
            // A delegate that itself returns default(Out) cannot be told apart from a missing one
            // by looking at the result alone.
            return i_Instance != null ? i_Instance() : default(Out);
        }

        public static Out Call<In1, Out>(this Func<In1, Out> i_Instance, In1 i_Argument1)
        {
            return i_Instance != null ? i_Instance(i_Argument1) : default(Out);
        }

        public static Out Call<In1, In2, Out>(this Func<In1, In2, Out> i_Instance, In1 i_Argument1, In2 i_Argument2)
        {
            return i_Instance != null ? i_Instance(i_Argument1, i_Argument2) : default(Out);
        }

        public static Out Call<In1, In2, In3, Out>(this Func<In1, In2, In3, Out> i_Instance, 
                                                   In1 i_Argument1, In2 i_Argument2, In3 i_Argument3)
        {
            return i_Instance != null ? i_Instance(i_Argument1, i_Argument2, i_Argument3) : default(Out);
        }

        public static Out Call<In1, In2, In3, In4, Out>(this Func<In1, In2, In3, In4, Out> i_Instance, 
                                                        In1 i_Argument1, In2 i_Argument2, In3 i_Argument3, In4 i_Argument4)
        {
            return i_Instance != null ? i_Instance(i_Argument1, i_Argument2, i_Argument3, i_Argument4) : default(Out);
        }
    }
}
