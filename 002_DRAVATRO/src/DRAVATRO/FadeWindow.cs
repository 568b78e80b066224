/*
 * Shows an image whose alpha rises, holds and falls over m_TimeFade_ToDo seconds, then closes the
 * window. Each Update adds frame time to m_TimeFade_Done and then either refreshes the alpha or,
 * once the time is up, calls Close. The m_ActivateScene flags mark the moment full opacity is
 * first reached: SetFadeIntensity sets them and the next Update settles them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRAVATRO
{
    public class FadeWindow : BaseWindow
    {
        /// <summary>
        /// Must be assigned, since Awake already sets its alpha.
        /// </summary>
        public Image m_BG = null;

        public float m_TimeFade_ToDo = 0.1f;
        public float m_TimeFade_Done = 0;
		
        bool m_ActivateScene = false;
        bool m_ActivateSceneDone = false;

        protected override void Awake()
        {
            base.Awake();
            m_TimeFade_Done = 0;
            m_ActivateScene = false;
            m_ActivateSceneDone = false;

            // Sets alpha to 0 at once, so the image does not show at its authored opacity on the
            // first frame.
            SetFadeIntensity();
        }

        protected override void Update()
        {
            base.Update();

            // Activate scane
            if (m_ActivateScene && !m_ActivateSceneDone)
            {
                m_ActivateScene = false;
                m_ActivateSceneDone = true;
            }

            // increase or decrese the intensity of the foreground image
            m_TimeFade_Done += Time.deltaTime;

            // When Fade Out is done
            if (m_TimeFade_Done > m_TimeFade_ToDo)
            {
                // Marks the scene step done even when a long frame skipped the middle third.
                if (!m_ActivateSceneDone)
                {
                    m_ActivateSceneDone = true;
                }

                Close();
            }
            else
            {
                SetFadeIntensity();
            }
        }

        void SetFadeIntensity()
        {
            float lf_Alpha = 0.0f;

            // Works in thirds: with 0.3 s, alpha is 0.5 at 0.05 s, 1 from 0.1 s to 0.2 s, and 0.5
            // again at 0.25 s.
            if (m_TimeFade_Done < m_TimeFade_ToDo / 3.0f)
            {
                lf_Alpha = m_TimeFade_Done / (m_TimeFade_ToDo / 3.0f);
            }
            else if (m_TimeFade_Done < (m_TimeFade_ToDo / 3.0f) * 2.0f)
            {
                lf_Alpha = 1.0f;

                if (!m_ActivateScene && !m_ActivateSceneDone)
                {
                    m_ActivateScene = true;
                }
            }
            else
            {
                lf_Alpha = (m_TimeFade_ToDo - m_TimeFade_Done) / (m_TimeFade_ToDo / 3.0f);

                if (!m_ActivateScene && !m_ActivateSceneDone)
                {
                    m_ActivateScene = true;
                }
            }

            // Only alpha changes; the image's set colour is kept.
            m_BG.color = new Color(m_BG.color.r, m_BG.color.g, m_BG.color.b, lf_Alpha);
        }
    }
}
