/*
 * Frames the active monsters by blending the live camera between two disabled reference cameras:
 * m_CameraMin at ratio 0 and m_CameraMax at ratio 1. While PositionIsUpdating is set, LateUpdate
 * first plays an intro move from the camera's starting spot. After that, it recomputes the ratio
 * from the monsters' positions every frame and applies position, rotation and field of view
 * together. When updating is off, the camera rests at its starting spot plus shake.
 */
using System.Collections.Generic;
using DRAVATRO;
using UnityEngine;

[ExecuteInEditMode]
public class CameraController : MonoBehaviour
{
  /// <summary>
  /// The x constants are measured on a shifted axis where a monster at the road's x scores 100.
  /// Leftward morphing starts at 35 and is full at 15, and rightward morphing starts at 75 and is
  /// full at 95. Upward morphing starts at height 15 and is full at 30.
  /// </summary>
  private const float CAMERA_MORPH_MAX_LEFT_X_POS = 15f;

  private const float CAMERA_MORPH_START_LEFT_X_POS = 35f;

  private const float CAMERA_MORPH_MAX_RIGHT_X_POS = 95f;

  private const float CAMERA_MORPH_START_RIGHT_X_POS = 75f;

  private const float CAMERA_MORPH_MAX_UPPER_Y_POS = 30f;

  private const float CAMERA_MORPH_START_UPPER_Y_POS = 15f;

  private static CameraController m_Instance;

  [SerializeField, ReadOnly]
  private bool m_PositionIsUpdating;

  [SerializeField]
  private Camera m_Camera;

  [SerializeField]
  private Transform m_Container;

  [SerializeField]
  private List<Transform> m_Targets = new List<Transform>();

  [SerializeField]
  private float m_LerpSpeed = 0.5f;

  /// <summary>
  /// Seconds the ratio must sit above its target before it starts shrinking. m_CurrentLerpDelay is
  /// the live countdown, and it is reset to this value whenever the ratio grows.
  /// </summary>
  [SerializeField]
  private float m_LerpDelay = 1;
  private float m_CurrentLerpDelay = 1;

  /// <summary>
  /// Only the transforms and fields of view of the two reference cameras are read; Awake disables
  /// both objects.
  /// </summary>
  [SerializeField]
  private Camera m_CameraMin;
  [SerializeField]
  private Camera m_CameraMax;

  [Header("Lerp setting")]
  [SerializeField, Range(0f, 1f)]
  private float m_CameraLerpRatio;
  private float m_CurrentLerpRatio;

  /// <summary>
  /// Progress advances by deltaTime divided by this value. Example: with a duration of 2, progress
  /// reaches 1 after two seconds of scaled time.
  /// </summary>
  [SerializeField]
  private float m_IntroZoomOutDuration;
  private float m_IntroZoomOutProgress;
  [SerializeField]
  private AnimationCurve m_IntroZoomOutCurve;

  private Vector3 m_IntroOriginPosition;
  private Vector3 m_IntroTargetPosition;

  private Vector3 m_MinPosition;

  public Camera CameraMain
  {
    get { return this.m_Camera; }
  }

  public GameObject CameraMin {
    get { return this.m_CameraMin.gameObject; }
  }

  public GameObject CameraMax {
    get { return this.m_CameraMax.gameObject; }
  }

  public static CameraController Instance
  {
    get { return m_Instance; }
  }

  /// <summary>
  /// World point at viewport x 0, y 0, at a depth equal to the current road's z minus the
  /// container's z; RightEdge uses viewport x 1 instead.
  /// </summary>
  public Vector3 LeftEdge
  {
    get
    {
      return m_Camera.ViewportToWorldPoint(Vector3.forward * (LevelManager.Instance.CurrentRoadPosition().z - m_Container.position.z));
    }
  }

  public Vector3 RightEdge
  {
    get
    {
      return m_Camera.ViewportToWorldPoint(new Vector3(1, 0, LevelManager.Instance.CurrentRoadPosition().z - m_Container.position.z));
    }
  }

  public float LerpSpeed
  {
    get { return this.m_LerpSpeed; }
    set { this.m_LerpSpeed = value; }
  }

  public float LerpDelay
  {
    get { return this.m_LerpDelay; }
    set { this.m_CurrentLerpDelay = this.m_LerpDelay = value; }
  }

