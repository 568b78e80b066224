/*
 * Stand-in for the decal plug-in (LlockhamIndustries.Decals): the component that projects a decal
 * and the projection asset it shows. Only the values the scripts set are kept; nothing is drawn.
 */
using UnityEngine;

namespace LlockhamIndustries.Decals
{
	/// <summary>
	/// A decal look (material and texture in the plug-in), handed out by BuildingBlockManager.
	/// </summary>
	public class Projection : ScriptableObject
	{
	}

	public class ProjectionRenderer : MonoBehaviour
	{
		private Projection m_Projection;

		public Projection Projection
		{
			set { m_Projection = value; }
		}
	}
}
