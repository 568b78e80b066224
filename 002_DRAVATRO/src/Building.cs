/*
 * Builds and runs a destructible building made of a grid of blocks indexed [column, row], where
 * row 0 is the top floor. Awake creates the empty block grid; InitializeTemplate then dresses it
 * from a matching or threat-picked template, or at random, and adds the base, front and roof
 * props. InitializeWindows fills the blocks with enemies, power-ups and signs. Attacks damage
 * blocks directly or through a splash pattern, and every hit restarts one coroutine that removes
 * fully dead rows from the bottom up. When the last row goes, Kill tears the building down with
 * effects and debris.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Event;
using GarleRex;
using UnityEngine;


public class Building : Destructible
{
    /// <summary>
    /// Seconds the building stays active after Kill before it is hidden.
    /// </summary>
    private const float BUILDING_KILL_DELAY = 0.5f;
    private const float MAXIMUM_BUILDING_JUMP_DISTANCE = 16f;
    /// <summary>
    /// One shared wait object, reused for every pause between two collapsing rows.
    /// </summary>
    private static readonly YieldInstruction DELAY_BETWEEN_ROW_DESTRUCTION = new WaitForSeconds(0.3f);

    [SerializeField]
    private GameObject m_BuildingBlockPrefab;

    [SerializeField]
    private int m_Width;

    [SerializeField]
    private int m_Height;

    [SerializeField]
    private GameObject m_BuildingBase;

    public BuildingTemplate m_BuildingTemplate;

    public GameObject m_TutorialPanels;


    /// <summary>
    /// Null means the layout was made at random, and enemies and power-ups are spread by threat
    /// ratios instead of template contents.
    /// </summary>
    private BuildingTemplate m_CurrentTemplate = null;
    private SurfaceType m_SurfaceType;
    private int m_ColorType;
    private float m_BlockSize;
    private BoxCollider m_BoxCollider;
    private BuildingBlock[,] m_BlockGrid;
    /// <summary>
    /// Local z of the base pieces, in front of the block faces.
    /// </summary>
    private float m_FrontZ = -3.3f;
    private Road m_CurrentRoad;
    private bool m_HasHelicopter;
    private int m_InitialHeight;

    /// <summary>
    /// Holds the running row check so that a new hit can stop it and start a fresh pass.
    /// </summary>
    private Coroutine m_CheckDestructionCoroutine;

    #region Enums

    public enum BlockContent
    {
        empty = 0,
        mutagen = 1,
        shooter = 2,
        neonSign = 3,
        lady = 4,
        ticket = 5,
        civilian = 6,
    }

    public enum BlockSurface
    {
        wall = 0,
        window = 1,
        balcony = 2,
        ladder = 3,
        balcony_window = 4,
        ladder_window = 5,
        window_Open = 6,
        special_Window = 7,
    }

    public enum FrontContent
    {
        None = 0,
        Theater = 1,
        Clock = 2,
        GarnoTro = 3,
    }
    /// <summary>
    /// None is 3, not 0, so the default value of this enum is Tutorial_A.
    /// </summary>
    public enum RoofContent
    {
        Tutorial_A = 0,
        Tutorial_B = 1,
        Tutorial_C = 2,
        None = 3,
        Tutorial_Bonus = 4,
    }
    public enum SurfaceType {
        concrete_A = 0,
        brick = 1,
        concrete_B = 2,
    }
    #endregion //Enums
    #region Properties
    public GameObject BuildingBase { get { return m_BuildingBase; } set { m_BuildingBase = value; } }
    public float BlockSize { get { return m_BlockSize; } }
    public int Width { get { return m_Width; } }
    public int Height { get { return m_Height; } }
    public Vector3 Size { get { return m_BoxCollider.size; } }
    /// <summary>
    /// Height of the top-left block's collider times its y scale, multiplied by one more than the
    /// row count; e.g. a collider height of 1, a scale of 2 and 5 rows give 12. It needs at least
    /// one row in the grid.
    /// </summary>
    public float BuildingTop
    {
        get
        {
            BuildingBlock topLeftBlock = m_BlockGrid[0, 0];

            float blockHeight = topLeftBlock.Collider.size.y * topLeftBlock.gameObject.transform.localScale.y;
            return blockHeight * (m_Height + 1);
        }
    }
    private int NumberBlocks { get { return m_BlockGrid.Length; } }
    public BoxCollider Collider { get { return m_BoxCollider; } }
    public bool HasHelicopter { get { return m_HasHelicopter; } set { m_HasHelicopter = value; } }
    #endregion //Properties
    #region Events
    public event Action LineDestroyed;
    #endregion //Events

    protected override void Awake()
    {
        base.Awake();

        m_BoxCollider = GetComponent<BoxCollider>();
        m_BlockSize = GameSettings.Instance.m_BuildingBlockSize;
        m_InitialHeight = m_Height;
        // The grid must exist before InitializeTemplate or InitializeWindows runs, because both
        // index it directly.
        InitializeBlocks();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnUpdate()
    {
    }

    public void InitializeWindows()
    {
        AITarget = DRAVATRO.Singleton<AIManager>.Instance.AddTarget(gameObject, global::AITarget.TargetType.Building);

        if (m_CurrentTemplate == null)
        {
            // Enemies are picked first, then power-ups are picked from the blocks that are still
            // reported free afterwards.
            InitializeWindowsEnemy();
            InitializeWindowsPowerUp();
        }
        else // Building Template Prefab
        {
            // Contents
            for (int rowIdx = 0; rowIdx < m_CurrentTemplate.m_BlockGridInfo.Row.Count; ++rowIdx)
            {
                var currentRow = m_CurrentTemplate.m_BlockGridInfo.Row[rowIdx];
                for (int colIdx = 0; colIdx < currentRow.Block.Count; ++colIdx)
                {
                    // Template rows map to grid rows and template blocks to columns, so the
                    // template must not be larger than the grid.
                    var currentBlock = m_BlockGrid[colIdx, rowIdx];

                    switch (currentRow.Block[colIdx].Content)
                    {
                        case BlockContent.mutagen: // Pick-up power
                            {
                                currentBlock.SpawnPowerUp();
                            } break;
                        case BlockContent.shooter: // Glass-Shooter
                            {
                                currentBlock.SpawnEnemy();
                            } break;
                        case BlockContent.neonSign: // NeonSign
                            {
                                // The flag is true only for the left half of the row; with 5
                                // columns, Count / 2 is 2 in integer division, so only columns 0
                                // and 1 pass.
                                currentBlock.SpawnNeonSign(colIdx + 1 <= currentRow.Block.Count / 2);
                            } break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    public void InitializeWindowsEnemy()
    {
        float enemyRatio = ThreatManager.Instance.CurrentThreatLevel.m_WindowEnemyRatio;
        // Floors the product; e.g. a ratio of 0.15 on a 4x6 grid gives 3.6, so 3 enemies.
        int numberEnemies = Mathf.FloorToInt(enemyRatio * NumberBlocks);
        List<BuildingBlock> blocksWithEnemies = PickRandomFreeBlocks(numberEnemies);
        foreach (BuildingBlock enemyBlock in blocksWithEnemies)
        {
            enemyBlock.SpawnEnemy();
        }
    }

    public void InitializeWindowsPowerUp()
    {
        float powerUpRatio = ThreatManager.Instance.CurrentThreatLevel.m_WindowPowerRatio;
        int numberPowerUps = Mathf.FloorToInt(powerUpRatio * NumberBlocks);
        List<BuildingBlock> blocksWithPowerUps = PickRandomFreeBlocks(numberPowerUps);
        foreach (BuildingBlock powerBlock in blocksWithPowerUps)
        {
            powerBlock.SpawnPowerUp();
        }
    }
    public override void Damage(float i_Damage, GameObject i_Source = null, bool i_DirectDamage = false)
    {
        if (!Dead)
        {
            // Applies the full damage to every block on the grid, not only to the struck one.
            m_BlockGrid.ForEach((block, x, y, damage) => block.Damage(damage), i_Damage);
        }

        if (gameObject.activeSelf)
        {
            // The row check runs even when the building is already dead, as long as its object is
            // still active.
            StartCheckDestruction(i_Source);
        }
    }

    public override void OnHit(MonsterAttackState i_Attacker, bool i_DirectDamage = false)
    {
        // Deals no block damage itself; it only schedules a row check, since block damage comes
        // through SplashDamage.
        Damage(i_Attacker.Attacker);
    }

    public void Damage(GameObject i_Attacker)
    {
        StartCheckDestruction(i_Attacker);
    }

    public bool CanClimbBuilding(MonsterStateMachine.ClimbSide i_Side)
    {
        bool canClimb = true;

        float distance;
        Building building;
        m_CurrentRoad.GetDistanceFromNeighborBuilding(this, i_Side, out building, out distance);

        // Climbing is refused only when a living neighbour stands within 1 unit on that side.
        if (distance <= 1.0f && !building.Dead)
        {
            canClimb = false;
        }

        return canClimb;
    }

    public Building GetBuildingJumpTarget(bool i_IsLeftEdge)
    {
        return GetBuildingJumpTarget((i_IsLeftEdge ? MonsterStateMachine.ClimbSide.left : MonsterStateMachine.ClimbSide.right));
    }

    public Building GetBuildingJumpTarget(MonsterStateMachine.ClimbSide i_Side)
    {
        float distance;
        Building nextBuilding;
        m_CurrentRoad.GetDistanceFromNeighborBuilding(this, i_Side, out nextBuilding, out distance);

        // Returns no target when there is no neighbour, when it is dead, or when it is farther
        // than 16 units away.
        return (nextBuilding == null || nextBuilding.Dead || distance > MAXIMUM_BUILDING_JUMP_DISTANCE ? null : nextBuilding);
    }

    public void Kill(GameObject i_Source = null)
    {
        m_BlockGrid.ForEach(RemoveBlock);
        // Leaves a grid with zero rows, so any later code that indexes a block will find none.
        m_BlockGrid = new BuildingBlock[m_Width, 0];
        m_Health = 0.0f;
        Die(i_Source, false);
        GetComponent<Collider>().enabled = false;
        // Both effects are placed at ground height under the building, not at its current rows.
        FXManager.Instance.DisplayBuildingDestroyedFX(new Vector3(transform.position.x, 0 , transform.position.z));
        FXManager.Instance.DisplayBuildingDebris(new Vector3(transform.position.x, 0, transform.position.z));
        LevelManager.Instance.SpawnBuildingDebris(this);
        StartCoroutine(UnactivateBuilding());
    }

    private IEnumerator UnactivateBuilding() {
        yield return new WaitForSeconds(BUILDING_KILL_DELAY);
        gameObject.SetActive(false);
    }

    public override void Restore()
    {
        if (m_BlockGrid != null)
        {
            m_BlockGrid.ForEach(RemoveBlock);
        }
        // Rebuilding the grid is deferred by the smallest possible delay instead of being done at
        // once; InitializeBlocks restores the full height in the same step.
        this.Invoke(InitializeBlocks, float.Epsilon);
        base.Restore();
    }
    private void InitializeBlocks()
    {
        m_Height = m_InitialHeight;
        GameSettings gameSettings = FindObjectOfType<GameSettings>();

        m_BlockGrid = new BuildingBlock[m_Width, m_Height];

        for (int x = 0; x < m_Width; x++)
        {
            for (int y = 0; y < m_Height; y++)
            {
                var buildingBlock = Instantiate(m_BuildingBlockPrefab, transform).GetComponent<BuildingBlock>();
                // Columns are centred on the building and rows go downward; with width 4, x=0 sits
                // at -1.5 blocks and x=3 at +1.5. With height 6, y=0 is at 6 blocks plus 5 and y=5
                // at 1 block plus 5.
                buildingBlock.transform.localPosition = new Vector3((x - (m_Width - 1) / 2.0f) * gameSettings.m_BuildingBlockSize, (m_Height - y) * gameSettings.m_BuildingBlockSize + 5);

                m_BlockGrid[x, y] = buildingBlock;
            }
        }
    }

    public void InitializeTemplate(int i_DistanceFromActive)
    {
        BuildingTemplate.BlockInfoGrid blockInfoGrid = null;
        m_CurrentRoad = gameObject.GetComponentInParent<Road>();

        // The inspector template is used only when its size matches this building exactly;
        // otherwise one is requested by size and difficulty.
        if (m_BuildingTemplate != null && m_BuildingTemplate.Height == Height && m_BuildingTemplate.Width == Width)
        {
            blockInfoGrid = m_BuildingTemplate.BlockInfoList;
            m_CurrentTemplate = m_BuildingTemplate;
        }
        else
        {
            // Difficulty rises with distance from the active building; threat 2 at distance 3
            // gives 3.5, which RoundToInt turns into 4, while distance 1 gives 2.5, which rounds
            // to the even value 2.
            int index = Mathf.RoundToInt(ThreatManager.Instance.CurrentThreatIndex + i_DistanceFromActive * 0.5f);
            m_CurrentTemplate = BuildingTemplateManager.Instance.GetBuildingTemplate(Width, Height, index);
            if (m_CurrentTemplate != null)
            {
                blockInfoGrid = m_CurrentTemplate.BlockInfoList;
            }
        }

        if (m_CurrentTemplate == null)
        {
            // The integer Range excludes its upper bound, so any of the three surface types can be
            // drawn.
            m_SurfaceType = (SurfaceType)UnityEngine.Random.Range(0, Enum.GetValues(typeof(SurfaceType)).Length);
            foreach (var block in m_BlockGrid)
            {
                block.SetSurface(BlockSurface.wall, m_SurfaceType);
            }
        }
        else
        {
            m_SurfaceType = m_CurrentTemplate.m_SurfaceType;
            for (int currrentRow = 0; currrentRow < m_CurrentTemplate.m_BlockGridInfo.Row.Count; ++currrentRow)
            {
                for (int currentCol = 0; currentCol < m_CurrentTemplate.m_BlockGridInfo.Row[currrentRow].Block.Count; ++currentCol)
                {
                    m_BlockGrid[currentCol, currrentRow].SetSurface(m_CurrentTemplate.m_BlockGridInfo.Row[currrentRow].Block[currentCol].Surface, m_SurfaceType);
                }
            }
        }
        // The colour is drawn only after the surface type is known, because it is picked per
        // surface type.
        m_ColorType = BuildingBlockManager.Instance.GetColorRandom(m_SurfaceType);

        BlockContent blockAtXY = BlockContent.empty;
        // The styles are drawn once, so every block and base piece of this building shares the
        // same edge look.
        var baseStyle = UnityEngine.Random.Range(0, BuildingBlockManager.Instance.m_BaseEdge.Length);
        var topLineStyle = UnityEngine.Random.Range(0, BuildingBlockManager.Instance.m_TopEdgeList.Count);
        var sideStyle = UnityEngine.Random.Range(0, BuildingBlockManager.Instance.m_SideEdge.Length);
        for (int x = 0; x < m_Width; x++)
        {
            for (int y = 0; y < m_Height; y++)
            {
                bool isLeftEdge = x == 0;
                bool isTopEdge = y == 0;
                bool isRightEdge = (x == m_Width - 1);
                bool useBalconyHorizontal = false;

                // True only for odd widths; width 5 gives 2.5 against 2, so column 2 gets the
                // horizontal balcony, while width 4 gives 2 against 2, so no column does.
                if (m_Width * 0.5f != Mathf.RoundToInt(m_Width * 0.5f))
                {
                    useBalconyHorizontal = (x == (Mathf.FloorToInt(m_Width * 0.5f)));
                }

                if (m_CurrentTemplate != null)
                {
                    // Without a template, blockAtXY stays empty for every block.
                    blockAtXY = m_CurrentTemplate.m_BlockGridInfo.Row[y].Block[x].Content;
                }

                m_BlockGrid[x, y].CreateBlock(isLeftEdge, isTopEdge, isRightEdge, useBalconyHorizontal, this, topLineStyle, sideStyle, blockAtXY, m_ColorType);
            }
        }
        // The base must be set after the surface type and colour are chosen, because its material
        // depends on both.
        SetBuildingBase(baseStyle, m_CurrentTemplate);
        if (m_CurrentTemplate != null)
        {
            SetRoofContent(m_CurrentTemplate.m_RoofContent);
        }
    }

    public List<BuildingBlock> GetAllFreeBlocks(bool i_OnlyOpenWindow = false)
    {
        List<BuildingBlock> blockList =
            Enumerable.ToList(Enumerable.Cast<BuildingBlock>(m_BlockGrid));
        List<BuildingBlock> freeBlocksList =
                    Enumerable.ToList(blockList.Where(block => (!block.IsOccupied && (!i_OnlyOpenWindow || block.BlockSurface == Building.BlockSurface.window_Open)
                                                                                  && (block.Health == block.MaxHealth))));
        return freeBlocksList;
    }

    private List<BuildingBlock> PickRandomFreeBlocks(int i_NumberRequired, bool i_OnlyOpenWindow = false)
    {
        List<BuildingBlock> freeBlocksList = GetAllFreeBlocks(i_OnlyOpenWindow);
        // When the request meets or exceeds the supply, every free block is returned in grid order
        // without shuffling.
        if (i_NumberRequired >= freeBlocksList.Count)
        {
            return freeBlocksList;
        }

        freeBlocksList.Shuffle();
        return freeBlocksList.Take(i_NumberRequired).ToList();
    }

    private void StartCheckDestruction(GameObject i_Attacker)
    {
        if (m_CheckDestructionCoroutine != null)
        {
            // Only one pass may run at a time; stopping a pass between rows is harmless, because
            // the new pass rescans every row.
            StopCoroutine(m_CheckDestructionCoroutine);
        }

        m_CheckDestructionCoroutine = StartCoroutine(CheckDestruction(i_Attacker));
    }

    private IEnumerator CheckDestruction(GameObject i_Attacker)
    {
        // Waiting until the end of the frame lets every hit made in that frame land before rows
        // are checked.
        yield return new WaitForEndOfFrame();

        // The scan goes from the bottom floor upward; removing row y moves only the rows below it,
        // so rows still to be scanned keep their indices.
        for (int y = m_Height - 1; y >= 0; y--)
        {
            bool rowDestroyed = true;
            for (int x = 0; x < m_Width; x++)
            {
                var buildingBlock = m_BlockGrid[x, y];
                if (!buildingBlock.Dead)
                {
                    rowDestroyed = false;
                    break;
                }
            }

            if (!rowDestroyed)
            {
                continue;
            }

            RemoveRow(y, i_Attacker);

            // Spaces out the collapse so that several dead floors fall one after another.
            yield return DELAY_BETWEEN_ROW_DESTRUCTION;
        }

        m_CheckDestructionCoroutine = null;
    }

    private void RemoveRow(int i_Row, GameObject i_Attacker)
    {
        // Builds a grid one row shorter; e.g. removing row 2 of 4 keeps rows 0 and 1 in place and
        // moves row 3 to index 2.
        BuildingBlock[,] oldGrid = new BuildingBlock[m_Width, m_Height - 1];

        int k = 0;
        for (int y = 0; y < m_Height; ++y)
        {
            if (y != i_Row)
            {
                for (int x = 0; x < m_Width; ++x)
                {
                    oldGrid[x, k] = m_BlockGrid[x, y];
                }
                k++;
            }
            else
            {
                for (int x = 0; x < m_Width; ++x)
                {
                    RemoveBlock(m_BlockGrid[x, y]);
                    if (y < m_Height - 1)
                    {
                        // The block below the removed row, which has the larger y, is told that it
                        // will receive the rows above.
                        m_BlockGrid[x, y + 1].WillReceiveBlock();
                    }
                }

                AudioManager.Instance.Play(AudioID_Global.building_floor_collapse, m_BlockGrid[0, y].gameObject);
            }
        }

        m_BlockGrid = oldGrid;

        m_Height--;

        // Losing the last row kills the building; otherwise listeners are told that a floor was
        // destroyed.
        if (m_Height <= 0)
        {
            Kill(i_Attacker);
        }
        else
        {
            LineDestroyed.Call();
        }
    }

    private void RemoveBlock(BuildingBlock i_Block)
    {
        i_Block.RemovedFromBuilding();
        Destroy(i_Block.gameObject);
    }

    public void SplashDamage(BuildingBlock i_DamageOrigin, MonsterAttackState i_Attacker)
    {
        // The splash pattern is laid out around the grid position of the struck block.
        ArrayUtil.Index2 gridIndex = m_BlockGrid.FindIndex2(i_DamageOrigin);

        int heightDamage = i_Attacker.SplashHeight;
        int widthDamage = i_Attacker.SplashWidth;

        for (int y = -heightDamage; y <= heightDamage; ++y)
        {
            // The splash grid needs 2 * SplashHeight + 1 rows, because y runs from -SplashHeight
            // to +SplashHeight.
            MonsterStatsData.SplashRow splashRow = i_Attacker.SplashGrid.Row[y + heightDamage];
            for (int x = 0; x <= widthDamage; ++x)
            {
                int tempY = gridIndex.Y + y;
                // The splash spreads toward increasing x when the attacker is on the left side and
                // toward decreasing x otherwise; column 0 is the struck column.
                int tempX = gridIndex.X + x * (i_Attacker.IsLeftSide ? 1 : -1);

                // Each cell's fraction scales the attack damage; e.g. 0.5 with a DamageValue of 40
                // deals 20. Cells off the grid or with no damage are skipped.
                float percentDamage = splashRow.Block[x] * i_Attacker.DamageValue;
                if (tempY >= 0 && tempY < m_Height && tempX >= 0 && tempX < m_Width && percentDamage > 0f)
                {
                    // Only the struck block itself counts as direct damage.
                    bool bDirectDamage = (x == 0) && (y == 0);
                    m_BlockGrid[tempX, tempY].OnHit(percentDamage, i_Attacker.Attacker, bDirectDamage);
                }
            }
        }

        StartCheckDestruction(i_Attacker.Attacker);
    }

    public BuildingBlock GetNearestBlock(Vector3 i_Pos)
    {
        BuildingBlock candidateBlock = null;
        BuildingBlock tempBlock = null;
        float tempDistance = 0;
        float candidateDistance = float.PositiveInfinity;

        for (int x = 0; x < m_Width; x++)
        {
            for (int y = 0; y < m_Height; y++)
            {
                tempBlock = m_BlockGrid[x, y];
                // Distance is Manhattan in x and y only, and z is ignored; on ties the first block
                // found is kept because the comparison is strict, and an empty grid returns null.
                tempDistance = Mathf.Abs(tempBlock.transform.position.x - i_Pos.x) + Mathf.Abs(tempBlock.transform.position.y - i_Pos.y);

                if (tempDistance < candidateDistance)
                {
                    candidateDistance = tempDistance;
                    candidateBlock = tempBlock;
                }
            }
        }

        return candidateBlock;
    }

    public void SetBuildingBase(int i_BaseStyle, BuildingTemplate i_Template)
    {
        bool isLeftEdge = false;
        bool isRightEdge = false;
        bool useBalconyHorizontal = false;

        float xOffset = 0f;

        for (int x = 0; x < m_Width; x++)
        {
            isLeftEdge = (x == 0);
            isRightEdge = (x == m_Width - 1);
            useBalconyHorizontal = false;

            if (m_Width * 0.5f != Mathf.RoundToInt(m_Width * 0.5f))
            {
                useBalconyHorizontal = (x == (Mathf.FloorToInt(m_Width * 0.5f)));
            }

            GameObject edgeBase = BuildingBlockManager.Instance.GetBlockEstetic(m_SurfaceType, isLeftEdge, isRightEdge, useBalconyHorizontal, false, i_BaseStyle);
            edgeBase.transform.SetParent(transform);
            edgeBase.transform.localEulerAngles = new Vector3(0, 90, 0);

            // The right-edge piece is mirrored on its local z and shifted by one extra block, so
            // it closes the right side.
            if (isRightEdge)
            {
                edgeBase.transform.localScale = new Vector3(1, 1, -1);
                xOffset += m_BlockSize;
            }

            // With width 3 and block size 2, columns 0, 1 and 2 land at x = -3, -1 and 3, the last
            // one including the one-block shift.
            edgeBase.transform.localPosition = new Vector3((x - (m_Width - 1) / 2.0f) * m_BlockSize - m_BlockSize * 0.5f + xOffset, 0, m_FrontZ);
        }

        // The base uses the plain wall material for this building's surface type and colour.
        Material headMaterial = BuildingBlockManager.Instance.GetBuildingMaterial(m_SurfaceType, BlockSurface.wall, BlockContent.empty, m_ColorType);
        m_BuildingBase.GetComponent<MeshRenderer>().sharedMaterial = headMaterial;

        if (i_Template != null)
        {
            GameObject frontProp = BuildingBlockManager.Instance.GetFrontProp(i_Template.m_FrontContent);
            if (frontProp != null)
            {
                frontProp.transform.localScale = Vector3.one;
                float buildingBaseX = transform.position.x;
                if (i_Template.m_FrontContent == FrontContent.Clock)
                {
                    // The clock is moved left by half the building's width; other props stay
                    // centred on the building.
                    buildingBaseX = transform.position.x - Width * m_BlockSize * 0.5f;
                }
                float buildingBaseY = transform.position.y + BlockSize;
                float buildingBaseZ = transform.position.z - BlockSize * 0.5f;
                frontProp.transform.position = new Vector3(buildingBaseX, buildingBaseY, buildingBaseZ);
                // The prop is positioned in world space first, then parented to the base and
                // turned to face the front.
                frontProp.transform.SetParent(m_BuildingBase.transform);
                frontProp.transform.localEulerAngles = new Vector3(0, 180, 0);
            }
        }
    }

    public void SetRoofContent(RoofContent i_RoofContent)
    {
        var roofProp = BuildingBlockManager.Instance.GetRoofProp(i_RoofContent);
        if (roofProp != null)
        {
            var posX = transform.position.x;
            var posZ = transform.position.z;
            // Row 0 is the top floor, so the prop sits 0.8 of a block above the top row, centred
            // on the building.
            var posY = m_BlockGrid[0, 0].transform.position.y + (m_BlockSize * 0.8f);
            roofProp.transform.SetParent(transform);
            // Replaces any panel assigned in the inspector with the spawned roof prop.
            m_TutorialPanels = roofProp;
            roofProp.transform.localScale = Vector3.one;
            roofProp.transform.localEulerAngles = Vector3.zero;
            roofProp.transform.position = new Vector3(posX, posY, posZ);
        }
    }

    public Vector3 GetJumpTarget(bool i_LeftSide)
    {
        var targetPos = m_BoxCollider.bounds.center;
        // With i_LeftSide set, the point lies on the collider's +x edge; otherwise it lies on its
        // -x edge.
        targetPos.x += m_BoxCollider.bounds.extents.x * (i_LeftSide ? 1 : -1);
        targetPos.y += m_BoxCollider.bounds.extents.y;
        // The target height is the collider's top, capped at BuildingTop plus the top zone height.
        targetPos.y = Mathf.Min(targetPos.y, BuildingTop + GameSettings.Instance.m_TopZoneHeight);

        return targetPos;
    }
}
