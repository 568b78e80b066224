/*
 * Property attribute carrying an optional enum Type, null by default.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class BitMaskAttribute : PropertyAttribute
    {
        public Type m_Enum;

        public BitMaskAttribute( Type i_Enum = null )
        {
            m_Enum = i_Enum;
        }
    }
}
