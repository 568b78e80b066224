/*
 * Swaps a parachute to its ground material, turns off its shadows, fades its alpha out over
 * m_DelayFade seconds and destroys it after the delay given to KillDelay.
 */
using System.Collections;
using UnityEngine;

public class Parachute : MonoBehaviour
{
    public Material m_ParachuteGround;

    SkinnedMeshRenderer m_Renderer;

    public float m_DelayFade = 1.0f;

    private void Awake()
    {
        m_Renderer = GetComponentInChildren<SkinnedMeshRenderer>();
    }

    public void KillDelay(float i_Time)
    {
        m_Renderer.material = m_ParachuteGround;
        m_Renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        StartCoroutine(Killin(i_Time));
        StartCoroutine(FadeOut(m_DelayFade));
    }

    IEnumerator Killin(float i_Time)
    {
        yield return new WaitForSeconds(i_Time);
        Destroy(gameObject);
    }

    IEnumerator FadeOut(float i_Time)
    {
        // The colour starts from the material's tint, so RGB are kept. Alpha equals the seconds left, so
        // with the default 1.0 it falls from about 1 to 0 over one second.
        Color color = m_Renderer.material.color;
        while (i_Time > 0.0f)
        {
            i_Time -= Time.deltaTime;
            color.a = i_Time;
            m_Renderer.material.color = color;
            yield return new WaitForEndOfFrame();
        }
    }
}
