/*
 * Field attribute, repeatable on one field, that maps field paths to values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    [AttributeUsage( AttributeTargets.Field, Inherited = true, AllowMultiple = true )]
    public class HideAttribute : PropertyAttribute
    {
        public Dictionary<string, object> m_Data = new Dictionary<string, object>();

        public HideAttribute( string i_ValuePath, params object[] i_Values )
        {
            // Pairs each ';'-separated path with the value at the same index: ("a;b", 1, 2) maps a
            // to 1 and b to 2. Fewer values than paths, or a repeated path, throws.
            string[] Indexes = i_ValuePath.Split( ';' );

            for( int i = 0; i < Indexes.Length; i++ )
            {
                m_Data.Add( Indexes[ i ], i_Values[ i ] );
            }
        }
    }
}
