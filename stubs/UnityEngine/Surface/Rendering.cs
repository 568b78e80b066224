// Part of the Unity engine stand-in: stands in for Unity's rendering types (Camera, renderers, Material, Mesh, Shader, textures, GL).
// Nothing is rendered: each object keeps the values set on it. Camera projects with a plain perspective model.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
	public enum CullMode { Off = 0, Front = 1, Back = 2 }
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
	using UnityEngine.Rendering;

	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
	}

	public sealed class RenderTexture : Texture
	{
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public sealed class Sprite : Object
	{
	}

	public sealed class Font : Object
	{
	}

	public sealed class Shader : Object
	{
		// Any shader name is found: nothing is compiled.
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();

		public Shader shader { get; set; }
		public Color color { get; set; }
		public Texture mainTexture { get; set; }

		public Material(Shader shader) { this.shader = shader; name = string.Empty; color = Color.white; }

		/// <summary>
		/// Only the name, shader, color, main texture and the integers set by SetInt are copied,
		/// whereas Unity's copy constructor copies every property of the source material.
		/// </summary>
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			foreach (KeyValuePair<string, int> l_Pair in source.m_Ints)
				m_Ints[l_Pair.Key] = l_Pair.Value;
		}

		public void SetInt(string name, int value) { m_Ints[name] = value; }
		/// <summary>
		/// Nothing is activated in this stub, unlike Unity, which sets the pass up for the GL calls
		/// that follow; the result is always true.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	public sealed class Mesh : Object
	{
		[SerializeField] private Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] private Color[] m_Colors = new Color[0];

		/// <summary>
		/// No member fills the vertex array, so the count is 0 for every mesh, unlike Unity, where
		/// it counts the mesh's vertices.
		/// </summary>
		public int vertexCount { get { return m_Vertices.Length; } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] private Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}

	public class Renderer : Component
	{
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private Material[] m_Materials = new Material[0];
		[SerializeField] private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
		// Materials handed out by material/materials are this renderer's own copies, as in Unity.
		private bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }

		// No mesh is measured: the renderer covers a unit cube scaled like its transform.
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { SetFirst(value); m_Instanced = false; }
		}

		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { SetFirst(value); m_Instanced = true; }
		}

		public Material[] materials
		{
			get { Instance(); return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = true; }
		}

		private void SetFirst(Material i_Material)
		{
			if (m_Materials.Length == 0)
				m_Materials = new Material[1];
			m_Materials[0] = i_Material;
		}

		private void Instance()
		{
			if (m_Instanced)
				return;
			m_Instanced = true;
			for (int i = 0; i < m_Materials.Length; ++i)
				if (m_Materials[i] != null)
					m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed class TrailRenderer : Renderer
	{
		[SerializeField] private float m_Time = 5f;
		public float time { get { return m_Time; } set { m_Time = value; } }
	}

	public sealed class ParticleSystem : Component
	{
	}

	public sealed class Camera : Behaviour
	{
		[SerializeField] private float m_FieldOfView = 60f;
		[SerializeField] private float m_Depth;

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// The first enabled camera of an active GameObject tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera l_Camera in FindObjectsOfType<Camera>())
					if (l_Camera.isActiveAndEnabled && l_Camera.gameObject.tag == "MainCamera")
						return l_Camera;
				return null;
			}
		}

		// Camera space: x right, y up, z the distance along the view direction.
		private float HalfHeightAt(float i_Distance) { return (float)System.Math.Tan(m_FieldOfView * System.Math.PI / 360.0) * i_Distance; }
		private float Aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Quaternion l_Rot = transform.rotation;
			Quaternion l_Inverse = new Quaternion { x = -l_Rot.x, y = -l_Rot.y, z = -l_Rot.z, w = l_Rot.w };
			Vector3 l_Local = l_Inverse * (position - transform.position);
			float l_Half = HalfHeightAt(l_Local.z);
			if (l_Half == 0f)
				return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, l_Local.z);
			float l_X = (l_Local.x / (l_Half * Aspect) * 0.5f + 0.5f) * pixelWidth;
			float l_Y = (l_Local.y / l_Half * 0.5f + 0.5f) * pixelHeight;
			return new Vector3(l_X, l_Y, l_Local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float l_Half = HalfHeightAt(position.z);
			Vector3 l_Local = new Vector3((position.x - 0.5f) * 2f * l_Half * Aspect, (position.y - 0.5f) * 2f * l_Half, position.z);
			return transform.position + transform.rotation * l_Local;
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			float l_Half = HalfHeightAt(1f);
			Vector3 l_Direction = new Vector3((position.x - 0.5f) * 2f * l_Half * Aspect, (position.y - 0.5f) * 2f * l_Half, 1f);
			return new Ray(transform.position, transform.rotation * l_Direction);
		}
	}

	public static class GL
	{
		public const int LINES = 1;
		public static bool wireframe { get; set; }
		/// <summary>
		/// Every GL call has an empty body here, so nothing is drawn, unlike Unity, where Begin,
		/// Vertex and End draw immediate-mode geometry.
		/// </summary>
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void MultMatrix(Matrix4x4 m) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { }
	}
}