  /// <summary>
  /// Works on a copy so that inactive targets can be dropped without touching m_Targets. It returns
  /// Vector3.zero when no target is active.
  /// </summary>
  private Vector3 AveragePosition
  {
    get
    {
      var l_Targets = new List<Transform>();
      l_Targets.AddRange(this.m_Targets);

      Vector3 l_AveragePosition = Vector3.zero;
      for (int i = l_Targets.Count - 1; i >= 0; i--)
      {
        if (!l_Targets[i].gameObject.activeSelf)
        {
          l_Targets.RemoveAt(i);
        }
        else
        {
          l_AveragePosition += l_Targets[i].position;
        }
      }

      if (l_Targets.Count == 0)
      {
        return Vector3.zero;
      }

      return l_AveragePosition / l_Targets.Count;
    }
  }

  /// <summary>
  /// Largest y gap between neighbours in list order, not between all pairs. Fewer than two targets
  /// gives 0. Example: heights 0, 10 and 4 give max(10, 6) = 10.
  /// </summary>
  private float Distance
  {
    get
    {
      if (this.m_Targets != null && this.m_Targets.Count > 1)
      {
        var l_Distance = 0f;
        for (int i = 0; i < this.m_Targets.Count - 1; i++)
        {
          var l_NewDistance = Mathf.Abs(this.m_Targets[i].position.y - this.m_Targets[i+1].position.y);
          if (l_NewDistance > l_Distance)
          {
            l_Distance = l_NewDistance;
          }
        }
        return l_Distance;
      }
      return 0f;
    }
  }

  public bool PositionIsUpdating {
    get { return m_PositionIsUpdating; }
    set { m_PositionIsUpdating = value; }
  }

  /// <summary>
  /// Setting a value below 1 replays the intro move from m_IntroOriginPosition. Setting 1 or more
  /// skips straight to ratio control.
  /// </summary>
  public float IntroZoomOutProgress {
    set
    {
      m_IntroZoomOutProgress = value;
    }
  }
  #region Mono

  private void Awake()
  {
    m_Instance = this;
    
    m_MinPosition = m_Container.position;
    m_Container.position = m_MinPosition;

    m_CameraMin.gameObject.SetActive(false);
    m_CameraMax.gameObject.SetActive(false);

    // This is captured before LateUpdate moves the camera. It is both the intro origin and the
    // resting point used while updating is off.
    m_IntroOriginPosition = m_Camera.transform.position;
    // The intro target uses the ratio as it stands now, before Start's first recalculation.
    m_IntroTargetPosition = Vector3.Lerp(m_CameraMin.transform.position, m_CameraMax.transform.position, m_CameraLerpRatio);
  }

  private void Start()
  {
    CalculateCameraLerpRatio();
    EventManager<bool>.TriggerEvent(MusicManager.BaseMessage.ActivateMenuListener.ToString(), false);
  }

  void OnDestroy()
  {
    EventManager<bool>.TriggerEvent(MusicManager.BaseMessage.ActivateMenuListener.ToString(), true);
  }

  private void LateUpdate()
  {
    if (PositionIsUpdating)
    {
      if (m_IntroZoomOutProgress < 1f)
      {
        m_IntroZoomOutProgress += Time.deltaTime / m_IntroZoomOutDuration;
        m_Camera.transform.position = Vector3.Lerp(m_IntroOriginPosition, 
          m_IntroTargetPosition, 
          m_IntroZoomOutCurve.Evaluate(m_IntroZoomOutProgress)) 
          + CameraShake.Instance.ShakeModifier;
      }
      else
      {
        CalculateCameraLerpRatio();
        SetCameraParametersAccordingToRatio(m_CameraLerpRatio);
      }
    }
    else
    {
      // Without a CameraShake the camera is left where it is.
      if (CameraShake.Exists())
      {
        m_Camera.transform.position = m_IntroOriginPosition + CameraShake.Instance.ShakeModifier;
      }
    }
  }

