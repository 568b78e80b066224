/*
 * Holds layer masks assigned in the inspector and offers bit tests on them.
 */
using UnityEngine;
using DRAVATRO;

public class LayerManager : Singleton<LayerManager>
{
    [Header("*** SINGLE LAYER MASK ***")]
    public LayerMask UI;
    public LayerMask Building;
    public LayerMask Ground;
    public LayerMask FX;
    public LayerMask Monsters;
    public LayerMask BuildingBlock;
    public LayerMask Powerups;
    public LayerMask GroundEnemies;
    public LayerMask AirEnemies;

    public bool ContainsLayer(LayerMask i_SingleLayer, LayerMask i_LayerGroup)
    {
        // Treats the single mask's int value as a bit position and ORs that bit into the group;
        // the result equals the group only when that bit was already set.
        return i_LayerGroup == ((int)i_LayerGroup | (1 << (int)i_SingleLayer));
    }

    public static int GetLayerIndex(LayerMask i_Layer)
    {
        // Takes the base-2 log of the mask value, truncated to an int, e.g. value 256 gives layer
        // index 8.
        return (int)Mathf.Log(i_Layer.value, 2);
    }
}
