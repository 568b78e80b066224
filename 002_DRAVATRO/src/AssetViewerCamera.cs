/*
 * Renders everything this camera sees as wireframe, then draws a square line grid after rendering,
 * in the local space of m_ScenePosition. The grid settings are static, so all instances share
 * them, and the line material is created once on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetViewerCamera : MonoBehaviour
{
    public static float m_Offset = 1f;
    public static bool m_IsDrawGrid = true;
    public static int m_GridSize = 5;

    [SerializeField] private Transform m_ScenePosition;
    public Color m_LineColor = Color.white;

    private static Material lineMaterial;

    /// <summary>
    /// Uses Unity's hidden colored shader with alpha blending, no culling and no depth writes; the
    /// material is hidden and not saved with the scene.
    /// </summary>
    private static void CreateLineMaterial()
    {
        if (!lineMaterial)
        {
            Shader shader = Shader.Find("Hidden/Internal-Colored");
            lineMaterial = new Material(shader);
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            // Turn on alpha blending
            lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            // Turn backface culling off
            lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
            // Turn off depth writes
            lineMaterial.SetInt("_ZWrite", 0);
        }
    }

    void OnPreRender()
    {
        // Wireframe mode is on for this camera's render and is switched off again in OnPostRender
        // before the grid is drawn.
        GL.wireframe = true;
    }

    void OnPostRender()
    {
        GL.wireframe = false;

        if (m_IsDrawGrid)
        {
            CreateLineMaterial();
            // set the current material
            lineMaterial.SetPass(0);

            // A grid of m_GridSize cells needs one more line per direction, and middleIdx centers
            // them; a size of 5 with offset 1 draws six lines from -2.5 to 2.5 along each axis on
            // the y 0 plane.
            int finalGridSize = m_GridSize + 1;
            float middleIdx = -finalGridSize * 0.5f + 0.5f;

            GL.PushMatrix();
            GL.MultMatrix(m_ScenePosition.transform.localToWorldMatrix);
            // draw lines
            GL.Begin(GL.LINES);
            GL.Color(m_LineColor);
            for (var i = 0; i < finalGridSize; ++i)
            {
                GL.Vertex(new Vector3((middleIdx) * m_Offset, 0f, (middleIdx + i) * m_Offset));
                GL.Vertex(new Vector3((middleIdx + finalGridSize - 1) * m_Offset, 0f, (middleIdx + i) * m_Offset));

                GL.Vertex(new Vector3((middleIdx + i) * m_Offset, 0f, (middleIdx) * m_Offset));
                GL.Vertex(new Vector3((middleIdx + i) * m_Offset, 0f, (middleIdx + finalGridSize - 1) * m_Offset));
            }
            GL.End();
            GL.PopMatrix();
        }
    }
}
