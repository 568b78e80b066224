/*
 * Wraps a loaded model for the viewer. It holds the model's bounds, zoom and pan offsets, animator
 * and renderer lists, and computes framing values from either a shared master box or the model's
 * own bounds, depending on the static normalize flag. The constructor splits child renderers into
 * hidden wireframe copies and normal renderers whose original materials are saved in matching
 * order, so shading modes can swap materials and later restore them. FixPositionModels lays out a
 * list of models, either each scaled into the master box or side by side along x, and records each
 * resulting position for later resets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;
using DRAVATRO.AssetViewer;

public class AssetEllements
{
    public GameObject m_GameObject;
    public Transform m_Transform;
    public Bounds m_MasterBounds;
    public Bounds m_TotalBounds;
    public float m_ZoomDistance;
    public float m_AddZoomDistance;
    public Vector2 m_AddTranslateDistance;
    public Vector3 m_OriginePosition;
    public Animator m_Animator;
    public bool m_IsPlaying;

    // wireframe
    public List<Renderer> m_ListRendererWireFrame;
    public List<Renderer> m_ListRenderer;
    /// <summary>
    /// For each renderer, the materials it had at construction, at the same index as in
    /// m_ListRenderer.
    /// </summary>
    public List<List<Material>> m_ListMaterialRenderer;

    public AssetEllements(Transform i_Transform, Bounds i_MasterBounds, Bounds i_Bounds)
    {
        m_GameObject = i_Transform.gameObject;
        m_Transform = i_Transform;
        m_TotalBounds = i_Bounds;
        m_MasterBounds = i_MasterBounds;
        m_ZoomDistance = 0f;
        m_AddZoomDistance = 0f;
        m_OriginePosition = new Vector3();
        m_AddTranslateDistance = new Vector2();

        m_ListRenderer = new List<Renderer>();
        m_ListRendererWireFrame = new List<Renderer>();
        m_ListMaterialRenderer = new List<List<Material>>();

        foreach (Renderer child in m_Transform.GetComponentsInChildren<Renderer>())
        {
            // A renderer counts as a wireframe copy when its name with the first five characters
            // removed equals its parent's name, or when it shares its parent's name and starts
            // with Wire_. Such renderers start disabled and get no saved materials.
            if (child.transform.name.Length >= 5 && child.transform.parent.name == child.transform.name.Substring(5, child.transform.name.Length - 5))
            {
                m_ListRendererWireFrame.Add(child);
                child.enabled = false;
                continue;
            }
            else if (child.transform.parent.name == child.transform.name && child.transform.name.Length >= 5 && child.transform.name.Substring(0, 5) == "Wire_")
            {
                m_ListRendererWireFrame.Add(child);
                child.enabled = false;
                continue;
            }

            m_ListRenderer.Add(child);

            List<Material> listMaterial = new List<Material>();

            // save original material
            foreach (Material material in child.materials)
            {
                listMaterial.Add(material);
            }
            m_ListMaterialRenderer.Add(listMaterial);
        }

        AnimationData(m_GameObject.GetComponent<Animator>());
    }

    public float MinZoom
    {
        // The negated far z face of the bounds plus a 0.05 margin; bounds centered at z 0 with
        // depth 2 give -1.05.
        get { return -(m_TotalBounds.center.z + m_TotalBounds.extents.z + 0.05f); }
    }
    public float TotalZoom
    {
        get { return m_ZoomDistance + m_AddZoomDistance; }
    }
    /// <summary>
    /// Pans around the master box center when normalizing, otherwise around the model's own bounds
    /// center.
    /// </summary>
    public float TotalTranslateX
    {
        get
        {
            if (AssetViewerManager.m_IsNormalizeModel) { return m_MasterBounds.center.x + m_AddTranslateDistance.x; }
            else { return m_TotalBounds.center.x + m_AddTranslateDistance.x; }
        }
    }
    public float TotalTranslateY
    {
        get
        {
            if (AssetViewerManager.m_IsNormalizeModel) { return m_MasterBounds.center.y + m_AddTranslateDistance.y; }
            else { return m_TotalBounds.center.y + m_AddTranslateDistance.y; }
        }
    }
    public Bounds ParentBounds
    {
        get
        {
            if (AssetViewerManager.m_IsNormalizeModel) { return m_MasterBounds; }
            else { return m_TotalBounds; }
        }
    }
    /// <summary>
    /// Always the model's own bounds, unlike ParentBounds, which follows the normalize flag.
    /// </summary>
    public Bounds RotateBounds
    {
        get { return m_TotalBounds; }
    }

    /// <summary>
    /// Keeps the animator only when it has a controller with at least one clip; otherwise
    /// m_Animator stays null.
    /// </summary>
    private void AnimationData(Animator i_Animator)
    {
        if (i_Animator != null && i_Animator.runtimeAnimatorController != null && i_Animator.runtimeAnimatorController.animationClips.Length > 0)
        {
            m_Animator = i_Animator;
        }
    }

    /// <summary>
    /// Returns None followed by each clip name, so entry 0 means no animation; returns null when
    /// there is no usable animator.
    /// </summary>
    public List<string> GetAnimationListName()
    {
        if (m_Animator != null)
        {
            List<string> listAnimation = new List<string>();
            listAnimation.Add("None");
            foreach (var clip in m_Animator.runtimeAnimatorController.animationClips)
            {
                listAnimation.Add(clip.name);
            }
            return listAnimation;
        }
        return null;
    }

    public static void FixPositionModels(List<AssetEllements> i_ListElements, float i_DistanceBetween)
    {
        if (i_ListElements.Count > 0)
        {
            if (AssetViewerManager.m_IsNormalizeModel)
            {
                foreach (AssetEllements assetEllements in i_ListElements)
                {
                    assetEllements.UseMasterBounds();
                }
            }
            else
            {
                // Each model's left edge goes at the running distance, which then grows by that
                // model's width plus the spacing; widths 2 and 4 with spacing 1 put the left
                // edges at 0 and 3.
                float distance = 0f;
                foreach (AssetEllements assetEllements in i_ListElements)
                {
                    assetEllements.UseTotalBounds(distance);
                    distance += assetEllements.m_TotalBounds.size.x + i_DistanceBetween;
                }
            }
        }
    }

    public void ShowWireMeshShader(bool i_IsShow)
    {
        if (i_IsShow)
        {
            foreach (var rendererWireframe in m_ListRendererWireFrame)
            {
                rendererWireframe.enabled = true;
            }
        }
        else
        {
            foreach (var rendererWireframe in m_ListRendererWireFrame)
            {
                rendererWireframe.enabled = false;
            }
        }
    }

    public void ShowMeshShader(bool i_IsShow)
    {
        if (i_IsShow)
        {
            foreach (var renderer in m_ListRenderer)
            {
                renderer.enabled = true;
            }
        }
        else
        {
            foreach (var renderer in m_ListRenderer)
            {
                renderer.enabled = false;
            }
        }
    }

    public void ChangeShader(int i_KindShader, Material assetviewer, Shader unlit, Shader lambert)
    {
        switch (i_KindShader)
        {
            // Unlit Shader
            case 0:
                ChangeShaderMaterial(assetviewer, unlit);
                break;
            // Lambert Shader
            case 1:
                ChangeShaderMaterial(assetviewer, lambert);
                break;
            // Original Shader
            case 2:
                // Restores the saved materials by index, relying on m_ListMaterialRenderer
                // matching m_ListRenderer and on each renderer still having as many slots.
                for (int i = 0; i < m_ListRenderer.Count; i++)
                {
                    Renderer renderer = m_ListRenderer[i];
                    Material[] listMat = renderer.materials;
                    for (int j = 0; j < renderer.materials.Length; j++)
                    {
                        listMat[j] = m_ListMaterialRenderer[i][j];
                    }
                    // The array is assigned back because renderer.materials returns a copy of the
                    // array.
                    renderer.materials = listMat;
                }
                break;
        }
    }

    private void ChangeShaderMaterial(Material i_Material, Shader i_Shader)
    {
        // Every slot on every normal renderer gets this one material, so changing its shader
        // changes every model that uses it.
        i_Material.shader = i_Shader;
        for (int i = 0; i < m_ListRenderer.Count; i++)
        {
            Renderer renderer = m_ListRenderer[i];
            Material[] listMat = renderer.materials;
            for (int j = 0; j < renderer.materials.Length; j++)
            {
                listMat[j] = i_Material;
            }
            renderer.materials = listMat;
        }
    }

    /// <summary>
    /// Resets to the position recorded by the last layout and to the viewer's shared idle rotation.
    /// </summary>
    public void SetOriginePosModel()
    {
        m_Transform.position = m_OriginePosition;
        m_Transform.rotation = AssetViewerManager.m_RotateIdle;
    }

    /// <summary>
    /// Clears only the user zoom and pan offsets; m_ZoomDistance is kept.
    /// </summary>
    public void SetPosNextModel()
    {
        m_AddZoomDistance = 0f;
        m_AddTranslateDistance.Set(0f, 0f);
    }

    /// <summary>
    /// Places the bounds with their left edge at i_Distance, their bottom at y 0 and their center
    /// on z 0, and moves the transform by the same amount.
    /// </summary>
    private void UseTotalBounds(float i_Distance)
    {
        // pos is the pivot's offset from the bounds center, kept so the model moves together with
        // its bounds.
        Vector3 pos = m_Transform.position - m_TotalBounds.center; // Delta position 
        // Move model
        m_Transform.position = new Vector3(i_Distance + pos.x + m_TotalBounds.size.x * 0.5f, pos.y + m_TotalBounds.size.y * 0.5f, pos.z);
        // Move Bounds
        m_TotalBounds.center = new Vector3(i_Distance + m_TotalBounds.size.x * 0.5f, m_TotalBounds.size.y * 0.5f, 0f);
        m_OriginePosition.Set(m_Transform.position.x, m_Transform.position.y, m_Transform.position.z);
    }

    private void UseMasterBounds()
    {
        // Scale Normalize
        float sizeMax = Mathf.Max(new float[3] { m_TotalBounds.size.x, m_TotalBounds.size.y, m_TotalBounds.size.z });
        // Dividing the scale by the largest bounds side makes that side one unit long; a side of 4
        // gives a quarter of the scale.
        m_Transform.localScale = m_Transform.localScale / sizeMax;
        // Recalcul bounds with totals childs
        Bounds bounds = new Bounds(m_Transform.position, Vector3.zero);
        foreach (Renderer renderer in m_Transform.GetComponentsInChildren<Renderer>())
        {
            bounds.Encapsulate(renderer.bounds);
        }
        m_TotalBounds = bounds;
        Vector3 pos = m_Transform.position - m_TotalBounds.center; // Delta position
        // Lowers the model so its bottom meets the bottom of a unit-high box around the master
        // center; a height of 0.4 gives 0.3, which puts the bottom 0.5 below the center.
        float distance = (1f - m_TotalBounds.size.y) * 0.5f;
        // Move model
        m_Transform.position = new Vector3(m_MasterBounds.center.x + pos.x, m_MasterBounds.center.y + pos.y - distance, m_MasterBounds.center.z + pos.z);
        // Move Bounds
        m_TotalBounds.center = new Vector3(m_MasterBounds.center.x, m_MasterBounds.center.y - distance, m_MasterBounds.center.z);
        m_OriginePosition.Set(m_Transform.position.x, m_Transform.position.y, m_Transform.position.z);
    }
}
