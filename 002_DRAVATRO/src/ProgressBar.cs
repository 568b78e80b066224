/*
 * A fill gauge with a trailing delayed layer. SetProgress sets the main fill. Each frame, if the
 * main fill has dropped below the delayed layer, the delayed layer waits about one second and then
 * shrinks toward it; any rise snaps it up at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    // Gauges
    public Image m_StartImage;
    public Image m_FillImage;
    public Image m_FillDelayedImage;
    public Image m_EndImage;

    // timer
    private float m_DelayTimer_DONE               = 0.0f;
    private float m_DelayTimer_TODO               = 1.0f;

    // delayed update
    private float m_DelaySpeed                    = 0.2f;

    void Update()
    {
        if (m_FillDelayedImage != null)
        {
            SetDelayedGauge();
        }
    }

    public void SetProgress(float i_Progress)
    {
        // Rearms the wait only when it has already run out, so repeated drops during the wait do
        // not extend it.
        if (m_DelayTimer_DONE <= 0.0f)
        {
            m_DelayTimer_DONE  = m_DelayTimer_TODO;
        }

        m_FillImage.fillAmount = Mathf.Clamp(i_Progress, 0.0f, 1.0f);
    }

    private void SetDelayedGauge()
    {
        float fillDelayedAmount = m_FillImage.fillAmount;
        float fillDelayed       = m_FillDelayedImage.fillAmount;

        if (fillDelayedAmount < fillDelayed)
        {
            m_DelayTimer_DONE  -= Time.deltaTime;

            if (m_DelayTimer_DONE <= 0.0f)
            {
                // Shrinks at 0.2 per second: a drop from 0.8 to 0.5 finishes 1.5 seconds after the
                // wait ends.
                fillDelayed        -= m_DelaySpeed * Time.deltaTime;
                // Clamping to the main fill keeps the delayed layer from passing below it.
                fillDelayed         = Mathf.Clamp(fillDelayed, fillDelayedAmount, fillDelayed);
                m_FillDelayedImage.fillAmount = fillDelayed;
            }
        }
        else if (fillDelayedAmount > fillDelayed)
        {
            m_FillDelayedImage.fillAmount = fillDelayedAmount;
        }
    }
}
