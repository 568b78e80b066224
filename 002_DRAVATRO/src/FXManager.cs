/*
 * Hands out pooled effect objects for gameplay events and places them in the world or under a
 * parent. Every request is keyed by a prefab's name through PoolManager, so each serialized prefab
 * must be known to the pool under that same name. Most public methods only pick a prefab and pass
 * it to one of the two DisplayFX overloads: one sets a world position, the other parents the
 * effect and zeroes its local pose. The score popup works differently: it is tinted per player,
 * sized by thresholds read from ScoreManager, and placed as UI under the HUD or demo window after
 * converting a world point to screen space.
 */
using UnityEngine;
using DRAVATRO;
using TMPro;

public class FXManager : Singleton<FXManager>
{
    [Header("MONSTER ATTACK")]
    [SerializeField] private GameObject m_AttackGround1;
    [SerializeField] private GameObject m_AttackGround2;
    [SerializeField] private GameObject m_AttackGround3;

    [SerializeField] private GameObject m_AttackBuilding1;
    [SerializeField] private GameObject m_AttackBuilding2;
    [SerializeField] private GameObject m_AttackBuilding3;
    [SerializeField] private GameObject m_AttackHelico;
    [SerializeField] private GameObject m_Mutation;

    [Header("MONSTER JACKPOT")]
    [SerializeField] private GameObject[] m_JackpotChars;
    [SerializeField] private GameObject[] m_JackpotWorlds;

    [Header("BUILDING")]
    [SerializeField] private GameObject m_BuildingTileDamage;
    [SerializeField] private GameObject m_BuildingTileDestroy;
    [SerializeField] private GameObject m_BuildingLineDestroyed;
    [SerializeField] private GameObject m_BuildingDestroyed;
    [SerializeField] private GameObject m_BuildingDebris;

    [Header("CRISPR")]
	[SerializeField] private GameObject m_CrisprExplode;
    [SerializeField] private GameObject m_CrisprTrail;
    [SerializeField] private GameObject m_CrisprAbsorbed;
    [SerializeField] private GameObject m_MonsterJump;
    [SerializeField] private GameObject m_NeonSignDestroyed;
    [SerializeField] private GameObject m_NeonElectrocutePlayer;
    [SerializeField] private GameObject m_AttackAnticipation;
    [SerializeField] private GameObject m_MuzzleFlashHuman;
    [SerializeField] private GameObject m_MuzzleFlashVehicule;
    [SerializeField] private GameObject m_Score;
    [SerializeField] private GameObject m_BalloonFX;
    [SerializeField] private GameObject m_RedLadyFX;
    [SerializeField] private GameObject m_TicketCollectedFX;

    /// <summary>
    /// Player tints for score popups, chosen by GetMonsterColor from the scoring player's ID.
    /// </summary>
    private static readonly Color GEORGE_BLUE = new Color32(0, 219, 246, 255);
    private static readonly Color RALPH_RED = new Color32(193, 6, 32, 255);
    private static readonly Color LIZZIE_YELLOW = new Color32(255, 229, 133, 255);

    /// <summary>
    /// Popup font sizes picked by GetScoreFontSize, from the lowest score tier to the highest.
    /// </summary>
    private const int SMALL_FONT = 24;
    private const int MEDIUM_FONT = 32;
    private const int BIG_FONT = 40;

    /// <summary>
    /// Fetches a pooled instance by prefab name and moves it to a world position; the result may be
    /// null, and MoveFX skips null, so callers must check before using it.
    /// </summary>
    public GameObject DisplayFX(GameObject i_FX, Vector3 i_Pos)
    {
        GameObject l_FX = PoolManager.Instance.GetObjectForType(i_FX.name);

        MoveFX(l_FX, i_Pos);

        return l_FX;
    }

    /// <summary>
    /// Parents the pooled instance and resets its local position and rotation, so the effect
    /// follows the parent exactly; scale is left as the pool returned it.
    /// </summary>
    public GameObject DisplayFX(GameObject i_FX, Transform i_Parent)
    {
        GameObject l_FX = PoolManager.Instance.GetObjectForType(i_FX.name);

        if (l_FX != null)
        {
            l_FX.transform.SetParent(i_Parent);
            l_FX.transform.localPosition = Vector3.zero;
            l_FX.transform.localEulerAngles = Vector3.zero;
        }
        else
        {
            Debug.LogError("FX Error: " + i_FX.name + " is not in the pool!");
        }

        return l_FX;
    }

    private void MoveFX(GameObject i_FX, Vector3 i_Pos)
    {
        if (i_FX != null)
            i_FX.transform.position = i_Pos;
    }

