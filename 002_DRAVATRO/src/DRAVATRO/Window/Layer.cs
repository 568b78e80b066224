/*
 * Gives a window its sort value: a fixed value per group, or m_Value for the Custom group.
 */
using UnityEngine;

namespace DRAVATRO.Window
{
    [System.Serializable]
    public class Layer
    {
        public enum Group
        {
            Background = 0,
            Menu = 1,
            Popup = 2,
            Loading = 3,
            Custom = 4
        };

        /// <summary>
        /// Indexed by Group; Custom has no entry and never reaches this array.
        /// </summary>
        public readonly static int[]	m_BaseGroupValues = new int[]
		{	
			5,//CEBaseWindow::CAMERA_START 
			35, 
			65,
			95,
		};

        [Range(0, 100)]
        public int m_Value;

        public Group m_Group = Group.Menu;

        /// <summary>
        /// Example: Popup gives 65, and Custom with m_Value 42 gives 42.
        /// </summary>
        public int Value { get { return m_Group == Group.Custom ? m_Value : m_BaseGroupValues[(int)m_Group]; } }
    }
}
