/*
 * Property attribute pairing an enum Type with an integer m_Add, zero by default.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class FollowEnumAttribute : PropertyAttribute
    {
        public Type m_Enum;
        public int m_Add;

        public FollowEnumAttribute( Type i_Enum, int i_Add = 0 )
        {
            m_Enum = i_Enum;
            m_Add = i_Add;
        }
    }
}
