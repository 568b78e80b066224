/*
 * Marks a string field as naming an Animator parameter for a property drawer, optionally limited
 * to the given parameter types.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class AnimatorParameterAttribute : PropertyAttribute
    {
        /// <summary>
        /// Name of a sibling field holding the Animator, as PlayAnimator passes "m_Anim"; empty
        /// otherwise.
        /// </summary>
        public string   m_FieldPath = string.Empty;
        /// <summary>
        /// A zero-length array when no types are passed, because of params.
        /// </summary>
        public AnimatorControllerParameterType[] m_Types;

        public AnimatorParameterAttribute( params AnimatorControllerParameterType[] i_Type )
        {
            m_Types = i_Type;
        }

        public AnimatorParameterAttribute( string i_FieldPath, params AnimatorControllerParameterType[] i_Type )
        {
            m_FieldPath = i_FieldPath;
            m_Types = i_Type;
        }
    }
}
