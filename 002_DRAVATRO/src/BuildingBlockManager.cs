/*
 * Holds the art a building is dressed with and hands it out by the building enums. Materials are
 * kept per surface type, then per colour, then per block surface; trims (base, roof and side
 * pieces) per style, then per surface type. Every getter for a piece instantiates a new copy that
 * the caller parents; damage decals come from the pool instead, by prefab name, and go back to it
 * when the block is removed. Front props, roof props, block props and wall add-ons may be left
 * empty: their getters then return null, which their callers skip.
 */
using System.Collections.Generic;
using DRAVATRO;
using UnityEngine;

public class BuildingBlockManager : Singleton<BuildingBlockManager>
{
    /// <summary>
    /// Prefabs indexed by an enum value; which enum depends on the field holding them.
    /// </summary>
    [System.Serializable]
    public class PrefabList
    {
        public GameObject[] m_Prefabs;
    }

    /// <summary>
    /// One trim style: each list is indexed by Building.SurfaceType.
    /// </summary>
    [System.Serializable]
    public class EdgeStyle
    {
        public PrefabList m_Plain;
        /// <summary>
        /// Corner piece of the left and right columns; the caller mirrors it on the right.
        /// </summary>
        public PrefabList m_Edge;
        /// <summary>
        /// Centre column piece of odd-width buildings.
        /// </summary>
        public PrefabList m_Middle;
    }

    /// <summary>
    /// Materials of one colour, indexed by Building.BlockSurface.
    /// </summary>
    [System.Serializable]
    public class ColorMaterials
    {
        public Material[] m_Materials;
    }

    [System.Serializable]
    public class SurfaceMaterials
    {
        public List<ColorMaterials> m_Colors;
    }

    /// <summary>
    /// Crack projections of one decal set, from least to most damaged.
    /// </summary>
    [System.Serializable]
    public class DecalStages
    {
        public LlockhamIndustries.Decals.Projection[] m_Stages;
    }

    [Header("Materials")]
    /// <summary>
    /// Indexed by Building.SurfaceType.
    /// </summary>
    public SurfaceMaterials[] m_SurfaceMaterials;

    [Header("Trims")]
    public EdgeStyle[] m_BaseEdge;
    public List<EdgeStyle> m_TopEdgeList;
    /// <summary>
    /// One entry per side style, each indexed by Building.SurfaceType.
    /// </summary>
    public PrefabList[] m_SideEdge;

    [Header("Props")]
    /// <summary>
    /// Indexed by Building.FrontContent; None stays empty.
    /// </summary>
    public GameObject[] m_FrontProps;
    /// <summary>
    /// Indexed by Building.RoofContent; None stays empty.
    /// </summary>
    public GameObject[] m_RoofProps;
    /// <summary>
    /// Indexed by Building.BlockSurface.
    /// </summary>
    public BuildingProp[] m_BlockProps;
    /// <summary>
    /// One entry per surface type, each indexed by Building.BlockSurface.
    /// </summary>
    public PrefabList[] m_BlockAddOns;
    public GameObject m_NeonSignLeft;
    public GameObject m_NeonSignRight;

    [Header("Damage")]
    /// <summary>
    /// Pooled decal prefabs, one per decal set; m_DecalProjections has the same order.
    /// </summary>
    public GameObject[] m_DamageDecals;
    public DecalStages[] m_DecalProjections;

    /// <summary>
    /// Draws one of the colours held for the surface type.
    /// </summary>
    public int GetColorRandom(Building.SurfaceType i_SurfaceType)
    {
        return Random.Range(0, m_SurfaceMaterials[(int)i_SurfaceType].m_Colors.Count);
    }

    /// <summary>
    /// The material depends on the surface type, the colour and the block surface; the block
    /// content does not change it.
    /// </summary>
    public Material GetBuildingMaterial(Building.SurfaceType i_SurfaceType, Building.BlockSurface i_BlockSurface, Building.BlockContent i_Content, int i_ColorType)
    {
        return m_SurfaceMaterials[(int)i_SurfaceType].m_Colors[i_ColorType].m_Materials[(int)i_BlockSurface];
    }

    /// <summary>
    /// A roof piece (i_Top) from m_TopEdgeList or a base piece from m_BaseEdge. Edge columns take
    /// the edge piece, which wins over the middle piece when a column is both.
    /// </summary>
    public GameObject GetBlockEstetic(Building.SurfaceType i_SurfaceType, bool i_LeftEdge, bool i_RightEdge, bool i_Middle, bool i_Top, int i_Style)
    {
        EdgeStyle l_Style = i_Top ? m_TopEdgeList[i_Style] : m_BaseEdge[i_Style];
        PrefabList l_Pieces = l_Style.m_Plain;

        if (i_LeftEdge || i_RightEdge)
        {
            l_Pieces = l_Style.m_Edge;
        }
        else if (i_Middle)
        {
            l_Pieces = l_Style.m_Middle;
        }

        return Instantiate(l_Pieces.m_Prefabs[(int)i_SurfaceType]);
    }

    public GameObject GetEdgeBlock(Building.SurfaceType i_SurfaceType, int i_SideStyle)
    {
        return Instantiate(m_SideEdge[i_SideStyle].m_Prefabs[(int)i_SurfaceType]);
    }

    public GameObject GetFrontProp(Building.FrontContent i_Content)
    {
        return InstantiateOrNull(m_FrontProps[(int)i_Content]);
    }

    public GameObject GetRoofProp(Building.RoofContent i_Content)
    {
        return InstantiateOrNull(m_RoofProps[(int)i_Content]);
    }

    public BuildingProp GetProps(Building.BlockSurface i_BlockSurface)
    {
        BuildingProp l_Prop = m_BlockProps[(int)i_BlockSurface];
        return l_Prop != null ? Instantiate(l_Prop) : null;
    }

    public GameObject GetBlockAddOn(Building.SurfaceType i_SurfaceType, Building.BlockSurface i_BlockSurface)
    {
        return InstantiateOrNull(m_BlockAddOns[(int)i_SurfaceType].m_Prefabs[(int)i_BlockSurface]);
    }

    public GameObject GetNeonSign(bool i_LeftSide)
    {
        return Instantiate(i_LeftSide ? m_NeonSignLeft : m_NeonSignRight);
    }

    /// <summary>
    /// Taken from the pool by prefab name; null when the pool does not hold that decal.
    /// </summary>
    public GameObject GetDamageDecal(int i_Decal)
    {
        return PoolManager.Instance.GetObjectForType(m_DamageDecals[i_Decal].name);
    }

    public LlockhamIndustries.Decals.Projection GetDecalProjection(int i_Decal, int i_Stage)
    {
        return m_DecalProjections[i_Decal].m_Stages[i_Stage];
    }

    private GameObject InstantiateOrNull(GameObject i_Prefab)
    {
        return i_Prefab != null ? Instantiate(i_Prefab) : null;
    }
}