  private void CalculateCameraLerpRatio()
  {
    // The class also runs in the editor, so this keeps the ratio at its Inspector value outside
    // play mode.
    if (!Application.isPlaying)
    {
      return;
    }
    float l_MaxRatio = 0f;
    float l_CurrentRatio = 0;
    Vector3 l_MonsterPosition;

    // While any monster is jackpot-ready, horizontal position cannot raise the maximum and the
    // ratio cannot grow. Height still sets the floor the ratio may shrink to.
    bool l_IsOneMonsterJackpotReady = false;
    for (int i_MonsterIndex = 0; i_MonsterIndex < GameData.Instance.ActiveMonsters.Count; i_MonsterIndex++)
    {
      l_IsOneMonsterJackpotReady |= GameData.Instance.ActiveMonsters[i_MonsterIndex].MonsterStateMachine.IsJackpotReady;
    }

    for (int i_MonsterIndex = 0; i_MonsterIndex < GameData.Instance.ActiveMonsters.Count; i_MonsterIndex++)
    {
      l_MonsterPosition = GameData.Instance.ActiveMonsters[i_MonsterIndex].transform.position;
      // Example: a monster 70 units left of the road scores 30. That gives ratio (35 - 30) / 20 =
      // 0.25, and a score of 15 or less gives 1.
      float l_DistFromRoadCenter = (l_MonsterPosition.x - LevelManager.Instance.CurrentRoadPosition().x) + 100;

      float l_HeightPosition = l_MonsterPosition.y;
      if (l_DistFromRoadCenter < CAMERA_MORPH_START_LEFT_X_POS)
      {
        l_CurrentRatio = Mathf.Clamp01((CAMERA_MORPH_START_LEFT_X_POS - l_DistFromRoadCenter) /
          Mathf.Abs(CAMERA_MORPH_MAX_LEFT_X_POS - CAMERA_MORPH_START_LEFT_X_POS));

      }
      else if (l_DistFromRoadCenter > CAMERA_MORPH_START_RIGHT_X_POS
        && !l_IsOneMonsterJackpotReady)
      {
        l_CurrentRatio = Mathf.Clamp01((l_DistFromRoadCenter - CAMERA_MORPH_START_RIGHT_X_POS) /
          Mathf.Abs(CAMERA_MORPH_MAX_RIGHT_X_POS - CAMERA_MORPH_START_RIGHT_X_POS));
      }

      if (l_CurrentRatio > l_MaxRatio
        && !l_IsOneMonsterJackpotReady)
      {
        l_MaxRatio = l_CurrentRatio;
      }

      // Example: height 22.5 gives (22.5 - 15) / 15 = 0.5. The result is the largest ratio from
      // any monster on either axis.
      if (l_HeightPosition > CAMERA_MORPH_START_UPPER_Y_POS)
      {
        l_CurrentRatio = Mathf.Clamp01((l_HeightPosition - CAMERA_MORPH_START_UPPER_Y_POS) /
          Mathf.Abs(CAMERA_MORPH_MAX_UPPER_Y_POS - CAMERA_MORPH_START_UPPER_Y_POS));
        if (l_CurrentRatio > l_MaxRatio)
        {
          l_MaxRatio = l_CurrentRatio;
        }
      }
    }

    // Lerp
    if (m_CurrentLerpRatio > l_MaxRatio)
    {
      // Uses unscaled time, so slowed game time does not slow the camera. The clamp stops the
      // ratio from falling below the target.
      m_CurrentLerpDelay -= Time.unscaledDeltaTime;
      if (m_CurrentLerpDelay <= 0)
      {
        m_CurrentLerpRatio -= m_LerpSpeed * Time.unscaledDeltaTime;
        m_CurrentLerpRatio = Mathf.Clamp(m_CurrentLerpRatio, l_MaxRatio, m_CurrentLerpRatio);
      }
    }
    else if (m_CurrentLerpRatio < l_MaxRatio
        && !l_IsOneMonsterJackpotReady)
    {
      // Growing restarts the delay, so the wide view holds for LerpDelay seconds after it is no
      // longer needed. Example: with LerpSpeed 0.5, going from 0 to 1 takes two seconds.
      m_CurrentLerpDelay = m_LerpDelay;
      m_CurrentLerpRatio += m_LerpSpeed * Time.unscaledDeltaTime;
      m_CurrentLerpRatio = Mathf.Clamp(m_CurrentLerpRatio, m_CurrentLerpRatio, l_MaxRatio);
    }

    m_CameraLerpRatio = m_CurrentLerpRatio;
  }

  /// <summary>
  /// Example: ratio 0.25 with fields of view 40 and 60 gives 40 * 0.75 + 60 * 0.25 = 45.
  /// </summary>
  private void SetCameraParametersAccordingToRatio(float i_Ratio)
  {
    // Position
    m_Camera.transform.position = Vector3.Lerp(m_CameraMin.transform.position, m_CameraMax.transform.position, i_Ratio)
      + CameraShake.Instance.ShakeModifier;

    // Rotation
    m_Camera.transform.rotation = Quaternion.Slerp(m_CameraMin.transform.rotation, m_CameraMax.transform.rotation, i_Ratio);

    // FOV
    m_Camera.fieldOfView = m_CameraMin.fieldOfView * (1 - i_Ratio) + m_CameraMax.fieldOfView * i_Ratio;
  }
  #endregion
}
