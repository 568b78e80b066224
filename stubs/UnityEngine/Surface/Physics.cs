// Part of the Unity engine stand-in: stands in for Unity's physics (Physics, Rigidbody, colliders, Collision, RaycastHit, Ray).
// Nothing is simulated: queries hit nothing (false, 0 or empty arrays), bodies keep their values, and a
// Rigidbody's position and rotation are its transform's.
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			float l_Length = (float)System.Math.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
			this.direction = l_Length > 0f ? new Vector3(direction.x / l_Length, direction.y / l_Length, direction.z / l_Length) : new Vector3(0f, 0f, 0f);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Collider collider { get; set; }
	}

	public class Collision
	{
		public GameObject gameObject { get; set; }
	}

	public static class Physics
	{
		/// <summary>
		/// Every ray misses in this stub, returning false with an empty hit, unlike Unity, which
		/// tests the scene's colliders; BoxCast and BoxCastNonAlloc likewise never hit.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance, int layerMask) { return 0; }
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) { return new Collider[0]; }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
	}

	public class Collider : Component
	{
		[SerializeField] private bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// World-space box of the collider, ignoring rotation: the transform's position and scale.
		public Bounds bounds { get { return new Bounds(transform.position + Vector3.Scale(LocalCenter, transform.lossyScale), Vector3.Scale(LocalSize, transform.lossyScale)); } }

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Vector3 LocalCenter { get { return m_Center; } }
		internal override Vector3 LocalSize { get { return m_Size; } }
	}

	public class CapsuleCollider : Collider
	{
		// Unity's default capsule: radius 0.5, height 2, along Y.
		internal override Vector3 LocalSize { get { return new Vector3(1f, 2f, 1f); } }
	}

	public class Rigidbody : Component
	{
		[SerializeField] private Vector3 m_Velocity;
		[SerializeField] private float m_Mass = 1f;
		[SerializeField] private bool m_UseGravity = true;
		[SerializeField] private bool m_IsKinematic;
		[SerializeField] private bool m_FreezeRotation;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public bool freezeRotation { get { return m_FreezeRotation; } set { m_FreezeRotation = value; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>
		/// This stub moves the transform at once, and AddExplosionForce leaves the velocity
		/// unchanged, unlike Unity, which moves the body in the next physics step and adds the
		/// force to it.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
		// Without a simulation nothing comes to rest, so callers fall back on their own timers.
		public bool IsSleeping() { return false; }
	}
}
