/*
 * Holds references to a prop's object and its animator.
 */
using UnityEngine;

public class BuildingProp : MonoBehaviour
{
    public GameObject m_Object;
    public Animator m_Animator;
}
