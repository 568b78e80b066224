/*
 * Marks one roof position a monster can stand on. Assigning a state machine occupies it and
 * FreeRoofSpot releases it, so IsOccupied only checks that reference.
 */
using UnityEngine;

/// <summary>
/// This class encapsulates the character spot on the building roof.
/// If the character is not move it represents a free spot that can be used.
/// </summary>
public class BuildingRoofSpot : MonoBehaviour
{
    private MonsterStateMachine m_MonsterMovement = null;

    #region Public properties

    /// <summary>
    /// Public accesor to the boolean that indicates if the spot is free to use.
    /// </summary>
    public bool IsOccupied { get { return m_MonsterMovement != null; } }
    /// <summary>
    /// Write-only; setting null frees the spot just as FreeRoofSpot does.
    /// </summary>
    public MonsterStateMachine MonsterMovement { set { m_MonsterMovement = value; } }

    #endregion

    #region Public members

    /// <summary>
    /// Free the spot to be used later.
    /// </summary>
    public void FreeRoofSpot()
    {
        m_MonsterMovement = null;
    }
    #endregion
}
