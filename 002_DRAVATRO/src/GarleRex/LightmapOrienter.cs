/*
 * Swaps a renderer's mesh for a copy whose vertex colors all hold the one channel picked from the
 * object's Y rotation in quarter turns. SetOrientation lazily finds the source mesh, maps the
 * angle to a channel index, and ApplyLightmapChannel assigns the matching copy to the filter.
 * Copies live in a static cache keyed by source mesh, with one slot per channel, so every orienter
 * that shares a mesh reuses the same four instances.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarleRex
{
    public class LightmapOrienter : MonoBehaviour
    {
        public MeshFilter m_MeshFilter;
        /// <summary>
        /// Source mesh used as the cache key; it is kept apart from the filter because the filter's
        /// sharedMesh is overwritten with a colored copy.
        /// </summary>
        public Mesh m_SharedMesh;
        public bool m_AutoSet;

        private bool m_Initialized;
        /// <summary>
        /// -1 matches no channel, so the first SetOrientation always assigns a mesh.
        /// </summary>
        private int m_CurrentChannelIndex = -1;

        /// <summary>
        /// Static, so it is shared by every LightmapOrienter; entries are never removed.
        /// </summary>
        private static readonly Dictionary<Mesh, Mesh[]> LightmappedMeshesBySharedMesh = new Dictionary<Mesh, Mesh[]>();

        private static readonly Color[] OrientationColorByAngle = new Color[]
        {
            new Color(0, 0, 1, 0),          //Pointing 0 degrees, works with Blue channel
            new Color(0, 0, 0, 1),          //Pointing 90 degrees, works with Alpha channel
            new Color(1, 0, 0, 0),          //Pointing 180 degrees, works with Red channel
            new Color(0, 1, 0, 0)           //Pointing 270 degrees, works with Green channel
        };

        private void Awake()
        {
            if (m_AutoSet)
            {
                SetOrientation(transform.localEulerAngles.y);
            }
        }

        public void SetOrientation(float i_YAxisAngle)
        {
            if (!m_Initialized)
            {
                Initialize();
            }

            // Rounds to the nearest quarter turn: for an angle already in 0..360, 100 gives 1.11 →
            // 1 (alpha), and 350 gives 3.89 → 4, which % 4 wraps to 0 (blue).
            int l_ChannelIndexForAngle = Mathf.RoundToInt(i_YAxisAngle.Angle0To360() / 90f) % OrientationColorByAngle.Length;
            ApplyLightmapChannel(l_ChannelIndexForAngle);
        }

        private void Initialize()
        {
            // The filter receives the copies even when the mesh is assigned in the inspector. A
            // mesh assigned in the inspector wins; otherwise it is read from the filter before any
            // copy replaces it.
            if (m_MeshFilter == null)
            {
                m_MeshFilter = GetComponent<MeshFilter>();
            }

            if (m_SharedMesh == null)
            {
                m_SharedMesh = m_MeshFilter.sharedMesh;
            }

            m_Initialized = true;
        }

        private void ApplyLightmapChannel(int i_ChannelIndex)
        {
            if (i_ChannelIndex == m_CurrentChannelIndex)
            {
                return;
            }

            m_CurrentChannelIndex = i_ChannelIndex;
            m_MeshFilter.sharedMesh = GetLightmappedMesh(m_SharedMesh, i_ChannelIndex);
        }

        private static Mesh GetLightmappedMesh(Mesh i_SharedMesh, int i_ChannelIndex)
        {
            Mesh[] l_MeshList = GetLightmappedMeshesBySharedMesh(i_SharedMesh);
            Mesh l_Mesh = l_MeshList[i_ChannelIndex];
            if (l_Mesh == null)
            {
                // Each channel's copy is created only on first request and is stored in the shared
                // array.
                l_MeshList[i_ChannelIndex] = l_Mesh = CreateLightmappedMesh(i_SharedMesh, i_ChannelIndex);
            }

            return l_Mesh;
        }

        private static Mesh CreateLightmappedMesh(Mesh i_SharedMesh, int i_ChannelIndex)
        {
            Mesh l_NewMesh = Instantiate(i_SharedMesh);
            Color l_ChannelColor = OrientationColorByAngle[i_ChannelIndex];
            int l_VertCount = l_NewMesh.vertexCount;
            Color[] l_MeshColor = new Color[l_VertCount];
            for (int i = 0; i < l_VertCount; i++)
            {
                l_MeshColor[i] = l_ChannelColor;
            }

            l_NewMesh.colors = l_MeshColor;
            return l_NewMesh;
        }

        private static Mesh[] GetLightmappedMeshesBySharedMesh(Mesh i_SharedMesh)
        {
            return LightmappedMeshesBySharedMesh.GetOrAddValue(i_SharedMesh, GetNewMeshList);
        }

        private static Mesh[] GetNewMeshList()
        {
            return new Mesh[OrientationColorByAngle.Length];
        }
    }
}
