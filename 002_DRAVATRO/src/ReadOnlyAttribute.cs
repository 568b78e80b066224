/*
 * Empty PropertyAttribute with no members, applied to fields as a marker.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
    
}
