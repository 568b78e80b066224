/*
 * Maps window ids to loadable assets through two parallel lists matched by index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO.Window
{
    public class WindowInfos : ScriptableObject
    {
        public List<WindowID.ID> m_Ids;
        public List<ResourcesAsset> m_Assets;

        public Object GetWindow(WindowID.ID i_ID)
        {
            // The first matching id wins; an unknown id logs an error and returns null.
            int index = m_Ids.IndexOf(i_ID);
            if (index != -1)
                return m_Assets[index].Load();
            else
                Debug.LogError("ERROR: [WindowInfos] No WindowInfos for " + i_ID);
            return null;
        }
    }
}
