/*
 * Game-scene rules (threat, score and tickets, best player, AI, spawners, pools, tutorials) and the asset bundles,
 * missions and the integration-test mode, through the game's own classes joined as the boot object and the game scene join them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using DRAVATRO;
using DRAVATRO.AssetViewer;
using DRAVATRO.Assetbundles;
using DRAVATRO.Missions;
using DRAVATRO.UI;
using DRAVATRO.Window;
using GarleRex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Inspector;

public class GameRulesTests
{
	// Built inactive, so no Awake runs before the caller has set the inspector values; then activated or registered as a prefab.
	static GameObject Inactive(string i_Name, params Type[] i_Components)
	{
		var l_Go = new GameObject(i_Name);
		l_Go.SetActive(false);
		foreach (Type l_Type in i_Components)
			l_Go.AddComponent(l_Type);
		return l_Go;
	}

	static GameObject Prefab(string i_Path, params Type[] i_Components)
	{
		GameObject l_Go = Inactive(Path.GetFileName(i_Path), i_Components);
		Host.RegisterResource(i_Path, l_Go);
		return l_Go;
	}

	static T Data<T>(Action<T> i_Fill) where T : ScriptableObject
	{
		T l_Data = ScriptableObject.CreateInstance<T>();
		i_Fill(l_Data);
		return l_Data;
	}

	// The boot object as the boot host builds it (in wake order) with the managers the game scene's scripts call and the
	// inspector data they need: two threat levels (100, 1000), three monster levels, the loading window. ArcadeGameplayManager wakes
	// but stays disabled: its menu/play flow is the boot's job, and here the game scene is stepped on its own.
	static GameObject Boot(string i_DataFolder = null)
	{
		Host.Reset();
		Host.DataFolder = i_DataFolder ?? Path.Combine(Path.GetTempPath(), "dravatro-rules-" + Guid.NewGuid().ToString("N"));
		GameObject l_Windows = Prefab("Windows", typeof(RectTransform), typeof(Canvas), typeof(Camera));
		l_Windows.GetComponent<Canvas>().worldCamera = l_Windows.GetComponent<Camera>();
		var l_Loading = Prefab("Windows/LoadingWindow", typeof(RectTransform), typeof(LoadingWindow)).GetComponent<LoadingWindow>();
		l_Loading.m_ButtonsToDisable = new EventButton[0];
		l_Loading.m_Layer = new Layer();
		Host.RegisterResource("Windows/WindowInfos", Data<WindowInfos>(d =>
		{
			d.m_Ids = new List<WindowID.ID> { WindowID.ID.LoadingWindow };
			d.m_Assets = new List<ResourcesAsset> { new ResourcesAsset { m_Path = "Windows/LoadingWindow" } };
		}));

		GameObject l_Root = Inactive("ApplicationManager", typeof(ApplicationManager), typeof(CheatsManager), typeof(UpdateManager),
			typeof(PoolManager), typeof(SaveGameManager), typeof(MatrixManager), typeof(ServerRequestManager), typeof(DRAVATRO.Audio.AudioManager),
			typeof(WindowManager), typeof(KaboomManager), typeof(OperatorMenu), typeof(GameSettings), typeof(ThreatManager), typeof(ScoreManager),
			typeof(AIManager), typeof(ArcadeManager), typeof(AsyncSceneManager), typeof(ArcadeGameplayManager));
		l_Root.GetComponent<SaveGameManager>().m_FileVersion = 5;
		l_Root.GetComponent<WindowManager>().m_CanvasDepth = Enum.GetValues(typeof(CanvasType)).Cast<int>().ToList();
		l_Root.GetComponent<GameSettings>().m_MonsterStatsData = Data<MonsterStatsData>(d => d.m_MonsterStatsList =
			Enumerable.Range(0, 3).Select(i => new MonsterStatsData.MonsterStats { m_GroundAttackRange = 4 }).ToList());
		l_Root.GetComponent<ThreatManager>().m_ThreatData = Data<ThreatData>(d => d.m_ThreatInfoByLevel = new[] { 100, 1000 }.Select(t =>
			new ThreatManager.ThreatLevel { m_ThreatUnitsToIncreaseThreatLevel = t, m_InfantrySpawnerInfo = new BaseSpawner.SpawnerInfo() }).ToList());
		l_Root.GetComponent<ScoreManager>().m_ScoreData = Data<ScoreData>(d => { });
		l_Root.GetComponent<AIManager>().m_AIData = Data<AIData>(d => d.m_MonsterPriorityList = Enumerable.Range(0, 3).Select(i =>
			new AIData.MonsterPriority { m_Building = 1, m_Mutagen = 1, m_Killing = 1 }).ToList());
		l_Root.GetComponent<ArcadeGameplayManager>().enabled = false;
		l_Root.SetActive(true);
		Host.Step();
		return l_Root;
	}

	// A monster as the game scene holds it: body, level, state machine with its scaled parts and attack zones.
	static Monster NewMonster(ID i_ID, float i_X)
	{
		GameObject l_Go = Inactive(i_ID.ToString(), typeof(Rigidbody), typeof(CapsuleCollider), typeof(MeshRenderer), typeof(Animator),
			typeof(MonsterStateMachine), typeof(MonsterLevel), typeof(Monster));
		l_Go.transform.position = new Vector3(i_X, 0, 0);
		l_Go.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		var l_SM = l_Go.GetComponent<MonsterStateMachine>();
		foreach (string l_Part in new[] { "m_ScaledObject", "m_HipCollider", "m_SkeletonMeshObject", "m_AttackZones" })
		{
			var l_Child = new GameObject(l_Part);
			l_Child.transform.SetParent(l_Go.transform);
			Set(l_SM, l_Part, l_Part == "m_AttackZones" ? (object)l_Child.AddComponent<MonsterAttackCollision>() : l_Child);
		}
		var l_Monster = Set(l_Go.GetComponent<Monster>(), "m_MaxHealth", 100);
		l_Monster.m_MonsterID = i_ID;
		l_Go.SetActive(true);
		return l_Monster;
	}

	// The game scene as these rules use it: the camera, FX with the score popup pool, the three monsters in GameData
	// (Lizzie x -50, George -30, Ralph -60), and a LevelManager marking the level as loaded; its roads are the level tests' part,
	// so it does not start. Players ready before the scene loads get their monsters, as in the game.
	static Monster[] GameScene()
	{
		var l_Camera = Inactive("Camera", typeof(CameraController)).GetComponent<CameraController>();
		Set(l_Camera, "m_Container", l_Camera.transform);
		foreach (string l_Field in new[] { "m_Camera", "m_CameraMin", "m_CameraMax" })
			Set(l_Camera, l_Field, new GameObject(l_Field).AddComponent<Camera>());
		l_Camera.gameObject.SetActive(true);
		GameObject l_Score = Prefab("FX/Score", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI));
		GameObject l_Fx = Inactive("FX", typeof(FXManager), typeof(PoolManagerInfo));
		Set(l_Fx.GetComponent<FXManager>(), "m_Score", l_Score);
		l_Fx.GetComponent<PoolManagerInfo>().m_LoadedPoolInfo.Add(new PoolManagerInfo.PrefabInfo { m_Prefab = l_Score });
		l_Fx.SetActive(true);
		Monster[] l_Monsters = { NewMonster(ID.One, -50), NewMonster(ID.Two, -30), NewMonster(ID.Three, -60) };
		var l_Data = Inactive("GameData", typeof(GameData)).GetComponent<GameData>();
		Set(Set(Set(l_Data, "m_Lizzie", l_Monsters[0]), "m_George", l_Monsters[1]), "m_Ralph", l_Monsters[2]).gameObject.SetActive(true);
		new GameObject("Level").AddComponent<LevelManager>().enabled = false;
		Host.Step();
		return l_Monsters;
	}

	static Destructible Victim(Destructible.DestructibleType i_Type, float i_X)
	{
		GameObject l_Go = Inactive(i_Type.ToString(), typeof(Rigidbody), typeof(BoxCollider), typeof(Destructible));
		l_Go.transform.position = new Vector3(i_X, 0, 0);
		var l_Victim = Set(l_Go.GetComponent<Destructible>(), "m_MaxHealth", 10);
		l_Victim.ThisDestructableType = i_Type;
		l_Go.SetActive(true);
		return l_Victim;
	}

	static void KillBy(Monster i_Monster)
	{
		Victim(Destructible.DestructibleType.Civil, i_Monster.transform.position.x + 5).OnHit(10, i_Monster.gameObject);
	}

	// Once the countdown has started the game and a monster is alive in a loaded level, the threat rises each second by the
	// time increment and by each kill's value; reaching the next threshold moves the level index and raises OnThreatLevelChange.
	[Fact]
	public void ThreatRisesEachSecondOfPlayAndPerKillAndCrossingAThresholdChangesTheLevel()
	{
		Boot();
		ArcadeManager.Instance.SetPlayerReady(ID.One);
		GameScene();
		ThreatManager l_Threat = ThreatManager.Instance;
		l_Threat.m_ThreatData.m_TimeIncrement = 10;
		l_Threat.m_ThreatData.m_PedestrianDestroy = 85;
		int l_LevelChanges = 0;
		l_Threat.OnThreatLevelChange += () => l_LevelChanges++;
		Host.Run(2.5f);
		Assert.Equal(0f, l_Threat.ThreatValue);

		l_Threat.GameStart = true;
		Host.Run(1.5f);
		Assert.Equal(10f, l_Threat.ThreatValue);
		Victim(Destructible.DestructibleType.Civil, -40).Kill();
		Assert.Equal(95f, l_Threat.ThreatValue);
		Assert.Equal(0, l_LevelChanges);
		Host.Run(1f);
		Assert.Equal(105f, l_Threat.ThreatValue);
		Assert.Equal(1, l_Threat.CurrentThreatIndex);
		Assert.Equal(1, l_LevelChanges);
	}

	// A monster's kill scores its table value with a score popup; the tickets follow the whole score at PointPerTicket, the
	// payout (ScaledTicket) is raised to the operator minimum, made even when a ticket is worth 2, and fixed tickets win outright.
	[Fact]
	public void ScoreTurnsIntoTicketsByPointsPerTicketMinimumAndFixedTickets()
	{
		Boot();
		OperatorMenu l_Operator = OperatorMenu.Instance;
		l_Operator.PointPerTicket = 100;
		l_Operator.MinimumTicket = 3;
		l_Operator.TicketValue = 2;
		ScoreManager.Instance.m_ScoreData.m_PedestrianDestroy = 250;
		ArcadeManager.Instance.SetPlayerReady(ID.One);
		Monster[] l_Monsters = GameScene();
		ScoreManager.ScoreInfos l_Score = ScoreManager.Instance.GetPlayerScoreInfos(ID.One);

		KillBy(l_Monsters[0]);
		Assert.Equal(250, l_Score.Score);
		Assert.Equal(2, l_Score.Ticket);
		Assert.Equal(4, l_Score.ScaledTicket);
		Assert.Equal(1, PoolManager.Instance.GetUsePoolObjectsCount("Score"));
		KillBy(l_Monsters[0]);
		Assert.Equal(5, l_Score.Ticket);
		Assert.Equal(6, l_Score.ScaledTicket);
		l_Operator.FixedTickets = 9;
		Assert.Equal(9, l_Score.ScaledTicket);
	}

	// The best player has the highest score; GetBestAlivePlayer, which moves the HUD marker, compares scores the same way
	// (the first commit kept the last record).
	[Fact]
	public void BestPlayerIsTheHighestScoreForBothLookups()
	{
		Boot();
		ScoreManager.Instance.m_ScoreData.m_PedestrianDestroy = 100;
		ArcadeManager.Instance.SetPlayerReady(ID.One);
		ArcadeManager.Instance.SetPlayerReady(ID.Two);
		Monster[] l_Monsters = GameScene();
		KillBy(l_Monsters[0]);
		KillBy(l_Monsters[0]);
		KillBy(l_Monsters[1]);
		Assert.Equal(ID.One, ScoreManager.Instance.GetBestPlayer());
		Assert.Equal(ID.One, ScoreManager.Instance.GetBestAlivePlayer(false));
		KillBy(l_Monsters[1]);
		KillBy(l_Monsters[1]);
		Assert.Equal(ID.Two, ScoreManager.Instance.GetBestPlayer());
		Assert.Equal(ID.Two, ScoreManager.Instance.GetBestAlivePlayer(false));
	}

	// AI monsters (demo and integration bots): AI on gives every monster an AIBehaviour; each claims the free target of highest
	// value x priority x nearness (one monster per target) and steers toward it; AI off removes them.
	[Fact]
	public void AIManagerGivesEachMonsterAnAIBehaviourThatClaimsTheBestFreeTargetAndRemovesThem()
	{
		Boot();
		AIManager.Instance.m_AIData.m_ValueMutagen = 10;
		AIManager.Instance.m_AIData.m_ValuePedestrian = 20;
		ArcadeManager.Instance.SetPlayerReady(ID.One);
		ArcadeManager.Instance.SetPlayerReady(ID.Two);
		Monster[] l_Monsters = GameScene();
		var l_Pickup = new GameObject("Megavitamin");
		l_Pickup.transform.position = new Vector3(-45, 0, 0);
		AITarget l_PickupTarget = AIManager.Instance.AddTarget(l_Pickup, AITarget.TargetType.Pickup);
		Destructible l_Civil = Victim(Destructible.DestructibleType.Civil, -40);
		l_Civil.AITarget = AIManager.Instance.AddTarget(l_Civil.gameObject, AITarget.TargetType.Enemy);

		AIManager.Instance.SetAIActive(true);
		Host.Step();
		Assert.All(l_Monsters, m => Assert.NotNull(m.GetComponent<AIBehaviour>()));
		AIBehaviour l_Lizzie = l_Monsters[0].GetComponent<AIBehaviour>();
		Assert.Same(l_Civil.AITarget, l_Lizzie.m_Target);
		Assert.Same(l_PickupTarget, l_Monsters[1].GetComponent<AIBehaviour>().m_Target);
		Assert.Equal(1f, l_Lizzie.GetHorizontalAxis());

		AIManager.Instance.SetAIActive(false);
		Host.Step();
		Assert.All(l_Monsters, m => Assert.Null(m.GetComponent<AIBehaviour>()));
	}

	// Spawn settings of a threat level: the cap, a spawn each 0.5 s, the second prefab weighing 1 and the others 0.
	static void Fill(BaseSpawner.SpawnerInfo i_Info, int i_Max, params GameObject[] i_Prefabs)
	{
		i_Info.m_MaxSpawned = i_Max;
		i_Info.m_MinSpawnTime = i_Info.m_MaxSpawnTime = 0.5f;
		i_Info.m_ListSpawnedPrefab = i_Prefabs.Select((p, i) => new BaseSpawner.SpawnerInfo.SpawnedPrefab { m_Prefab = p, m_Weight = i == 1 ? 1 : 0 }).ToList();
	}

	// Enemies: an EnemySpawner set going by its road takes its settings from the current threat level, spawns a prefab picked
	// by weight each spawn time but never more than its cap alive, and swaps to the new level's settings when the level changes.
	[Fact]
	public void EnemySpawnerKeepsItsCapPicksByWeightAndFollowsTheThreatLevel()
	{
		Boot();
		new GameObject("Layers").AddComponent<LayerManager>();
		new GameObject("Enemies").AddComponent<EnemyManager>().m_EnemyData = Data<EnemyData>(d => { });
		GameObject[] l_Prefabs = new[] { "A", "B", "C" }.Select(n =>
			Set(Prefab("Enemies/" + n, typeof(Rigidbody), typeof(BoxCollider), typeof(BaseAICharacter)).GetComponent<BaseAICharacter>(), "m_MaxHealth", 1).gameObject).ToArray();
		List<ThreatManager.ThreatLevel> l_Levels = ThreatManager.Instance.m_ThreatData.m_ThreatInfoByLevel;
		Fill(l_Levels[0].m_InfantrySpawnerInfo, 2, l_Prefabs);
		Fill(l_Levels[1].m_InfantrySpawnerInfo, 1, l_Prefabs[1], l_Prefabs[2]);
		var l_Spawner = Inactive("Spawner", typeof(EnemySpawner)).GetComponent<EnemySpawner>();
		Set(l_Spawner, "m_Path1", new GameObject("Left").transform);
		Set(l_Spawner, "m_Path2", new GameObject("Right").transform);
		l_Spawner.gameObject.SetActive(true);
		Func<string[]> l_Alive = () => l_Spawner.GetComponentsInChildren<BaseAICharacter>().Where(e => !e.Dead).Select(e => e.name).ToArray();

		l_Spawner.Activate();
		Host.Run(3f);
		Assert.Equal(new[] { "B(Clone)", "B(Clone)" }, l_Alive());

		ThreatManager.Instance.ThreatValue = 100;   // level 1
		foreach (BaseAICharacter l_Enemy in l_Spawner.GetComponentsInChildren<BaseAICharacter>())
			l_Enemy.Kill();
		Host.Run(3f);
		Assert.Equal(new[] { "C(Clone)" }, l_Alive());
	}

	// FX: a scene's PoolManagerInfo fills a pool keyed by the prefab name; FXManager takes a copy from it (placed,
	// active, PoolOnStart: the effect listens for poolFx), poolFx hands it back (parked, inactive, PoolOnDestroy: it stops listening,
	// so a second poolFx finds nothing; in this persistent pool a stale listener would take the copy back from its next user).
	[Fact]
	public void PoolManagerHandsOutAPooledEffectAndTakesItBack()
	{
		Boot();
		GameObject l_Spark = Prefab("FX/Spark", typeof(FxEvent));
		GameObject l_Scene = Inactive("Pools", typeof(PoolManagerInfo), typeof(FXManager));
		l_Scene.GetComponent<PoolManagerInfo>().m_LoadedPoolInfo.Add(new PoolManagerInfo.PrefabInfo { m_Prefab = l_Spark, m_Persistent = true });
		l_Scene.SetActive(true);
		Host.Step();
		Assert.Equal(1, PoolManager.Instance.GetFreePoolObjectsCount("Spark"));

		GameObject l_Fx = FXManager.Instance.DisplayFX(l_Spark, new Vector3(1, 2, 3));
		Assert.True(l_Fx.activeSelf);
		Assert.Equal(new Vector3(1, 2, 3), l_Fx.transform.position);
		Assert.Equal(0, PoolManager.Instance.GetFreePoolObjectsCount("Spark"));

		EventManager.TriggerEvent(FxEvent.BaseMessage.poolFx.ToString());
		Assert.False(l_Fx.activeSelf);
		Assert.Equal(new Vector3(-1000, -1000, -1000), l_Fx.transform.position);
		Assert.Equal(0, PoolManager.Instance.GetUsePoolObjectsCount("Spark"));
		EventManager.TriggerEvent(FxEvent.BaseMessage.poolFx.ToString());
		Assert.Equal(1, PoolManager.Instance.GetFreePoolObjectsCount("Spark"));
		Assert.Same(l_Fx, FXManager.Instance.DisplayFX(l_Spark, Vector3.zero));
	}

	// A tutorial of two steps, ending on the action after its second step.
	class TwoStepTutorial : BaseTutorial
	{
		public readonly List<int> m_Entered = new List<int>();

		protected override void InitStateMachine()
		{
			base.InitStateMachine();
			for (int i = 0; i < 2; i++)
			{
				int l_Step = i;
				m_SM.AddState(l_Step);
				m_SM.AddCallback(l_Step, StateMachine.CallbackType.LOAD, () => m_Entered.Add(l_Step));
			}
		}

		public override void Proceed(TutorialAction i_Action)
		{
			if (m_SM.CurrentState == 1)
				FinishTutorial();
			else
				m_SM.SetState(1);
		}
	}

	// Tutorials: after Init a tutorial waits in Deactivated until the GameSettings maximum step duration sends it to its first step,
	// then goes on step by step. TutorialManager cannot host one (CreateTutorial makes none), so the test ticks it as the manager does.
	[Fact]
	public void TutorialMovesOnAfterTheMaximumStepDurationAndThenStepByStep()
	{
		Host.Reset();
		GameObject l_Root = Inactive("ApplicationManager", typeof(CheatsManager), typeof(GameSettings), typeof(TutorialManager));
		l_Root.GetComponent<GameSettings>().m_TutorialStepMaxDuration = 2;
		l_Root.SetActive(true);
		var l_Tutorial = new TwoStepTutorial();
		l_Tutorial.Init(null, TutorialState.Intro);
		Action<int> l_Frames = n => { for (int i = 0; i < n; i++) { Host.Step(0.1f); l_Tutorial.Update(); l_Tutorial.LateUpdate(); } };

		l_Frames(19);
		Assert.Empty(l_Tutorial.m_Entered);
		l_Frames(2);
		Assert.Equal(new[] { 0 }, l_Tutorial.m_Entered);
		l_Tutorial.Proceed(TutorialAction.None);
		l_Frames(1);
		Assert.Equal(new[] { 0, 1 }, l_Tutorial.m_Entered);
		Assert.False(l_Tutorial.IsFinished());
		l_Tutorial.Proceed(TutorialAction.None);
		Assert.True(l_Tutorial.IsFinished());
	}

	// With the local manifest the bundle manager becomes ready; a loading window to a scene loads the bundles listed for it
	// (dependencies first, each shared one counted once per holder) before the scene, and the next scene change releases them.
	[Fact]
	public void LoadingWindowLoadsTheScenesBundlesFromTheLocalManifestAndReleasesThemOnTheNextScene()
	{
		Boot();
		string l_Dir = Application.streamingAssetsPath;
		Directory.CreateDirectory(l_Dir);
		File.WriteAllText(Path.Combine(l_Dir, "windows_manifest"), "ui 0000000000000000000000000000000a shared\n" +
			"level 0000000000000000000000000000000b shared\nshared 0000000000000000000000000000000c\n");
		foreach (string l_Name in new[] { "ui", "level", "shared" })
			File.WriteAllText(Path.Combine(l_Dir, l_Name), l_Name);
		var l_Bundles = new GameObject("Bundles").AddComponent<AssetbundleManager>();
		Host.Step();
		Assert.True(l_Bundles.IsReady);
		Host.RegisterResource("AssetbundleForScene/Test", Data<AssetbundleForScene>(d => d.m_Assetbundles = new List<string> { "ui", "level" }));
		Host.RegisterResource("UI/Logo", new TextAsset("logo"));
		foreach (string l_Scene in new[] { "Navigation", "Test", "ResultScene" })
			Host.RegisterScene(l_Scene);

		LoadingWindow.m_NextScene = SceneID.ID.Test;
		WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		Host.Run(3f);
		Assert.Equal("Test", SceneManager.GetActiveScene().name);
		Assert.Equal(SceneID.ID.Test, AsyncSceneManager.Instance.CurrentScene);
		Assert.False(WindowManager.Instance.WindowOpen(WindowID.ID.LoadingWindow));
		Assert.Equal(new[] { "level", "shared", "ui" }, l_Bundles.m_Bundles.Keys.OrderBy(k => k));
		Assert.Equal(2, l_Bundles.m_Bundles["shared"].m_ReferencedCount);
		Assert.NotNull(new ResourcesAsset { m_Assetbundle = "ui", m_Path = "UI/Logo" }.Load<TextAsset>());

		LoadingWindow.m_NextScene = SceneID.ID.ResultScene;
		WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		Host.Run(3f);
		Assert.Equal("ResultScene", SceneManager.GetActiveScene().name);
		Assert.Empty(l_Bundles.m_Bundles);
	}

	// Three missions of the first tier, then D of the second; each is completed by one point of its type.
	static List<MissionInfo> Missions()
	{
		Func<string, MissionTypeID.ID, MissionTierID.ID, MissionInfo> l_Mission = (n, t, r) =>
			new MissionInfo { m_Name = n, m_Type = t, m_Tier = r, m_FinalFalue = 1, m_OBJECTIVE = MissionInfo.OBJECTIVE.EQUAL_MORE };
		return new List<MissionInfo> { l_Mission("A", MissionTypeID.ID.Type_01, MissionTierID.ID.Tier_01),
			l_Mission("B", MissionTypeID.ID.Type_02, MissionTierID.ID.Tier_01), l_Mission("C", MissionTypeID.ID.Type_02, MissionTierID.ID.Tier_01),
			l_Mission("D", MissionTypeID.ID.Type_02, MissionTierID.ID.Tier_02) };
	}

	static MissionManager BootWithMissions(string i_DataFolder)
	{
		Boot(i_DataFolder);
		var l_Missions = new GameObject("Missions").AddComponent<MissionManager>();
		l_Missions.m_InitialMissions = Missions();
		Host.Step();
		return l_Missions;
	}

	// Missions: a first start fills the three slots from the first tier and saves them; the next start reads the same slots back, and
	// a slot freed by a completed mission is refilled with the one mission not already held (the first commit kept the in-use flag off
	// the saved missions, so after a restart the refill could draw a held or completed mission again).
	[Fact]
	public void MissionManagerFillsItsSlotsSavesThemAndRefillsAFreedSlotWithAMissionNotHeld()
	{
		string l_Folder = Path.Combine(Path.GetTempPath(), "dravatro-rules-" + Guid.NewGuid().ToString("N"));
		int[] l_Slots = BootWithMissions(l_Folder).m_CurrentMissions.ToArray();
		Assert.Equal(new[] { 0, 1, 2 }, l_Slots.OrderBy(i => i));
		Assert.True(File.Exists(ApplicationManager.GetApplicationPersistentDirectory() + "savegame/DRAVATRO.MissionManager.svg"));

		MissionManager l_Missions = BootWithMissions(l_Folder);
		Assert.Equal(l_Slots, l_Missions.m_CurrentMissions);
		l_Missions.Notify(MissionTypeID.ID.Type_01, 1);
		l_Missions.RemoveCompletedMission();
		l_Missions.UpdateCurrentMissions();
		Assert.Equal(new[] { 1, 2, 3 }, l_Missions.m_CurrentMissions.OrderBy(i => i));
	}

	// Missions: a second reset draws only from the fresh list, so a completed mission is not drawn again; a save made before a
	// mission was added loads it at its own index, so the slot refilled with it points at it.
	[Fact]
	public void MissionManagerAfterASecondResetAndFromAnOlderSaveDrawsEachMissionAtItsOwnIndex()
	{
		CoreTests.NewWorld();
		var l_Missions = new GameObject("Missions").AddComponent<MissionManager>();
		l_Missions.m_InitialMissions = Missions();
		Action<MissionTypeID.ID> l_Complete = t => { l_Missions.Notify(t, 1); l_Missions.RemoveCompletedMission(); l_Missions.UpdateCurrentMissions(); };

		l_Missions.ResetData();
		l_Missions.ResetData();
		l_Complete(MissionTypeID.ID.Type_01);
		Assert.Equal(new[] { 1, 2, 3 }, l_Missions.m_CurrentMissions.OrderBy(i => i));
		l_Complete(MissionTypeID.ID.Type_02);
		Assert.Equal(new[] { -1, -1, -1 }, l_Missions.m_CurrentMissions);

		l_Missions.m_InitialMissions.RemoveAt(3);
		l_Missions.ResetData();
		var l_Save = new MemoryStream();
		l_Missions.SaveGame(new BinaryWriter(l_Save));
		l_Missions.m_InitialMissions = Missions();
		l_Save.Seek(0, SeekOrigin.Begin);
		l_Missions.LoadGame(new BinaryReader(l_Save));
		l_Complete(MissionTypeID.ID.Type_01);
		Assert.Equal(new[] { 1, 2, 3 }, l_Missions.m_CurrentMissions.OrderBy(i => i));
	}

	// AnalyseArguments reads the process's own command line, so the boot host runs as a child process with
	// integrationtests=true. The mode logs START ATTRACT MODE, lets the attract loop run for 300 s (the host's screen line at 299 s
	// comes before the end), then starts a world with one to three bots on the cabinet's three seats, with no exception in the
	// seconds after. It is ended here: as the code has it, the mode never quits.
	[Fact]
	public void IntegrationTestModeStartsFromTheCommandLineWithAttractModeThenAWorld()
	{
		string l_Host = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DravatroHost.exe");
		Assert.True(File.Exists(l_Host), "DravatroHost.exe is built next to the tests (project reference to the host)");
		string l_Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dravatro-rules-" + Guid.NewGuid().ToString("N"))).FullName;
		var l_Lines = new List<string>();
		var l_Start = new ProcessStartInfo("mono", "\"" + l_Host + "\" integrationtests=true")
			{ WorkingDirectory = l_Folder, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
		using (Process l_Process = Process.Start(l_Start))
		{
			l_Process.OutputDataReceived += (s, e) => { lock (l_Lines) l_Lines.Add(e.Data ?? ""); };
			l_Process.BeginOutputReadLine();
			l_Process.StandardInput.Write("299\nscreen\n5\nscreen\n");
			l_Process.StandardInput.Flush();
			// Counted under the lock, as the output handler adds lines on its own thread.
			Func<int> l_Screens = () => { lock (l_Lines) return l_Lines.Count(l => l.StartsWith("Windows:")); };
			for (int i = 0; i < 600 && l_Screens() < 2 && !l_Process.HasExited; i++)
				System.Threading.Thread.Sleep(500);
			if (!l_Process.HasExited)
				l_Process.Kill();
		}
		lock (l_Lines)
		{
			Func<string, int> l_At = m => l_Lines.FindIndex(l => l == m || l.StartsWith("Windows:") && m == "Windows:");
			Assert.InRange(l_At("START ATTRACT MODE"), 0, l_At("Windows:"));
			Assert.True(l_At("Windows:") < l_At("START ATTRACT MODE ENDED"));
			Assert.True(l_At("START ATTRACT MODE ENDED") < l_At("START WORLD"));
			Assert.Contains(l_Lines.Skip(l_At("START WORLD")), l => l.StartsWith("ID : ") && l.Contains(" / Can Join"));
			Assert.DoesNotContain(l_Lines.Skip(l_At("START WORLD")), l => l.Contains("Exception"));
		}
	}
}
