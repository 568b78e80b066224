/*
 * Property attribute storing the enum Type to draw plus two options, a display-filter flag and a
 * removal string, off or empty unless passed.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class EnumAttribute : PropertyAttribute
    {
        public Type     m_Enum;
        public bool     m_DisplayFilter = false;
        public string   m_Remove = "";

        public EnumAttribute( Type i_Enum, bool i_DisplayFilter = false, string i_Remove = "" )
        {
            m_Enum = i_Enum;
            m_DisplayFilter = i_DisplayFilter;
            m_Remove = i_Remove;
        }
    }
}
