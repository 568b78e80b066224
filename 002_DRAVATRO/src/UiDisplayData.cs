/*
 * Asset holding the material and color for the player-join text in its ready and not-ready states;
 * both getters return the ready field when the flag is true, otherwise the not-ready one.
 */
using UnityEngine;

public class UiDisplayData : ScriptableObject
{
    [Header("Player Join Text")]
    [SerializeField]
    private Material m_PlayerJoin_MatReady;
    
    [SerializeField]
    private Material m_PlayerJoin_MatNotReady;
    
    [SerializeField]
    private Color m_PlayerJoin_ColorReady;
    
    [SerializeField]
    private Color m_PlayerJoin_ColorNotReady;

    public Material GetPlayerJoinMaterial(bool i_Ready)
    {
        if (i_Ready)
            return m_PlayerJoin_MatReady;
        else
            return m_PlayerJoin_MatNotReady;
    }
    
    public Color GetPlayerJoinColor(bool i_Ready)
    {
        if (i_Ready)
            return m_PlayerJoin_ColorReady;
        else
            return m_PlayerJoin_ColorNotReady;
    }
}
