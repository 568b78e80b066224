/*
 * Drives one block of a destructible building. CreateBlock dresses it with a material, an optional
 * prop, side and roof trims and a random wall add-on from BuildingBlockManager, using the surface
 * values SetSurface stored earlier. A block holds at most one window object at a time (enemy,
 * power-up, red lady or neon sign), and that object takes the same damage as the block. Damage
 * events from the base class drive a pooled crack decal whose stage follows remaining health, and
 * a fixed-update hook stops the block from moving upward. RemovedFromBuilding clears the
 * per-building state and returns the decal to the pool, and it also runs on destroy.
 */
using UnityEngine;
using GarleRex;

public class BuildingBlock : Destructible
{
    /// <summary>
    /// Material chosen in CreateBlock and pushed to every child renderer by SetMaterial; cleared on
    /// removal.
    /// </summary>
    private Material m_StateMaterial;
    /// <summary>
    /// Pooled crack decal, taken on the first damage event and reused for later hits.
    /// </summary>
    private GameObject m_DamageDecal;
    /// <summary>
    /// Decal set, 0 or 1, picked at random when the decal is first taken; later stage lookups keep
    /// using it so the crack stays consistent.
    /// </summary>
    private int m_DecalIndex;
    private LlockhamIndustries.Decals.ProjectionRenderer m_DecalRenderer;

    [SerializeField]
    private GameObject m_EnemyPrefab;
    [SerializeField]
    private GameObject m_PowerupPrefab;
    [SerializeField]
    private GameObject m_RedLadyPrefab;
    private MeshRenderer[] m_Renderer;
    private BoxCollider m_Collider;

    private bool m_WillReceiveBlock;
    private Building m_Building;
    /// <summary>
    /// The single window object this block holds. Non-null means IsOccupied, and each Spawn method
    /// overwrites it.
    /// </summary>
    private BaseWindowObject m_BlockObject;
    private Building.BlockSurface m_BlockSurface;
    private Building.SurfaceType m_SurfaceType;
    private BuildingProp m_BuildingProp = null;
    
    /// <summary>
    /// Local offsets from the block's center where spawned power-ups, enemies and red ladies are
    /// placed.
    /// </summary>
    private Vector3 m_PowerUpPosition = new Vector3(0, -0.185f, 2.5f);
    private Vector3 m_EnemyPosition = new Vector3(0f, -1.15f, 2.5f);
    private Vector3 m_RedLadyPosition = new Vector3(0f, -3.2f, .9f);
    /// <summary>
    /// Probability from 0 to 1 that SetBuildingWallProp asks for a wall add-on; 0.25 gives about
    /// one block in four.
    /// </summary>
    public float m_ChanceOfAddon = 0.25f;

    /// <summary>
    /// Public accesor for the box collider
    /// </summary>
    public BoxCollider Collider { get { return m_Collider; } }
    public bool IsOccupied { get { return m_BlockObject != null; } }
    public BaseWindowObject WindowObject { get { return m_BlockObject; } }
    public Building.BlockSurface BlockSurface { get { return m_BlockSurface; } }
    public Building.SurfaceType BlockSurfaceType { get { return m_SurfaceType; } }

    #region Monobehaviour callbacks

    /// <summary>
    /// When the component is instantiate this method is called.<para/>
    /// One shot method.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_Collider = GetComponent<BoxCollider>();
        m_Renderer = GetComponentsInChildren<MeshRenderer>();
        m_Rigidbody = GetComponent<Rigidbody>();