    /// <summary>
    /// Levels 0, 1 and 2 pick the matching ground effect; any other level, negative or above 2,
    /// falls back to the first one.
    /// </summary>
    public GameObject DisplayGroundAttackFX(int i_Level, Vector3 i_Pos)
    {
        GameObject l_FX;

        switch (i_Level)
        {
            case 0:
                l_FX = m_AttackGround1;
                break;
            case 1:
                l_FX = m_AttackGround2;
                break;
            case 2:
                l_FX = m_AttackGround3;
                break;
            default:
                l_FX = m_AttackGround1;
                break;
        }

        return DisplayFX(l_FX, i_Pos);
    }

    /// <summary>
    /// Picks the effect by level the same way as ground attacks, then sets up its debris from what
    /// was hit before placing it.
    /// </summary>
    public GameObject DisplayBuildingAttackFX(int i_Level, Vector3 i_Pos, Building.SurfaceType i_WallType, Building.BlockSurface i_BlockContentType)
    {
        GameObject l_FX = null;

        switch (i_Level)
        {
            case 0:
                l_FX = m_AttackBuilding1;
                break;
            case 1:
                l_FX = m_AttackBuilding2;
                break;
            case 2:
                l_FX = m_AttackBuilding3;
                break;
            default:
                l_FX = m_AttackBuilding1;
                break;
        }

        GameObject l_NewFX = PoolManager.Instance.GetObjectForType(l_FX.name);

        FxAttack l_FxAttack = l_NewFX != null ? l_NewFX.GetComponent<FxAttack>() : null;

        if (l_NewFX != null)
        {
            // Glass debris is on only when the struck block's surface is a window; wall debris
            // always follows the wall surface type.
            l_FxAttack.SetGlassDebris(i_BlockContentType == Building.BlockSurface.window);
            l_FxAttack.SetWallDebris(i_WallType);
        }

        MoveFX(l_NewFX, i_Pos);

        return l_NewFX;
    }
    /// <summary>
    /// Scores of zero or below show nothing and return null, so callers must handle a null popup.
    /// </summary>
    public GameObject DisplayScoreFX(float i_score, ID i_Source, Vector3 i_Pos)
    {
        if(i_score <= 0)
        {
            return null;
        }

        GameObject l_FX = PoolManager.Instance.GetObjectForType(m_Score.name);
        TextMeshProUGUI text = l_FX.GetComponentInChildren<TextMeshProUGUI>();
        text.color = GetMonsterColor(i_Source);
        // The custom format rounds to a whole number with no group separators, e.g. 1250.6 shows
        // as "$ 1251".
        text.text = "$ " + i_score.ToString("##############");
        text.fontSize = GetScoreFontSize(i_score);
        // The popup is parented to the HUD window, or the demo-mode window when there is no HUD;
        // if neither exists it keeps whatever parent it had.
        BaseWindow l_Window = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow);
        if (l_Window != null)
        {
            l_FX.transform.SetParent(l_Window.transform);
        }
        else
        {
            l_Window = WindowManager.Instance.GetWindow(WindowID.ID.DemoModeWindow);
            if (l_Window != null)
            {
                l_FX.transform.SetParent(l_Window.transform);
            }
        }

