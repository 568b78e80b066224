/*
 * Defines a building layout asset: its size, the threat range it may appear in, front and roof
 * content, and a grid of rows holding each block's surface and content. BlockInfo exposes its two
 * enum fields through one integer selector, so code can read or cycle either field without knowing
 * which one it is.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Store data to create a type of building.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "Building", menuName = "Data/Create Building Template")]
public class BuildingTemplate : ScriptableObject
{
    /// <summary>
    /// Together with m_Threat_End, this forms an inclusive range of threat levels for which
    /// BuildingTemplateManager may pick the template; the defaults are 0 to 5.
    /// </summary>
    [Header("Threat level Availability")]
    public int m_Threat_Start = 0;

    /// <summary>
    /// Grid of rows, each a list of BlockInfo; hidden from the default inspector.
    /// </summary>
    [HideInInspector]
    /// <summary>
    /// content of the blocks in code.
    /// </summary>
    public BlockInfoGrid m_BlockGridInfo;

    // Type of building.
    public Building.SurfaceType m_SurfaceType;
    public Building.FrontContent m_FrontContent;

    [Header("Size")]
    /// <summary>
    /// Width of the building.
    /// </summary>
    public int m_Width = 1;

    /// <summary>
    /// Height of the building.
    /// </summary>
    public int m_Height = 1;

    public int m_Threat_End = 5;

    public Building.RoofContent m_RoofContent = Building.RoofContent.None;

    #region Public properties

    /// <summary>
    /// Width and Height must match the requested size exactly for BuildingTemplateManager to pick
    /// the template.
    /// </summary>
    public int Width { get { return m_Width; } set { m_Width = value; } }
    public int Height { get { return m_Height; } set { m_Height = value; } }
    public BlockInfoGrid BlockInfoList { get { return m_BlockGridInfo; } set { m_BlockGridInfo = value; } }
    #endregion


    /// <summary>
    /// Grid that store the informations of the block.
    /// Each block has a content type and a surface type.
    /// </summary>
    [Serializable]
    public class BlockInfoGrid
    {
        [SerializeField]
        private List<BlockInfoRow> m_BlockRow;

        public List<BlockInfoRow> Row { get { return m_BlockRow; } set { m_BlockRow = value; } }
    }

    /// <summary>
    /// Store the collumn on the grid.
    /// </summary>
    [Serializable]
    public class BlockInfoRow
    {
        [SerializeField]
        private List<BlockInfo> m_BlockInfo;

        public List<BlockInfo> Block { get { return m_BlockInfo; } set { m_BlockInfo = value; } }
    }

    /// <summary>
    /// Store the information of the block (surface and contnet).
    /// </summary>
    [Serializable]
    public class BlockInfo
    {
        [SerializeField]
        private Building.BlockSurface m_Surface;
        [SerializeField]
        private Building.BlockContent m_Content;

        public Building.BlockSurface Surface { get { return m_Surface; } set { m_Surface = value; } }
        public Building.BlockContent Content { get { return m_Content; } set { m_Content = value; } }

        /// <summary>
        /// Get the int value stored in the variable.
        /// </summary>
        /// <param name="i_Type"></param>
        /// <returns></returns>
        public int GetValue(int i_Type)
        {
            // Selector 1 reads the surface; 0 and any other value read the content.
            switch (i_Type)
            {
                case 0:
                    {
                        return (int)m_Content;
                    }
                case 1:
                    {
                        return (int)m_Surface;
                    }
                default:
                    {
                        return (int)m_Content;
                    }
            }
        }
        /// <summary>
        /// Increment the value.
        /// </summary>
        /// <param name="i_Type"></param>
        public void IncrementValue(int i_Type)
        {
            // Steps the chosen field to the next enum value and wraps to the first member once it
            // reaches the member count, which assumes values numbered 0 to count-1. For example,
            // with four content values, 3 steps to 4, which equals the count and becomes empty.
            switch (i_Type)
            {
                case 0:
                default:
                    {
                        m_Content = m_Content + 1;
                        if ((int)m_Content >= Enum.GetValues(typeof(Building.BlockContent)).Length)
                        {
                            m_Content = Building.BlockContent.empty;
                        }
                        break;
                    }
                case 1:
                    {
                        m_Surface = m_Surface + 1;
                        if ((int)m_Surface >= Enum.GetValues(typeof(Building.BlockSurface)).Length)
                        {
                            m_Surface = Building.BlockSurface.wall;
                        }
                        break;
                    }
            }
        }
    }
}