        // These subscriptions are undone in OnDestroy so a destroyed block stops receiving them.
        Damaged += OnDamaged;
        Restored += OnRestored;
    }

    protected override void Start()
    {
        base.Start();

        // Paired with the unregister in RemovedFromBuilding; without this registration
        // OnFixedUpdate never runs.
        UpdateManager.Instance.RegisterListener(OnFixedUpdate, UpdateManager.DispatcherId.FixedUpdate);
    }

    /// <summary>
    /// When update is called.
    /// </summary>
    protected override void OnUpdate()
    {

    }

    protected override void OnDestroy()
    {
        Damaged -= OnDamaged;
        Restored -= OnRestored;

        // Runs the same cleanup used when returning to the pool, so the listener is unregistered
        // and the decal pooled even when the block is destroyed outright.
        RemovedFromBuilding();

        base.OnDestroy();
    }
    #endregion

    /// <summary>
    /// Reset the buildingblock so it can be returned to the pool.
    /// </summary>
    public void RemovedFromBuilding()
    {
        // Each singleton is checked with Exists before use so this can run when the managers are
        // absent. The decal reference is cleared after pooling so a second call does not pool it
        // again.
        if (UpdateManager.Exists())
        {
            UpdateManager.Instance.UnregisterListener(OnFixedUpdate, UpdateManager.DispatcherId.FixedUpdate);
        }
        m_StateMaterial = null;
        m_DecalRenderer = null;
        m_Building = null;
        m_BlockObject = null;

        if (m_DamageDecal != null && PoolManager.Exists())
        {
            PoolManager.Instance.PoolObject(m_DamageDecal);
            m_DamageDecal = null;
        }
    }

    /// <summary>
    /// Called after the fixed update.
    /// </summary>
    private void OnFixedUpdate()
    {
        // Any upward movement cancels the whole velocity, horizontal part included, so blocks may
        // fall or rest but never travel up.
        if (m_Rigidbody.velocity.y > 0)
        {
            m_Rigidbody.velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Apply the material to the block and all its block inside.
    /// </summary>
    private void SetMaterial()
    {
        foreach (Renderer renderer in m_Renderer)
        {
            // Assigns sharedMaterial, so all the renderers use the one material asset instead of
            // per-renderer instances.
            renderer.sharedMaterial = m_StateMaterial;
        }
    }

    public override void Damage(float i_Damage, GameObject i_Source = null, bool i_DirectDamage = false)
    {
        // Base damage runs first so Dead reflects this hit when the effect below is chosen; the
        // occupant receives the same amount and source.
        base.Damage(i_Damage, i_Source, i_DirectDamage);

        if (m_BlockObject != null)
        {
            m_BlockObject.Damage(i_Damage, i_Source, i_DirectDamage);
        }

        if (!Dead)
        {
            FXManager.Instance.DisplayBuildingTileDamageFX(transform.position);
        }
        else
        {
            FXManager.Instance.DisplayBuildingTileDestroyedFX(transform.position);
        }
    }

    /// <summary>
    /// Spawn a new enemy at the block's position.
    /// </summary>
    public void SpawnEnemy()
    {
        GameObject enemyPrefab = null;

        // The enemy comes from the current threat level. When that level has none, nothing spawns
        // and the slot keeps its previous occupant.
        if (ThreatManager.Instance.CurrentThreatLevel.m_WindowEnemy != null)
        {
            enemyPrefab = ThreatManager.Instance.CurrentThreatLevel.m_WindowEnemy;
        }

        if (enemyPrefab != null)
        {
            m_BlockObject = Instantiate(enemyPrefab, transform).GetComponent<WindowEnemy>();
            m_BlockObject.transform.localPosition = m_EnemyPosition;
        }
    }

    public void SpawnRedLady()
    {
        m_BlockObject = Instantiate(m_RedLadyPrefab, transform).GetComponent<RedLady>();
        m_BlockObject.transform.localPosition = m_RedLadyPosition;
    }
    
    public void UnspawnWindowObject()
    {
        if (m_BlockObject != null)
        {
            // Only a red lady is handled. The handler is attached before Abort so the slot is
            // cleared once she reports unspawning, and other occupants are left in place.
            RedLady lady = m_BlockObject as RedLady;
            
            if (lady != null)
            {
                lady.OnRedLadyUnspawn += OnRedLadyUnspawn;
                lady.Abort();
            }
                
        }
    }
    
    /// <summary>
    /// Detaches itself and empties the slot, which makes the block free for a new window object.
    /// </summary>
    private void OnRedLadyUnspawn()
    {
        (m_BlockObject as RedLady).OnRedLadyUnspawn -= OnRedLadyUnspawn;
        m_BlockObject = null;
    }

    /// <summary>
    /// Spawn a new Powerup at the block's position.
    /// </summary>
    public void SpawnPowerUp()
    {
        m_BlockObject = Instantiate(m_PowerupPrefab, transform).GetComponent<MegavitaminWindow>();
        m_BlockObject.transform.localPosition = m_PowerUpPosition;
    }


    /// <summary>
    /// Takes a sign from BuildingBlockManager and hangs it on the front face, half a block out plus
    /// 0.1 so it sits in front of the wall; the left side goes to +x. With BlockSize 2, a left sign
    /// sits at (1, 0, 1.1).
    /// </summary>
    public void SpawnNeonSign(bool i_LeftSide)
    {
        m_BlockObject = BuildingBlockManager.Instance.GetNeonSign(i_LeftSide).GetComponent<NeonSign>();
        m_BlockObject.transform.SetParent(transform);
        m_BlockObject.transform.localScale = Vector3.one;
        float x = 0;
        float y = 0;
        if(i_LeftSide)
        {
            x = m_Building.BlockSize * 0.5f;
        }
        else
        {
            x = -m_Building.BlockSize * 0.5f;
        }

        float z = m_Building.BlockSize * 0.5f + 0.1F;
        m_BlockObject.transform.localPosition = new Vector3(x, y, z) ;
    }

    public void SetSurface(Building.BlockSurface i_Surface, Building.SurfaceType i_Type)
    {
        m_BlockSurface = i_Surface;
        m_SurfaceType = i_Type;
    }

    /// <summary>
    /// SetSurface must come first because the material, prop and trim lookups read m_SurfaceType
    /// and m_BlockSurface. m_Building is stored before anything that reads BlockSize. Side trims go
    /// on edge blocks, roof trims on top-row blocks, and every block gets a chance at a wall
    /// add-on.
    /// </summary>
    public void CreateBlock(bool i_LeftEdge, bool i_TopEdge, bool i_RightEdge, bool i_Middle, Building i_Building, int i_RoofStyle, int i_SideStyle, Building.BlockContent i_Content, int i_ColorType)
    {
        m_Building = i_Building;
        m_StateMaterial = BuildingBlockManager.Instance.GetBuildingMaterial(m_SurfaceType, m_BlockSurface, i_Content, i_ColorType);
        m_BuildingProp = BuildingBlockManager.Instance.GetProps(m_BlockSurface);
        if(m_BuildingProp != null)
        {
            m_BuildingProp.transform.SetParent(transform);
            m_BuildingProp.transform.localPosition = Vector3.zero;
            m_BuildingProp.transform.localEulerAngles = Vector3.zero;
        }
        
        SetMaterial();

        if ((i_LeftEdge || i_RightEdge))
        {
            SetBuildingSide(i_LeftEdge, i_RightEdge, i_SideStyle);
        }

        if (i_TopEdge)
        {
            SetBuildingTop(i_LeftEdge, i_RightEdge, i_Middle, i_RoofStyle);
        }
        
        SetBuildingWallProp();
    }

    /// <summary>
    /// Set the block ready to receive a block.
    /// </summary>
    public void WillReceiveBlock()
    {
    }

    /// <summary>
    /// When this block collides with other object 
    /// </summary>
    /// <param name="i_Collider"></param>
    private void OnCollisionEnter(Collision i_Collider)
    {
        // The flag makes this a one-shot: the first collision after it is set deals 1 damage, then
        // it is cleared.
        if (m_WillReceiveBlock)
        {
            Damage(1, i_Collider.gameObject);
            m_WillReceiveBlock = false;
            FXManager.Instance.DisplayBuildingLineDestroyedFX(transform.position);
        }
    }

    /// <summary>
    /// Called when OnDamage event is trigger.
    /// </summary>
    private void OnDamaged()
    {
        // First damage only: pick one of two decal sets at even odds, take a decal from the
        // manager and attach it to the front face with a random spin around z so cracks on
        // neighboring blocks differ.
        if (m_DamageDecal == null)
        {
            if (Random.Range(0, 100) < 50)
            {
                m_DecalIndex = 0;
            }
            else
            {
                m_DecalIndex = 1;
            }

            m_DamageDecal = BuildingBlockManager.Instance.GetDamageDecal(m_DecalIndex);

            if (m_DamageDecal != null)
            {
                m_DecalRenderer = m_DamageDecal.GetComponent<LlockhamIndustries.Decals.ProjectionRenderer>();
                m_DecalRenderer.enabled = true;

                m_DamageDecal.transform.SetParent(transform);
                m_DamageDecal.transform.localPosition = new Vector3(0, 0.0f, m_Building.BlockSize * 0.5f);
                var rotation = m_DamageDecal.transform.localEulerAngles;
                rotation.z = Random.Range(0f, 360f);
                m_DamageDecal.transform.localEulerAngles = rotation;
            }
        }

        if (m_DamageDecal != null)
        {
            // Stage follows remaining health rounded up. For example, 2.4 rounds to 3 and falls to
            // default, stage 0; 2 gives stage 0; 0.7 rounds to 1, stage 1; 0 gives stage 2.
            switch (Mathf.CeilToInt(m_Health))
            {
                case 0: m_DecalRenderer.Projection = BuildingBlockManager.Instance.GetDecalProjection(m_DecalIndex, 2); break;
                case 1: m_DecalRenderer.Projection = BuildingBlockManager.Instance.GetDecalProjection(m_DecalIndex, 1); break;
                case 2: m_DecalRenderer.Projection = BuildingBlockManager.Instance.GetDecalProjection(m_DecalIndex, 0); break;
                default: m_DecalRenderer.Projection = BuildingBlockManager.Instance.GetDecalProjection(m_DecalIndex, 0); break;
            }
        }
    }

    /// <summary>
    /// When the block's health restore to its previous state.
    /// </summary>
    private void OnRestored()
    {
    }

    /// <summary>
    /// In order to complete the building set the sides to look like part of the building. 
    /// </summary>
    /// <param name="i_LeftEdge"></param>
    /// <param name="i_RightEdge"></param>
    private void SetBuildingSide(bool i_LeftEdge, bool i_RightEdge, int i_SideStyle)
    {
        // When both edge flags are set, the right-edge placement wins. With BlockSize 2, a right
        // edge piece sits unrotated at (-1, -1, 1), and a left one is turned 90 degrees about y at
        // (1, -1, 1).
        GameObject Window = BuildingBlockManager.Instance.GetEdgeBlock(m_SurfaceType, i_SideStyle);
        Window.transform.SetParent(transform);
        float x = m_Building.BlockSize * 0.5f;
        float y = -m_Building.BlockSize * 0.5f;
        float z = m_Building.BlockSize * 0.5f;

        if (i_RightEdge)
        {
            x = -m_Building.BlockSize * 0.5f;
            Window.transform.localEulerAngles = Vector3.zero;
        }
        else
        {
            Window.transform.localEulerAngles = new Vector3(0, 90.0f, 0);
            
        }

        Window.transform.localPosition = new Vector3(x, y, z);
    }
    
    

    /// <summary>
    /// In order to complete the building set the top to look like part of the building. 
    /// </summary>
    /// <param name="i_LeftEdge"></param>
    /// <param name="i_RightEdge"></param>
    private void SetBuildingTop(bool i_LeftEdge, bool i_RightEdge, bool i_Middle, int i_RoofStyle)
    {
        GameObject windowTop = BuildingBlockManager.Instance.GetBlockEstetic(m_SurfaceType, i_LeftEdge, i_RightEdge, i_Middle, true, i_RoofStyle);
        windowTop.transform.SetParent(transform);
        float x = m_Building.BlockSize * 0.5f;
        float y = m_Building.BlockSize * 0.5f;
        float z = m_Building.BlockSize * 0.5f;
        
        // The main roof piece is turned -90 degrees about y and placed half a block out on every
        // axis. On a right edge it moves to -x and its mesh is mirrored with a -1 z scale.
        windowTop.transform.localEulerAngles = new Vector3(0, -90.0f, 0);

        if (i_RightEdge)
        {
            x = -m_Building.BlockSize * 0.5F;
            windowTop.GetComponentInChildren<MeshRenderer>().transform.localScale = new Vector3(1, 1, -1);
        }


        windowTop.transform.localPosition = new Vector3(x, y, z);
        
        if (i_RightEdge || i_LeftEdge)
        {
            // Edge blocks get two more roof pieces for the corner. Their colliders are removed
            // immediately so that, of the three roof pieces, only the main one keeps a collider.
            GameObject testTop1 = BuildingBlockManager.Instance.GetBlockEstetic(m_SurfaceType, i_LeftEdge, i_RightEdge, i_Middle, true, i_RoofStyle);
            GameObject testTop2 = BuildingBlockManager.Instance.GetBlockEstetic(m_SurfaceType, i_LeftEdge, i_RightEdge, i_Middle, true, i_RoofStyle);

            DestroyImmediate(testTop1.GetComponent<BoxCollider>());
            DestroyImmediate(testTop2.GetComponent<BoxCollider>());

            testTop1.transform.SetParent(transform);
            testTop2.transform.SetParent(transform);

            float z1 = 0;
            float x1 = 0;
            float z2 = 0;
            float x2 = 0;
            if (i_RightEdge)
            {
                z1 = -m_Building.BlockSize * 0.5f;
                z2 = -m_Building.BlockSize * 0.5f;
                x1 = m_Building.BlockSize * 0.5f; 
                x2 = -m_Building.BlockSize * 1.5f;
                testTop1.transform.localEulerAngles = new Vector3(0, 180, 0);
                testTop2.transform.localEulerAngles = new Vector3(0, 180, 0);
                testTop2.transform.localScale = new Vector3(1, 1, -1);
            }
            else
            {
                z1 = m_Building.BlockSize * 0.5f;
                z2 = m_Building.BlockSize * 0.5f;
                x1 = m_Building.BlockSize * 0.5f;
                x2 = -m_Building.BlockSize * 1.5f;
                testTop1.transform.localEulerAngles = new Vector3(0, 0, 0);
                testTop2.transform.localEulerAngles = new Vector3(0, 0, 0);
                testTop1.transform.localScale = new Vector3(1, 1, -1);
            }

            // With BlockSize 2 on a left edge, piece 1 lands at (1, 1, 1) and piece 2 at (1, 1,
            // -3); on a right edge they land at (-1, 1, 1) and (-1, 1, -3).
            testTop1.transform.localPosition = new Vector3(z1, y, x1);
            testTop2.transform.localPosition = new Vector3(z2, y, x2);
        }   
    }
    
    /// <summary>
    /// Randomly attach a wall add-on to the block.
    /// </summary>
    private void SetBuildingWallProp()
    {
        GameObject wallAddOn = null;
        // This only rolls against m_ChanceOfAddon. The manager may still return null, and then
        // nothing is attached.
        if (Random.Range(0.0f, 1.0f) < m_ChanceOfAddon)
        {
            wallAddOn = BuildingBlockManager.Instance.GetBlockAddOn(m_SurfaceType, m_BlockSurface);
        }

        if(wallAddOn != null)
        {
            wallAddOn.transform.SetParent(transform);
            // Placed like a side trim at (+half, -half, +half) of a block, with no rotation.
            float x = m_Building.BlockSize * 0.5f;
            float y = -m_Building.BlockSize * 0.5f;
            float z = m_Building.BlockSize * 0.5f;
            wallAddOn.transform.localEulerAngles = new Vector3(0, 0, 0);
            wallAddOn.transform.localPosition = new Vector3(x, y, z);
        }
    }
}
