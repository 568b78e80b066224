/*
 * A window button that BaseWindow switches off while the window is not idle: EnableButtons sets
 * disabled on every button listed in m_ButtonsToDisable.
 */
using UnityEngine;

namespace DRAVATRO.UI
{
    public class EventButton : MonoBehaviour
    {
        /// <summary>
        /// True while the owning window is in its intro or outro.
        /// </summary>
        public bool disabled = false;
    }
}
