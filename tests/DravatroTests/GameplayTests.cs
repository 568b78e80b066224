/*
 * Tests of the game-scene jobs: a destructible's death and rewards, a building's rows, a monster's
 * death and continue, megavitamins up to the jackpot, and the road change once a level is cleared.
 * Each test builds the boot managers and the game scene with the components and inspector values
 * the scenes would give, joins players through the coin and start keys, and steps frames. Animation
 * events and trigger contacts are sent as Unity sends them (SendMessage on the object).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Window;
using UnityEngine;
using Xunit;
using static Inspector;
using Zone = MonsterAttackZone.AttackTypeEnum;

public class GameplayTests : IDisposable
{
	readonly StringWriter m_Log = new StringWriter();
	readonly TextWriter m_Out = Console.Out;
	readonly string m_Cwd = Directory.GetCurrentDirectory();
	// The player events raised, as "PlayerDeath One".
	readonly List<string> m_Events = new List<string>();
	readonly Dictionary<string, Action<ID>> m_Listeners = new Dictionary<string, Action<ID>>();

	public GameplayTests()
	{
		Host.Reset();
		Host.DataFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gameplay-" + Guid.NewGuid())).FullName;
		// KaboomManager writes its marker files in the working folder.
		Directory.SetCurrentDirectory(Host.DataFolder);
		Console.SetOut(m_Log);
		foreach (string l_Name in new[] { "PlayerDeath", "PlayerRespawn", "PlayerQuit" })
		{
			m_Listeners[l_Name] = i => m_Events.Add(l_Name + " " + i);
			EventManager<ID>.StartListening(l_Name, m_Listeners[l_Name]);
		}
	}

	public void Dispose()
	{
		Host.Reset();
		foreach (KeyValuePair<string, Action<ID>> l_Listener in m_Listeners)
			EventManager<ID>.StopListening(l_Listener.Key, l_Listener.Value);
		Console.SetOut(m_Out);
		Directory.SetCurrentDirectory(m_Cwd);
		Directory.Delete(Host.DataFolder, true);
	}

	// ---- hits, buildings, megavitamins -------------------------------------------------------------

	[Fact]
	public void ADestructibleHitToZeroDiesOnceAndScoresForTheMonsterTimesItsLevelMultiplier()
	{
		World();
		Monster l_Lizzie = Join(ID.One);
		StreetDecoration l_Deco = LevelManager.Instance.CurrentRoad.GetComponentInChildren<StreetDecoration>();
		int l_Deaths = 0;
		l_Deco.Destroyed += () => l_Deaths++;

		// Attack press: the ground zone's scan finds the decoration, then the attack event hits it.
		Host.PressKey(KeyCode.Space);
		Host.Step();
		Touch(l_Lizzie, Zone.Ground, l_Deco);
		Strike(l_Lizzie, Zone.Ground, l_Deco);
		l_Deco.OnHit(1, l_Lizzie.gameObject);

		Assert.True(l_Deco.Dead);
		Assert.Equal(1, l_Deaths);
		Assert.Equal(40 * 2, ScoreManager.Instance.GetPlayerScoreInfos(ID.One).Score);
		Assert.Equal(7f, ThreatManager.Instance.ThreatValue);
		Assert.IsType<MonsterWalk>(l_Lizzie.MonsterStateMachine.CurrentState);
	}

	[Fact]
	public void ABuildingLosesItsDeadRowsFromTheBottomAndIsDestroyedWithItsLastRow()
	{
		World();
		Monster l_Lizzie = Join(ID.One);
		Building l_Building = Climb(l_Lizzie);
		bool l_Destroyed = false, l_Line = false;
		l_Building.Destroyed += () => l_Destroyed = true;
		l_Building.LineDestroyed += () => l_Line = true;
		BuildingBlock[] l_Top = l_Building.GetComponentsInChildren<BuildingBlock>().Where(b => b.transform.localPosition.y > 12).ToArray();

		// Each strike takes 1 from the two blocks of the struck row, whose blocks have 2.
		ClimbAttack(l_Lizzie);
		Assert.Equal(4, l_Building.GetComponentsInChildren<BuildingBlock>().Length);
		Assert.Equal(2, l_Building.GetComponentsInChildren<BuildingBlock>().Count(b => b.Health == 1));

		ClimbAttack(l_Lizzie);
		Assert.True(l_Line);
		Assert.Equal(l_Top, l_Building.GetComponentsInChildren<BuildingBlock>());
		Assert.False(l_Building.Dead);

		ClimbAttack(l_Lizzie);
		ClimbAttack(l_Lizzie);
		Assert.True(l_Destroyed);
		Assert.True(l_Building.Dead);
		Assert.Equal((1000 + 4 * 5) * 2, ScoreManager.Instance.GetPlayerScoreInfos(ID.One).Score);
		Host.Run(1f);
		Assert.False(l_Building.gameObject.activeSelf);
	}

	[Fact]
	public void MegavitaminsRaiseTheLevelAndAtTheLastLevelWinTheJackpotAndItsTickets()
	{
		World();
		Monster l_Lizzie = Join(ID.One);
		int l_Raised = 0;
		l_Lizzie.MonsterLevel.OnLevelIncreased += () => l_Raised++;

		for (int l_Level = 1; l_Level <= 2; l_Level++)
		{
			Collect(l_Lizzie);
			Assert.Equal(l_Level, l_Lizzie.MonsterLevel.Level);
			Host.Step();
			Assert.IsType<MonsterWalkMutation>(l_Lizzie.MonsterStateMachine.CurrentState);
			Strike(l_Lizzie, Zone.Mutation);
			Assert.IsType<MonsterWalk>(l_Lizzie.MonsterStateMachine.CurrentState);
		}
		Assert.Equal(2, l_Raised);

		Collect(l_Lizzie);
		Host.Step();
		Assert.IsType<MonsterJackpot>(l_Lizzie.MonsterStateMachine.CurrentState);
		Assert.True(ScoreManager.Instance.GetPlayerScoreInfos(ID.One).HasWonJackpot);
		l_Lizzie.gameObject.SendMessage("OnAnimationDone", "BonusWin");

		Assert.Contains("GIVE 1000 TICKETS TO PLAYER One", m_Log.ToString());
		Assert.False(ArcadeManager.Instance.IsPlayerPlaying(ID.One));
		Assert.Equal(ArcadeGameplayManager.State.ResultScreen, ArcadeGameplayManager.Instance.CurrentState);
		Assert.Equal(1f, Time.timeScale);
	}

	// ---- level cleared, next road ------------------------------------------------------------------

	[Fact]
	public void WhenTheRoadsBuildingsAreDownTheLevelIsClearedAndTheNextRoadBecomesCurrent()
	{
		World();
		Monster l_Lizzie = Join(ID.One);
		Road l_First = LevelManager.Instance.CurrentRoad;
		Building l_Building = Wreck(l_Lizzie);

		Assert.True(l_Building.Dead);
		Assert.NotNull(WindowManager.Instance.GetWindow(WindowID.ID.LevelClearedPopup));
		Assert.Same(l_First, LevelManager.Instance.CurrentRoad);
		Host.Run(3f);

		Assert.Equal(2, LevelManager.Instance.RoadNumber);
		Assert.NotSame(l_First, LevelManager.Instance.CurrentRoad);
		Assert.Equal(5f + 7f, ThreatManager.Instance.ThreatValue);
		Assert.IsType<MonsterTransition>(l_Lizzie.MonsterStateMachine.CurrentState);
	}

	// The road change hands the new road to the monsters' spawn points (LevelManager.ChangeRoad).
	[Fact]
	public void AfterARoadChangeAContinuedMonsterComesBackOnTheCurrentRoad()
	{
		World();
		KaboomManager.Instance.AddCoinToPlayer(ID.One, 1);
		Monster l_Lizzie = Join(ID.One);
		Wreck(l_Lizzie);
		Host.Run(3f);
		Kill(l_Lizzie);
		ContinueText(ID.One).gameObject.SetActive(true);
		Host.PressKey(KeyCode.Keypad1);
		Host.Run(1.5f);

		Assert.Equal(2, LevelManager.Instance.RoadNumber);
		Assert.Equal(LevelManager.Instance.PlayersAnchorPosition.z, l_Lizzie.transform.position.z);
	}

	// While a monster rampages (level 2) the road shows a red lady in an open window every m_TimeBetweenSpawn
	// seconds; the cycle stops when none rampages and starts again when one does (keys 1 and 3 set levels 0 and 2).
	[Fact]
	public void TheRedLadyCycleStopsWhenNoMonsterRampagesAndStartsAgainWhenOneDoes()
	{
		World();
		Monster l_Lizzie = Join(ID.One);
		Wreck(l_Lizzie);
		Host.Run(3f);
		Road l_Road = LevelManager.Instance.CurrentRoad;
		foreach (BuildingBlock l_Block in l_Road.GetComponentsInChildren<BuildingBlock>())
			l_Block.SetSurface(Building.BlockSurface.window_Open, l_Block.BlockSurfaceType);
		Func<RedLady[]> l_Ladies = () => l_Road.GetComponentsInChildren<RedLady>();

		for (int i = 0; i < 2; i++)
		{
			Host.PressKey(KeyCode.Alpha3);
			Host.Step();
			Host.Run(GameSettings.Instance.m_TimeBetweenSpawn + 0.5f);
			Assert.Single(l_Ladies());
			Host.PressKey(KeyCode.Alpha1);
			Host.Step();
			// The lady's "Out" animation ends by unspawning her.
			l_Ladies()[0].UnspawnRedLady();
			Host.Run(GameSettings.Instance.m_TimeBetweenSpawn + 0.5f);
			Assert.Empty(l_Ladies());
		}
	}

	// ---- death, continue, game over ----------------------------------------------------------------

	[Fact]
	public void AMonsterDiesRaisesPlayerDeathContinuesWithCreditsAndAtTimeoutQuitsToTheResults()
	{
		World();
		OperatorMenu.Instance.ReplayCountdown = 5;
		OperatorMenu.Instance.MinimumTicket = 3;
		// One credit kept for the continue.
		KaboomManager.Instance.AddCoinToPlayer(ID.One, 1);
		Monster l_Lizzie = Join(ID.One);
		PlayerContinueText l_Continue = ContinueText(ID.One);

		l_Lizzie.Damage(100);
		Assert.Equal(l_Lizzie.MaxHealth - 100, l_Lizzie.Health);
		Kill(l_Lizzie);
		Assert.Equal(new[] { "PlayerDeath One" }, m_Events);

		l_Continue.gameObject.SetActive(true);
		Host.PressKey(KeyCode.Keypad1);
		Host.Step();
		Assert.Equal(new[] { "PlayerDeath One", "PlayerRespawn One" }, m_Events);
		Assert.Equal(0, ArcadeManager.Instance.GetPlayerCoinAmount(ID.One));
		Assert.IsType<MonsterSpawn>(l_Lizzie.MonsterStateMachine.CurrentState);
		Assert.Equal(l_Lizzie.MaxHealth, l_Lizzie.Health);
		l_Lizzie.Damage(100);
		Assert.Equal(l_Lizzie.MaxHealth, l_Lizzie.Health);

		// The respawned monster walks again, dies, and its continue screen shows.
		Action l_DieAgain = () => {
			l_Continue.gameObject.SetActive(false);
			l_Lizzie.gameObject.SendMessage("OnAnimationDone", "Spawn");
			Kill(l_Lizzie);
			l_Continue.gameObject.SetActive(true);
		};

		// No credit on the next death, then credit sharing is turned on and a credit on seat two pays player one's continue.
		l_DieAgain();
		Host.Step();
		OperatorMenu.Instance.CanShareCredits = 1;
		KaboomManager.Instance.AddCoinToPlayer(ID.Two, 1);
		Host.PressKey(KeyCode.Keypad1);
		Host.Step();
		Assert.Equal("PlayerRespawn One", m_Events.Last());
		Assert.Equal(0, ArcadeManager.Instance.GetTotalCoinCount());

		// No credit left: the last countdown runs out.
		l_DieAgain();
		Host.Run(6f, 0.1f);

		Assert.Equal(new[] { "PlayerDeath One", "PlayerRespawn One", "PlayerDeath One", "PlayerRespawn One", "PlayerDeath One", "PlayerQuit One" }, m_Events);
		Assert.Contains("GIVE 3 TICKETS TO PLAYER One", m_Log.ToString());
		Assert.Equal(ArcadeGameplayManager.State.ResultScreen, ArcadeGameplayManager.Instance.CurrentState);
	}

	// ---- the game's actions, as input, physics and animation events give them ----------------------

	// A coin for the seat, then its start key: PlayState's join check lets the player in and the
	// monster jumps in; the spawn animation's end (the countdown being over) sets it walking.
	Monster Join(ID i_ID)
	{
		KaboomManager.Instance.AddCoinToPlayer(i_ID, 1);
		Host.PressKey(KeyCode.Keypad1);
		Host.Step();
		Host.Run(1.2f);
		Monster l_Monster = GameData.Instance.GetMonsterByID(i_ID);
		l_Monster.gameObject.SendMessage("OnAnimationDone", "Spawn");
		Host.Run(1.5f);
		return l_Monster;
	}

	// Trigger contacts of the given zone with the colliders of the touched objects, as physics
	// reports them while the zone is out, then the frame that resolves the zone.
	void Touch(Monster i_Monster, Zone i_Zone, params Component[] i_Touched)
	{
		MonsterAttackZone l_Zone = i_Monster.MonsterStateMachine.AttackZones.GetMonsterAttack(i_Zone, false);
		foreach (Component l_Touched in i_Touched)
			l_Zone.gameObject.SendMessage("OnTriggerEnter", l_Touched.GetComponent<Collider>());
		Host.Step();
	}

	// The attack animation's "Attack" event, then the zone's contacts.
	void Strike(Monster i_Monster, Zone i_Zone, params Component[] i_Touched)
	{
		i_Monster.gameObject.SendMessage("Attack");
		Touch(i_Monster, i_Zone, i_Touched);
	}

	// What MonsterWalk does when the jump input finds the current road's building edge: the ledge is
	// stored and the monster leaps onto it, then climbs.
	Building Climb(Monster i_Monster)
	{
		Building l_Building = LevelManager.Instance.CurrentRoad.m_Buildings[0];
		i_Monster.MonsterStateMachine.SetCurrentLedgeInfo(new MonsterStateMachine.LedgeInfo { m_IsLeftEdge = true, m_Building = l_Building,
			m_Collider = l_Building.Collider, m_GrabPoint = l_Building.transform.position + new Vector3(-5f, GameSettings.Instance.m_LeapZoneHeight, 0f) });
		i_Monster.MonsterStateMachine.ChangeState(new MonsterGrabLedge());
		Host.Run(0.5f);
		Assert.IsType<MonsterClimb>(i_Monster.MonsterStateMachine.CurrentState);
		return l_Building;
	}

	// Attack press while climbing: the air scan finds nothing, the ledge attack's event strikes the
	// nearest block, and the end of the frame checks the rows.
	void ClimbAttack(Monster i_Monster)
	{
		Host.PressKey(KeyCode.Space);
		Host.Step();
		Touch(i_Monster, Zone.LedgeTargeted);
		Assert.IsType<MonsterClimbAttack>(i_Monster.MonsterStateMachine.CurrentState);
		i_Monster.gameObject.SendMessage("Attack");
		Assert.IsNotType<MonsterClimbAttack>(i_Monster.MonsterStateMachine.CurrentState);
		Host.Run(0.5f);
	}

	// Climbs the current road's building and strikes it until its two rows are down.
	Building Wreck(Monster i_Monster)
	{
		Building l_Building = Climb(i_Monster);
		for (int i = 0; i < 4; i++)
			ClimbAttack(i_Monster);
		return l_Building;
	}

	// The monster touches one of the megavitamins the road's spawner put out.
	void Collect(Monster i_Monster)
	{
		LevelManager.Instance.CurrentRoad.GetComponentInChildren<Megavitamin>().gameObject.SendMessage("OnTriggerEnter", i_Monster.GetComponent<Collider>());
		Host.Step();
	}

	// Hits past the spawn invulnerability down to zero health, and the death animation's end.
	void Kill(Monster i_Monster)
	{
		Host.Run(2f);
		i_Monster.Damage(i_Monster.Health);
		Assert.IsType<MonsterDead>(i_Monster.MonsterStateMachine.CurrentState);
		Host.Step();
		i_Monster.gameObject.SendMessage("OnAnimationDone", "Death");
	}

	// The HUD's continue screen of a seat, shown by the HUD when that player dies.
	PlayerContinueText ContinueText(ID i_ID)
	{
		GameObject l_Go = Inactive("Continue");
		var l_Text = Add<PlayerContinueText>(l_Go, "m_PlayerID", i_ID, "m_TicketObj", Child(l_Go, "Tickets"));
		foreach (string l_Field in new[] { "m_CreditsText", "m_ContinueText", "m_AlmostText", "m_CounterText", "m_TicketText" })
			Set(l_Text, l_Field, Child(l_Go, l_Field).AddComponent<TMPro.TextMeshProUGUI>());
		return l_Text;
	}

	// ---- the world ---------------------------------------------------------------------------------

	// The boot managers in their wake order with the round in PlayState and its countdown over, then
	// the game scene: the scene's managers, the three monsters, and roads of one building and one
	// street decoration each, built from a road prefab by LevelManager.
	void World()
	{
		Material l_Material = new Material((Shader)null);
		var l_Stats = Asset<MonsterStatsData>("m_MonsterStatsList", Enumerable.Range(0, 3).Select(i => new MonsterStatsData.MonsterStats {
			m_LeapTime = 0.2f, m_FallTime = 0.2f, m_DamageValue = 1, m_MegavitaminToLevelUp = i + 1, m_DamageForHurtBig = 50, m_AggroFactor = 1,
			m_SplashWidth = 1, m_SplashDamage = new MonsterStatsData.SplashGrid { Row = new List<MonsterStatsData.SplashRow> { new MonsterStatsData.SplashRow { Block = new List<float> { 1, 1 } } } },
			m_Size = 1, m_PointMultiplier = 2 }).ToList());
		var l_Threat = Asset<ThreatData>("m_ChangeRoad", 5f, "m_BuildingDestroy", 0f, "m_StreetDecorationDestroy", 7f,
			"m_ThreatInfoByLevel", new List<ThreatManager.ThreatLevel> { new ThreatManager.ThreatLevel { m_ThreatUnitsToIncreaseThreatLevel = 1000 }, new ThreatManager.ThreatLevel { m_ThreatUnitsToIncreaseThreatLevel = 2000 } });
		var l_Score = Asset<ScoreData>("m_BuildingDestroy", 1000, "m_BuildingBlockDestroy", 5, "m_StreetDecorationDestroy", 40, "m_TankDestroy", 200);

		Host.RegisterResource("Audio/Master", new UnityEngine.Audio.AudioMixer());
		Prefab("Audio/Bank", b => {
			b.AddComponent<AudioBank>();
			GameObject l_Event = Child(b, "ui_bonus_win");
			l_Event.AddComponent<AudioSource>();
			Add<AudioEventInterface>(l_Event, "m_EventName", "ui_bonus_win");
		});
		Prefab("Windows", w => { w.AddComponent<RectTransform>(); w.AddComponent<Canvas>().worldCamera = Child(w, "UICamera").AddComponent<Camera>(); });
		Prefab("Windows/LevelCleared", w => {
			w.AddComponent<RectTransform>();
			Add<LevelClearedPopup>(w, "m_Layer", new Layer(), "m_ButtonsToDisable", new DRAVATRO.UI.EventButton[0], "m_LevelClearedText", Child(w, "Text").AddComponent<TMPro.TextMeshProUGUI>());
		});
		Host.RegisterResource("Windows/WindowInfos", Asset<WindowInfos>("m_Ids", new List<WindowID.ID> { WindowID.ID.LevelClearedPopup },
			"m_Assets", new List<ResourcesAsset> { new ResourcesAsset { m_Path = "Windows/LevelCleared" } }));

		GameObject l_Boot = Inactive("Managers");
		Add<ApplicationManager>(l_Boot);
		Add<CheatsManager>(l_Boot);
		Add<GarleRex.UpdateManager>(l_Boot);
		Add<PoolManager>(l_Boot);
		Add<SaveGameManager>(l_Boot, "m_FileVersion", 5);
		Add<MatrixManager>(l_Boot);
		Add<ServerRequestManager>(l_Boot);
		Add<AudioManager>(l_Boot);
		Add<AudioHandler>(l_Boot, "m_Resource", new ResourcesAsset { m_Path = "Audio/Bank" });
		Add<LocalizationManager>(l_Boot);
		Add<WindowManager>(l_Boot, "m_CanvasDepth", new List<int> { 0, 1 });
		Add<KaboomManager>(l_Boot);
		Add<LEDManager>(l_Boot);
		Add<OperatorMenu>(l_Boot);
		Add<DRAVATROInputManager>(l_Boot);
		Add<ArcadeManager>(l_Boot);
		Add<GameSettings>(l_Boot, "m_MonsterStatsData", l_Stats, "m_RespawnInvincibilityDuration", 1f, "m_MutationInvincibilityDuration", 1f,
			"m_JumpDistanceCurve", AnimationCurve.Linear(0, 0, 1, 1), "m_JumpHeightCurve", new AnimationCurve(), "m_JumpRotationCurve", new AnimationCurve(),
			"m_GaugeIncrementRateCurve", AnimationCurve.Linear(0, 1, 1, 1), "m_GaugeDecrementRateCurve", new AnimationCurve());
		Add<ThreatManager>(l_Boot, "m_ThreatData", l_Threat);
		Add<ScoreManager>(l_Boot, "m_ScoreData", l_Score);
		Add<DifficultyManager>(l_Boot);
		Add<AIManager>(l_Boot, "m_AIData", ScriptableObject.CreateInstance<AIData>());
		Add<MusicManager>(l_Boot);
		Add<ArcadeGameplayManager>(l_Boot);
		l_Boot.SetActive(true);
		ArcadeGameplayManager.Instance.ChangeState(ArcadeGameplayManager.State.PlayState);
		Host.Step();
		// The in-game countdown is over (CountdownPopup).
		ArcadeGameplayManager.Instance.GameStarted = true;

		// Art pieces, effects and prefabs the scene's managers hand out.
		GameObject l_Piece = Prefab("Prefabs/Piece", p => p.AddComponent<MeshRenderer>());
		GameObject l_Fx = Prefab("Prefabs/Fx", f => { });
		GameObject l_ScoreFx = Prefab("Prefabs/ScoreFx", f => Child(f, "Text").AddComponent<TMPro.TextMeshProUGUI>());
		GameObject l_AttackFx = Prefab("Prefabs/AttackFx", a => Add<FxAttack>(a, "m_GlassDebris", Child(a, "Glass"), "m_WallDebris", Enumerable.Range(0, 3).Select(i => Child(a, "Wall" + i)).ToArray()));
		GameObject l_Trail = Prefab("Prefabs/Trail", t => t.AddComponent<FxCrispTrail>());
		GameObject l_Vitamin = Prefab("Prefabs/Megavitamin", v => { v.AddComponent<BoxCollider>(); v.AddComponent<Megavitamin>(); });
		GameObject l_Decal = Prefab("Prefabs/Decal", d => d.AddComponent<LlockhamIndustries.Decals.ProjectionRenderer>());
		GameObject l_Block = Prefab("Prefabs/Block", b => { b.AddComponent<BoxCollider>().size = Vector3.one * 5; b.AddComponent<Rigidbody>();
			Add<BuildingBlock>(b, "m_MaxHealth", 2, "m_DestructableType", Destructible.DestructibleType.BuildingBlock,
			"m_RedLadyPrefab", Prefab("Prefabs/RedLady", l => Add<RedLady>(l, "m_Animator", l.AddComponent<Animator>()))); });
		GameObject l_Road = Prefab("Prefabs/Road", r => {
			GameObject l_Building = Child(r, "Building");
			l_Building.transform.localPosition = new Vector3(-20, 0, 0);
			l_Building.AddComponent<BoxCollider>().size = new Vector3(10, 20, 5);
			l_Building.AddComponent<Rigidbody>();
			GameObject l_Base = Child(l_Building, "Base");
			l_Base.AddComponent<MeshRenderer>();
			var l_Build = Add<Building>(l_Building, "m_BuildingBlockPrefab", l_Block, "m_Width", 2, "m_Height", 2, "m_BuildingBase", l_Base, "m_MaxHealth", 1);
			GameObject l_Deco = Child(r, "Hydrant");
			l_Deco.transform.localPosition = new Vector3(-40, 0, 0);
			l_Deco.AddComponent<BoxCollider>();
			l_Deco.AddComponent<Rigidbody>();
			Add<StreetDecoration>(l_Deco, "m_MaxHealth", 1, "m_DestructableType", Destructible.DestructibleType.StreetDecoration, "m_Intact", Child(l_Deco, "Intact"), "m_Damaged", Child(l_Deco, "Damaged"));
			GameObject l_Spawner = Child(r, "Vitamins");
			var l_VitaminSpawner = Add<MegavitaminSpawner>(l_Spawner, "m_MegavitaminPrefab", l_Vitamin, "m_InitialMegavitamins", 3,
				"m_MegavitaminSpawnPoints", Enumerable.Range(0, 3).Select(i => Child(l_Spawner, "Point" + i).transform).ToList());
			Add<Road>(r, "m_Buildings", new List<Building> { l_Build }, "m_VitaminSpawner", l_VitaminSpawner);
		});

		GameObject l_Scene = Inactive("Scene");
		Func<GameObject[]> l_Pieces = () => new[] { l_Piece, l_Piece, l_Piece };
		Func<BuildingBlockManager.EdgeStyle> l_Edges = () => new BuildingBlockManager.EdgeStyle { m_Plain = new BuildingBlockManager.PrefabList { m_Prefabs = l_Pieces() },
			m_Edge = new BuildingBlockManager.PrefabList { m_Prefabs = l_Pieces() }, m_Middle = new BuildingBlockManager.PrefabList { m_Prefabs = l_Pieces() } };
		Add<BuildingBlockManager>(l_Scene,
			"m_SurfaceMaterials", Enumerable.Range(0, 3).Select(i => new BuildingBlockManager.SurfaceMaterials { m_Colors = new List<BuildingBlockManager.ColorMaterials> {
				new BuildingBlockManager.ColorMaterials { m_Materials = Enumerable.Repeat(l_Material, 8).ToArray() } } }).ToArray(),
			"m_BaseEdge", new[] { l_Edges() }, "m_TopEdgeList", new List<BuildingBlockManager.EdgeStyle> { l_Edges() },
			"m_SideEdge", new[] { new BuildingBlockManager.PrefabList { m_Prefabs = l_Pieces() } }, "m_BlockProps", new BuildingProp[8],
			"m_BlockAddOns", Enumerable.Range(0, 3).Select(i => new BuildingBlockManager.PrefabList { m_Prefabs = new GameObject[8] }).ToArray(),
			"m_DamageDecals", new[] { l_Decal, l_Decal }, "m_DecalProjections", Enumerable.Range(0, 2).Select(i => new BuildingBlockManager.DecalStages {
				m_Stages = Enumerable.Range(0, 3).Select(s => ScriptableObject.CreateInstance<LlockhamIndustries.Decals.Projection>()).ToArray() }).ToArray());
		Add<BuildingTemplateManager>(l_Scene);
		FXManager l_FxManager = Add<FXManager>(l_Scene);
		foreach (FieldInfo l_Field in typeof(FXManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			l_Field.SetValue(l_FxManager, l_Field.FieldType == typeof(GameObject) ? l_Fx : (object)new[] { l_Fx });
		Set(l_FxManager, "m_Score", l_ScoreFx);
		Set(l_FxManager, "m_CrisprTrail", l_Trail);
		foreach (string l_Field in new[] { "m_AttackBuilding1", "m_AttackBuilding2", "m_AttackBuilding3" })
			Set(l_FxManager, l_Field, l_AttackFx);
		Add<PoolManagerInfo>(l_Scene, "m_LoadedPoolInfo", new List<PoolManagerInfo.PrefabInfo> { new PoolManagerInfo.PrefabInfo { m_Prefab = l_ScoreFx }, new PoolManagerInfo.PrefabInfo { m_Prefab = l_Decal }, new PoolManagerInfo.PrefabInfo { m_Prefab = l_Trail }, new PoolManagerInfo.PrefabInfo { m_Prefab = l_AttackFx } });
		Add<CameraShake>(l_Scene);
		Add<TutorialManager>(l_Scene);
		Add<InputManager>(l_Scene, "m_InputList", Enumerable.Range(0, 3).Select(i => new InputManager.InputControl { m_ID = (ID)i, m_AttackInput = i == 0 ? KeyCode.Space : KeyCode.None }).ToList());
		Transform l_Anchor = Child(l_Scene, "PlayersAnchor").transform;
		l_Anchor.position = new Vector3(0, 0, 30);
		GameObject l_Rig = Child(l_Scene, "CameraRig");
		GameObject l_Camera = Child(l_Rig, "Main Camera");
		l_Camera.tag = "MainCamera";
		l_Camera.transform.position = new Vector3(-30, 10, 0);
		var l_Controller = Add<CameraController>(l_Rig, "m_Camera", l_Camera.AddComponent<Camera>(), "m_Container", l_Rig.transform,
			"m_CameraMin", Child(l_Rig, "Min").AddComponent<Camera>(), "m_CameraMax", Child(l_Rig, "Max").AddComponent<Camera>());
		Add<LevelManager>(l_Scene, "m_Roads", new List<Road>(), "m_AllAvailableRoad", new List<Road> { l_Road.GetComponent<Road>() }, "m_Root", Child(l_Scene, "Root").transform,
			"m_Camera", l_Controller, "m_VisibleRoad", 3, "m_RandomOffsetPosition_X", 0f, "m_BuildingDebrisPrefab", l_Fx, "m_PlayersAnchor", l_Anchor);
		Monster[] l_Monsters = new[] { "Lizzie", "George", "Ralph" }.Select((n, i) => Monster(l_Scene, n, (ID)i, l_Material)).ToArray();
		Add<GameData>(l_Scene, "m_Lizzie", l_Monsters[0], "m_George", l_Monsters[1], "m_Ralph", l_Monsters[2]);
		l_Scene.SetActive(true);
		Host.Step();
	}

	// A monster as the game scene holds it: body, rigidbody, animator and the monster scripts on the
	// root, an attack zone of each type under its attack collision, and the body parts it points at.
	static Monster Monster(GameObject i_Scene, string i_Name, ID i_ID, Material i_Material)
	{
		GameObject l_Go = Child(i_Scene, i_Name);
		l_Go.transform.position = new Vector3(-30 - 5 * (int)i_ID, 0, 30);
		l_Go.AddComponent<CapsuleCollider>();
		l_Go.AddComponent<Rigidbody>();
		l_Go.AddComponent<Animator>();
		GameObject l_Body = Child(l_Go, "Body");
		l_Body.AddComponent<MeshRenderer>().sharedMaterial = i_Material;
		GameObject l_Zones = Child(l_Go, "Zones");
		var l_List = new List<MonsterAttackZone>();
		foreach (Zone l_Type in Enum.GetValues(typeof(Zone)))
		{
			GameObject l_Zone = Child(l_Zones, l_Type.ToString());
			l_Zone.SetActive(false);
			l_List.Add(Add<MonsterAttackZone>(l_Zone, "m_AttackType", l_Type));
		}
		var l_Monster = Add<Monster>(l_Go, "m_MonsterID", i_ID, "m_Renderer", l_Body.GetComponent<MeshRenderer>(), "m_MaxHealth", 100, "m_DestructableType", Destructible.DestructibleType.Monster);
		Add<MonsterLevel>(l_Go);
		Add<MonsterStateMachine>(l_Go, "m_AttackZones", Add<MonsterAttackCollision>(l_Zones, "m_ListMonsterAttack", l_List), "m_Head", l_Body.transform, "m_Thorax", l_Body.transform,
			"m_LeftShoulder", l_Body.transform, "m_RightShoulder", l_Body.transform, "m_LeftHand", l_Body.transform, "m_RightHand", l_Body.transform,
			"m_ScaledObject", l_Body, "m_HipCollider", Child(l_Go, "Hip"), "m_SkeletonMeshObject", Child(l_Go, "Skeleton"), "m_BonusWinSound", "ui_bonus_win");
		Add<MonsterControl>(l_Go, "m_ID", i_ID);
		return l_Monster;
	}

	// ---- building helpers --------------------------------------------------------------------------

	// A new object kept inactive while its components are added, so they wake together once it is
	// activated.
	static GameObject Inactive(string i_Name)
	{
		var l_Go = new GameObject(i_Name);
		l_Go.SetActive(false);
		return l_Go;
	}

	static GameObject Child(GameObject i_Parent, string i_Name)
	{
		var l_Go = new GameObject(i_Name);
		l_Go.transform.SetParent(i_Parent.transform, false);
		return l_Go;
	}

	// A prefab registered under its resource path; its object is named after the path's last part.
	static GameObject Prefab(string i_Path, Action<GameObject> i_Build)
	{
		GameObject l_Go = Inactive(Path.GetFileName(i_Path));
		i_Build(l_Go);
		Host.RegisterResource(i_Path, l_Go);
		return l_Go;
	}

	static T Asset<T>(params object[] i_Fields) where T : ScriptableObject
	{
		T l_Asset = ScriptableObject.CreateInstance<T>();
		for (int i = 0; i < i_Fields.Length; i += 2)
			Set(l_Asset, (string)i_Fields[i], i_Fields[i + 1]);
		return l_Asset;
	}

	// Adds the component with its inspector values, given as field name and value pairs.
	static T Add<T>(GameObject i_Go, params object[] i_Fields) where T : Component
	{
		T l_Component = i_Go.AddComponent<T>();
		for (int i = 0; i < i_Fields.Length; i += 2)
			Set(l_Component, (string)i_Fields[i], i_Fields[i + 1]);
		return l_Component;
	}
}
