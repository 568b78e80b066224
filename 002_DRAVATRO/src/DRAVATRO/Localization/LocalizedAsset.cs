/*
 * Localizes one target object, on Awake and again whenever LocalizationManager changes language.
 * For a material or renderer it swaps the main texture for the same-named texture in the current
 * language folder. For a Text or TextMeshPro label it sets the string for m_LocalizedID.
 * Misconfigured targets only log an error.
 */
namespace DRAVATRO.Localization
{
    using DRAVATRO;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class LocalizedAsset : MonoBehaviour
    {
        public UnityEngine.Object m_LocalizeTarget;
        public string m_LocalizedID;

        public void Awake()
        {
            this.LocalizeAsset();
        }

        /// <summary>
        /// m_LocalizedID must be non-empty even for texture targets, which match by texture name
        /// instead of by ID.
        /// </summary>
        public void LocalizeAsset()
        {
            if (this.m_LocalizeTarget == null)
            {
                Debug.LogError("ERROR: LocalizedAsset target is null On " + base.name);
            }
            else if (this.m_LocalizedID == string.Empty)
            {
                Debug.LogError("ERROR: LocalizedID target is not valid On " + base.name);
            }
            else
            {
                if (this.m_LocalizeTarget is Material)
                {
                    Material material = (Material) this.m_LocalizeTarget;
                    // A Material target is the material object itself, so every renderer sharing
                    // it sees the new texture. If no localized texture has that name, the current
                    // one is kept.
                    if (material.mainTexture != null)
                    {
                        Texture texture = (Texture) Singleton<LocalizationManager>.Instance.GetAsset(material.mainTexture.name);
                        if (texture != null)
                        {
                            material.mainTexture = texture;
                        }
                    }
                }
                else if (this.m_LocalizeTarget is MeshRenderer)
                {
                    MeshRenderer meshRenderer = (MeshRenderer) this.m_LocalizeTarget;
                    // Reading .material gives this renderer its own material instance, so the swap
                    // affects only this renderer.
                    if (meshRenderer.material.mainTexture != null)
                    {
                        Texture texture = (Texture) Singleton<LocalizationManager>.Instance.GetAsset(meshRenderer.material.mainTexture.name);
                        if (texture != null)
                        {
                            meshRenderer.material.mainTexture = texture;
                        }
                    }
                }
                else if (this.m_LocalizeTarget is Text)
                {
                    Text label = (Text) this.m_LocalizeTarget;
                    // A key with no entry gives an empty label.
                    label.text = Singleton<LocalizationManager>.Instance.GetString(this.m_LocalizedID);
                }
                else if (this.m_LocalizeTarget is TextMeshPro)
                {
                    TextMeshPro textMesh = (TextMeshPro) this.m_LocalizeTarget;
                    textMesh.text = Singleton<LocalizationManager>.Instance.GetString(this.m_LocalizedID);
                }
                else if (this.m_LocalizeTarget is TextMeshProUGUI)
                {
                    TextMeshProUGUI textMeshUGUI = (TextMeshProUGUI) this.m_LocalizeTarget;
                    textMeshUGUI.text = Singleton<LocalizationManager>.Instance.GetString(this.m_LocalizedID);
                }
                else
                {
                    Debug.LogError("ERROR: Could not localize this object type: " + this.m_LocalizeTarget.GetType() + " for this object : " + base.name);
                }
            }
        }
    }
}