        // WorldToScreenPoint gives pixels from the bottom-left corner; subtracting half the
        // camera's pixel size measures from the screen centre, e.g. on a 1920x1080 camera the
        // point (960, 540) becomes (0, 0). Depth is kept unchanged.
        Vector3 l_ScreenPos = CameraController.Instance.CameraMain.WorldToScreenPoint(i_Pos);
        l_ScreenPos = new Vector3(l_ScreenPos.x - CameraController.Instance.CameraMain.pixelWidth / 2f, l_ScreenPos.y - CameraController.Instance.CameraMain.pixelHeight / 2f, l_ScreenPos.z);
        l_FX.transform.localPosition = l_ScreenPos;
        return l_FX;
    }

    /// <summary>
    /// IDs One, Two and Three map to yellow, blue and red; any other ID logs a warning and returns
    /// a default-constructed colour.
    /// </summary>
    private Color32 GetMonsterColor(ID i_Monster)
    {
        Color32 l_Color = new Color32();

        switch (i_Monster)
        {
             case ID.One:
                l_Color = LIZZIE_YELLOW;
                break;
            case ID.Two:
                l_Color = GEORGE_BLUE;
                break;
            case ID.Three:
                l_Color = RALPH_RED;
                break;
            default:
                l_Color = new Color32();
                Debug.LogWarning("Send an ID that doesn't correspond to a player");
                break;
        } 
        return l_Color;
    }

    /// <summary>
    /// The building threshold is tested first, so a score meeting both thresholds gets BIG_FONT; a
    /// score meeting only the tank threshold gets MEDIUM_FONT, and anything below both gets
    /// SMALL_FONT.
    /// </summary>
    private int GetScoreFontSize(float i_Score)
    {
        if (i_Score >= ScoreManager.Instance.m_ScoreData.m_BuildingDestroy)
            return BIG_FONT;
        else if (i_Score >= ScoreManager.Instance.m_ScoreData.m_TankDestroy)
            return MEDIUM_FONT;
        else
            return SMALL_FONT;
    }
    /// <summary>
    /// Sets the anticipation effect's duration and scale, then attaches it at the source's local
    /// origin so it moves with the attacker.
    /// </summary>
    public GameObject DisplayAttackAnticipationFX(GameObject i_Source, float i_AttackDelay, float i_Scale)
    {
        var l_FxAnticipation = PoolManager.Instance.GetObjectForType(m_AttackAnticipation.name);

        FxAnticipation anticipationDelay = l_FxAnticipation.GetComponent<FxAnticipation>();
        anticipationDelay.SetAnticipationDuration(i_AttackDelay);
        anticipationDelay.SetAnticipationScale(i_Scale);
        l_FxAnticipation.transform.SetParent(i_Source.transform);
        l_FxAnticipation.transform.localPosition = default(Vector3);

        return l_FxAnticipation;
    }

    /// <summary>
    /// Plays the explosion at the source and returns the trail, which is given the target and the
    /// absorbed-effect prefab to use when it arrives.
    /// </summary>
    public GameObject DisplayCrisprFX(GameObject i_Source, Transform i_Target)
    {
        DisplayFX(m_CrisprExplode, i_Source.transform.position);
        GameObject l_FX = DisplayFX(m_CrisprTrail, i_Source.transform.position);
        if (l_FX != null)
        {
            FxCrispTrail crisprTrail =  l_FX.GetComponent<FxCrispTrail>();
            crisprTrail.SetCrispTrail(i_Target, m_CrisprAbsorbed);
        }
        return l_FX;
    }

    public GameObject DisplayHelicopterAttackFX(Vector3 i_Pos)
    {
        return DisplayFX(m_AttackHelico, i_Pos);
    }

    public GameObject DisplayMutationFX(Vector3 i_Pos)
    {
        return DisplayFX(m_Mutation, i_Pos);
    }

    public GameObject DisplayBuildingTileDamageFX(Vector3 i_Pos)
    {
        return DisplayFX(m_BuildingTileDamage, i_Pos);
    }

    public GameObject DisplayBuildingTileDestroyedFX(Vector3 i_Pos)
    {
        return DisplayFX(m_BuildingTileDestroy, i_Pos);
    }

    public GameObject DisplayBuildingLineDestroyedFX(Vector3 i_Pos)
    {
        return DisplayFX(m_BuildingLineDestroyed, i_Pos);
    }

    public GameObject DisplayBuildingDestroyedFX(Vector3 i_Pos)
    {
        return DisplayFX(m_BuildingDestroyed, i_Pos);
    }

    public GameObject DisplayBuildingDebris(Vector3 i_Pos)
    {
        return DisplayFX(m_BuildingDebris, i_Pos);
    }

    public GameObject DisplayMonsterJumpFX(Vector3 i_Pos)
    {
        return DisplayFX(m_MonsterJump, i_Pos);
    }

    public GameObject DisplayNeonDestroyedFX(Vector3 i_Pos)
    {
        return DisplayFX(m_NeonSignDestroyed, i_Pos);
    }

    public GameObject DisplayBalloonFX(Vector3 i_Pos)
    {
        return DisplayFX(m_BalloonFX, i_Pos);
    }

    /// <summary>
    /// The instance is not positioned or parented here, so the caller must place it.
    /// </summary>
    public GameObject DisplayNeonElectrocutePlayerFX()
    {
        return PoolManager.Instance.GetObjectForType(m_NeonElectrocutePlayer.name);
    }

    /// <summary>
    /// Attaches the per-monster jackpot effect to the monster's thorax transform, so it follows the
    /// body.
    /// </summary>
    public GameObject DisplayJackpotCharFX(Monster i_Monster)
    {
        return DisplayFX(m_JackpotChars[(int)i_Monster.m_MonsterID], i_Monster.MonsterStateMachine.Thorax);
    }

    /// <summary>
    /// Plays the per-monster jackpot effect once at the monster's current world position; it does
    /// not follow the monster afterwards.
    /// </summary>
    public GameObject DisplayJackpotWorldFX(Monster i_Monster)
    {
        return DisplayFX(m_JackpotWorlds[(int)i_Monster.m_MonsterID], i_Monster.transform.position);
    }

    public GameObject DisplayRedLadyFX(Transform i_Lady)
    {
        return DisplayFX(m_RedLadyFX, i_Lady);
    }

    public GameObject DisplayTicketCollected(Vector3 i_Pos)
    {
        return DisplayFX(m_TicketCollectedFX, i_Pos);
    }

    /// <summary>
    /// Vehicles use their own muzzle flash; every other shooter uses the human one.
    /// </summary>
    public GameObject DisplayMuzzleFlash(Vector3 i_Pos, bool i_IsVehicule)
    {
        return DisplayFX(i_IsVehicule ? m_MuzzleFlashVehicule : m_MuzzleFlashHuman, i_Pos);
    }
}
