/*
 * An empty component that is also marked to run in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GroundSnap : MonoBehaviour
{
}
