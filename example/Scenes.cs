// The host's part: builds the objects each scene would hold, sets the servers going and logs the
// player in, as the engine, the servers and the login would. The jobs in Program.cs and the tests
// run the game's code on these scenes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Sfs2X;
using GameFileServer;
using Facebook.Unity;

public static class Scenes
{
	/// <summary>
	/// Thirty frames per second; jobs and tests step every frame by this length.
	/// </summary>
	public const float FrameTime = 1f / 30f;
	/// <summary>
	/// ConnectionControl and the direct Connect calls both use this host and port, which are also
	/// where each GameServer listens.
	/// </summary>
	public const string ServerHost = "127.0.0.1";
	public const int ServerPort = 9933;
	/// <summary>
	/// Created once and kept across scenes. Its requested list is cleared at each Begin and read
	/// under a lock.
	/// </summary>
	public static FileServer files;
	/// <summary>
	/// Replaced by a new GameServer at every Begin.
	/// </summary>
	public static GameServer server;

	/// <summary>
	/// A new scene of that name; the file server serves example/bundles (or BUNDLES), a new socket
	/// server runs, and the player is logged in.
	/// </summary>
	public static void Begin(string scene)
	{
		Host.Reset(scene);
		// The file server starts only on the first Begin. BUNDLES, when set, replaces the bundles
		// folder beside the built program.
		if (files == null)
			files = new FileServer(Environment.GetEnvironmentVariable("BUNDLES") ?? Path.Combine(AppContext.BaseDirectory, "bundles"));
		lock (files.requested) files.requested.Clear();
		// Points the game at the local file server and starts input as mouse; Preview changes the
		// input type after Begin.
		SniperArena.FILESERVERADRESS = files.Address;
		SniperArena.inputType = SniperArena.InputType.mouse;
		server = new GameServer(ServerHost, ServerPort);
		// Resets the statics the jobs read back, so one scene's shared links, texts, icons and
		// login values do not carry into the next.
		FB.shared.Clear();
		Localization.words.Clear();
		ServerData.map_icons.Clear();
		// The login has no VIP status, no squad and team 1. The enemies in Game are on team 2.
		SAUser.vip_status = 0;
		SAUser.squad_id = 0;
		SAUser.my_team = 1;
		// Ranger is the active helmet, with a 20-second battery and 3 seconds between scans. Ghost
		// has type 2 and aero type 2.
		Helmets.helmets = new List<Helmet> {
			new Helmet { name = "Ranger", type = 1, active = true, attributes = { battery = 20, frequencyTech = 3 } },
			new Helmet { name = "Ghost", type = 2, aero_type = 2 } };
		// The only weapon is the active M4 of type 1 with camo 3, so the camo job accepts only
		// weapon type 1.
		Weapons.weapons = new List<Weapon> { new Weapon { name = "M4", type = 1, camo_type = 3, ir_bonus = 5, active = true } };
		// Camos 0 and 3 belong to item type 1, the M4. Aero tuning 2 belongs to item type 2,
		// matching Ghost.
		Tunings.tunings = new List<Tunings.Tuning> {
			new Tunings.Tuning { group = Tunings.TuningGroups.WeaponCamo, itemType = 1, type = 0, name = "cam_00" },
			new Tunings.Tuning { group = Tunings.TuningGroups.WeaponCamo, itemType = 1, type = 3, name = "cam_03" },
			new Tunings.Tuning { group = Tunings.TuningGroups.HelmetAero, itemType = 2, type = 2, name = "aero_02", special = "NEW_GAME" } };
		// The tuning bundles start empty in each scene.
		Tunings.tuningsbundle = new List<Tunings.TuningBundle>();
	}

	/// <summary>
	/// The game fetches the manifest at its start; the texts come as the localization job fetches them.
	/// </summary>
	public static void FetchManifestAndTexts()
	{
		// A new handler is added on each call, and it sets only this call's flag. The texts start
		// only after the manifest wait ends.
		bool done = false;
		ManifestDownloader.Instance.DownloadComplete += () => done = true;
		ManifestDownloader.Instance.Download();
		Host.RunUntil(() => done, 10f, FrameTime);
		LocalizationDownloader.Instance.Download();
		// Each of the two waits has a ten-second cap.
		Host.RunUntil(() => !LocalizationDownloader.Instance.IsLoading(), 10f, FrameTime);
	}

	/// <summary>
	/// The active flag is set before parenting. The inactive prefabs made here (the dialogs and the
	/// enemy) are copied later: the message prefab through DialogCamera.CreateDailog, and the enemy
	/// by the Instantiate loop in Game.
	/// </summary>
	public static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	static tk2dTextMesh Text(string name, GameObject parent)
	{
		return Make(name, parent).AddComponent<tk2dTextMesh>();
	}

	/// <summary>
	/// The material is named after the object, so Names prints material names that match the
	/// objects.
	/// </summary>
	static Renderer Mesh<T>(GameObject go, string shader, string tag = null) where T : Renderer, new()
	{
		if (tag != null) go.tag = tag;
		T r = go.AddComponent<T>();
		r.sharedMaterial = new Material(Shader.Find(shader)) { name = go.name };
		return r;
	}

	/// <summary>
	/// Each name becomes an AudioClip of that name, so the sound lists print these names.
	/// </summary>
	public static List<AudioClip> Clips(params string[] names)
	{
		return new List<AudioClip>(Array.ConvertAll(names, n => new AudioClip { name = n }));
	}

	/// <summary>
	/// Holds what the jobs need after building the menu: the Menu component, the centre the dialogs
	/// are parented under, and the Menus root.
	/// </summary>
	public class MenuScene
	{
		public Menu menu;
		public Transform dialogs;
		public GameObject menus;
	}

	/// <summary>
	/// The menu scene: Menu with its bonus dialog prefab, the dialog camera with the message
	/// prefab, ConnectionControl, the SocketServer object and the menu screens.
	/// </summary>
	public static MenuScene Menu(bool connected, params string[] messages)
	{
		Begin("Menu");
		FetchManifestAndTexts();
		// The messages are held on the server before the client connects.
		server.held.AddRange(messages);
		MenuScene s = new MenuScene();

		// The bonus prefab is inactive. Its buttons sit under Buttons, two levels below the root,
		// which the parent.parent lookup in FacebookRankUpShare needs.
		GameObject bonus = Make("BonusDialog", null, false);
		BonusDialog bd = bonus.AddComponent<BonusDialog>();
		bd.header = Text("Header", bonus);
		bd.subHeader = Text("SubHeader", bonus);
		bd.valueText = Text("Value", bonus);
		GameObject buttons = Make("Buttons", bonus);
		bd.getButton = Make("GetButton", buttons).AddComponent<tk2dUIItem>();
		bd.getButtonText = Text("Text", bd.getButton.gameObject);
		bd.facebookButton = Make("FacebookButton", buttons).AddComponent<tk2dUIItem>();
		bd.facebookButtonText = Text("Text", bd.facebookButton.gameObject);

		// This is the only prefab DialogCamera holds. CreateDailog finds it for
		// MessageGirl02Dialog and returns null for any other type.
		GameObject message = Make("MessageGirl02Dialog", null, false);
		MessageGirl02Dialog md = message.AddComponent<MessageGirl02Dialog>();
		md.header = Text("Header", message);
		md.message = Text("Message", message);

		GameObject camera = Make("DialogCamera");
		camera.tag = "DialogCamera";
		DialogCamera dc = camera.AddComponent<DialogCamera>();
		// The centre is where DialogCamera parents new dialogs and also what PrintDialogs walks.
		dc.centerPosition = s.dialogs = Make("Center", camera).transform;
		dc.dialogPrefabs = new GameObject[] { message };

		s.menus = Make("Menus");
		s.menus.AddComponent<MenuNavigateRequest>();
		// Only MainMenu starts active; SquadMenu and MapSelectMenu are made inactive.
		Make("MainMenu", s.menus);
		Make("SquadMenu", s.menus, false);
		Make("MapSelectMenu", s.menus, false);

		ConnectionControl cc = Make("ConnectionControl").AddComponent<ConnectionControl>();
		cc.host = ServerHost;
		cc.port = ServerPort;
		Make("SocketServer").AddComponent<SocketServer>();
		// Without connected, nothing here asks the client to connect.
		if (connected)
			cc.SocketConnect();

		Sounds.menu.sounds = Clips("get_gems");
		Sounds.gameMenu.sounds = Clips("share");
		// Menu is added after the dialog camera, connection and sounds exist, and its bonus prefab
		// is set after AddComponent returns.
		s.menu = Make("Menu").AddComponent<Menu>();
		s.menu.bonusDialogPrefab = bonus;
		return s;
	}

	public class LoadingScene
	{
		public Matchmaking matchmaking;
		public tk2dTextMesh tipText, loadingText, stepText;
	}

	/// <summary>
	/// The loading scene: Matchmaking with its bundle loaders, text meshes and progress bar, and
	/// the SocketServer object, connected; with room, the server holds an open room of that map
	/// and mode.
	/// </summary>
	public static LoadingScene Loading(SniperArena.GameNames map, int mode, bool room)
	{
		Begin("Loading");
		FetchManifestAndTexts();
		// The map and mode are set before the socket connects and before Matchmaking is added.
		SniperArena.gametoload = map;
		SniperArena.battle_mode = mode;
		// The room has 8 places and one user, and its map is the enum member's name. For example,
		// a map enum value X gives the room map "X".
		if (room)
			server.rooms.Add(new Room { map = map.ToString(), mode = (byte)mode, maxUsers = 8, userCount = 1 });
		Make("SocketServer").AddComponent<SocketServer>();
		SocketServer.smartFox.Connect(ServerHost, ServerPort);

		LoadingScene s = new LoadingScene();
		GameObject ui = Make("LoadingUI");
		s.tipText = Text("Tip", ui);
		s.loadingText = Text("Loading", ui);
		s.stepText = Text("Step", ui);
		tk2dUIProgressBar bar = Make("ProgressBar", ui).AddComponent<tk2dUIProgressBar>();
		GameObject loaders = Make("Matchmaking");
		// Every loader is another LoadingBundle on the one Matchmaking object, sharing the step
		// text and progress bar. Only the type differs: five GO, two AC and one Tex2D.
		Func<LoadingBundle.ContentTypes, LoadingBundle> loader = type => {
			LoadingBundle b = loaders.AddComponent<LoadingBundle>();
			b.contenttype = type;
			b.textMesh = s.stepText;
			b.progressBar = bar;
			return b;
		};
		Matchmaking m = s.matchmaking = loaders.AddComponent<Matchmaking>();
		m.tipText = s.tipText;
		m.loadingText = s.loadingText;
		m.stepText = s.stepText;
		m.progressBar = bar;
		m.weaponsLoading = loader(LoadingBundle.ContentTypes.GO);
		m.handsLoading = loader(LoadingBundle.ContentTypes.GO);
		m.caseLoading = loader(LoadingBundle.ContentTypes.GO);
		m.enemyLoading = loader(LoadingBundle.ContentTypes.GO);
		m.environmentLoading = loader(LoadingBundle.ContentTypes.GO);
		m.gameSoundLoading = loader(LoadingBundle.ContentTypes.AC);
		m.weaponSoundLoading = loader(LoadingBundle.ContentTypes.AC);
		m.weaponCamoLoading = loader(LoadingBundle.ContentTypes.Tex2D);
		// The level loader shares the progress bar but gets no step text.
		m.levelLoading = loaders.AddComponent<LoadingLevelBundle>();
		m.levelLoading.progressBar = bar;
		return s;
	}

	public class GameScene
	{
		public GameSpecialDevice device;
		public Renderer[] ground;
		public GameEnemy[] enemies;
		public GameObject lines;
		public tk2dUIItem button;
	}

	/// <summary>
	/// A game scene: the camera with a flare layer, ground, the device with its buttons, black
	/// screen, counter, gun lights, free scope and scan effect under a tk2dCamera, and spawn points
	/// with two enemies of another team.
	/// </summary>
	public static GameScene Game(float hideChance)
	{
		Begin("Game");
		Make("SocketServer").AddComponent<SocketServer>();
		SocketServer.smartFox.Connect(ServerHost, ServerPort);
		Sounds.game.sounds = Clips("vision_activate", "vision_scan", "vision_finish", "vision_deactivate");
		// These render settings get non-default values before the device starts, so the prints at
		// on and off show what the device changed.
		RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f, 1f);
		RenderSettings.skybox = new Material(Shader.Find("Skybox/6 Sided"));
		LightmapSettings.lightmaps = new LightmapData[] { new LightmapData() };
		LightmapSettings.lightProbes = new LightProbes();
		GameScene s = new GameScene();

		GameObject cameraObject = Make("Main Camera");
		Camera camera = cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<FlareLayer>();
		// Both ground meshes carry the Ground tag and use different shaders; Thermal prints these
		// renderers' shader names.
		s.ground = new Renderer[] { Mesh<MeshRenderer>(Make("Terrain"), "Mobile/Bumped Diffuse", "Ground"), Mesh<MeshRenderer>(Make("House"), "Mobile/Diffuse", "Ground") };

		GameObject gui = Make("GUICamera");
		tk2dCamera guicamera = gui.AddComponent<tk2dCamera>();
		gui.AddComponent<tk2dUIManager>();
		GameActionButtons actions = Make("ActionButtons", gui).AddComponent<GameActionButtons>();
		s.button = actions.hideButton = Make("HideButton", actions.gameObject).AddComponent<tk2dUIItem>();
		// The hide button also carries a SpecialButton, whose mask is a progress bar on a child
		// object.
		actions.hideButton.gameObject.AddComponent<SpecialButton>().mask = Make("Mask", actions.hideButton.gameObject).AddComponent<tk2dUIProgressBar>();
		GameObject black = Make("BlackScreen", gui);
		Mesh<MeshRenderer>(black, "Unlit/Transparent");
		// The noise effect starts inactive, and so does its Lines child, whose active state
		// Thermal reads to spot scans.
		GameObject effect = Make("NoiseEffect", gui, false);
		GameSpecialDeviceEffect noise = effect.AddComponent<GameSpecialDeviceEffect>();
		noise.upperBgLine = Make("UpperBgLine", effect).transform;
		noise.lowerBgLine = Make("LowerBgLine", effect).transform;
		noise.background = Make("Background", effect).transform;
		s.lines = noise.lines = Make("Lines", effect, false);
		noise.upperLine = Make("UpperLine", noise.lines).transform;
		noise.lowerLine = Make("LowerLine", noise.lines).transform;

		// The standing enemy prefab has head and body on skinned renderers and the weapon on a
		// plain renderer, each with its own tag and shader.
		GameObject enemy = Make("Enemy_Stand", null, false);
		Mesh<SkinnedMeshRenderer>(Make("Head", enemy), "Enemy/Head", "EnemyMeshHead");
		Mesh<SkinnedMeshRenderer>(Make("Body", enemy), "Enemy/Body", "EnemyMeshBody");
		Mesh<MeshRenderer>(Make("Weapon", enemy), "Enemy/Weapon", "EnemyMeshWeapon");
		enemy.AddComponent<GameEnemy>().team = 2;
		enemy.GetComponent<GameEnemy>().hideChance = hideChance;
		EnemyCharacter.enemy.standPrefab = enemy;
		GameObject points = Make("SpawnPoints");
		GameSpawnPoints spawnPoints = points.AddComponent<GameSpawnPoints>();
		// Makes two copies, Enemy1 and Enemy2, each under its own spawn point and then activated.
		// The prefab stays outside SpawnPoints, so GetEnemies finds only the copies.
		for (int i = 1; i <= 2; i++)
		{
			GameObject e = (GameObject)UnityEngine.Object.Instantiate(enemy);
			e.name = "Enemy" + i;
			e.transform.parent = Make("Point" + i, points).transform;
			e.SetActive(true);
		}
		s.enemies = spawnPoints.GetEnemies();

		// The player stays inactive until every device field is set and is activated last, so its
		// components start with the full setup.
		GameObject player = Make("Player", null, false);
		player.AddComponent<GameScopeControl>().mainCamera = camera;
		GameSpecialDevice d = s.device = player.AddComponent<GameSpecialDevice>();
		d.actionButtons = actions;
		d.guicamera = guicamera;
		d.blackScreen = black.AddComponent<BlackScreen>();
		d.gunLights = Make("GunLights");
		d.spawnPoints = spawnPoints;
		d.counterMesh = Text("Counter", gui);
		d.noiseEffect = noise;
		d.specialColor = new Color(0.1f, 0.1f, 0.3f, 1f);
		d.freeScope = Make("FreeScope");
		d.specialMaterials = new GameSpecialDevice.SpecialMaterials {
			detectedHeadMaterial = new Material(Shader.Find("Thermal/Detected")) { name = "Detected" },
			detectedBodyMaterial = new Material(Shader.Find("Thermal/Detected")) { name = "DetectedBody" },
			hidedMaterial = new Material(Shader.Find("Thermal/Hided")) { name = "Hided" } };
		player.SetActive(true);
		return s;
	}

	public class PreviewScene
	{
		public Menu3DElementInputRotate rotate;
		public tk2dUIItem button;
		public GameObject loader;
	}

	/// <summary>
	/// A menu preview: an element under a tk2dUIItem button with a hidden loader object.
	/// </summary>
	public static PreviewScene Preview(SniperArena.InputType input)
	{
		// Uses the Menu scene name but builds only the preview. The input type is set after Begin,
		// which resets it to mouse.
		Begin("Menu");
		SniperArena.inputType = input;
		Make("GUICamera").AddComponent<tk2dCamera>();
		PreviewScene s = new PreviewScene();
		GameObject preview = Make("Preview");
		s.button = preview.AddComponent<tk2dUIItem>();
		s.rotate = preview.AddComponent<Menu3DElementInputRotate>();
		s.rotate.element = Make("Element", preview).transform;
		// The loader object starts inactive.
		s.rotate.loader = s.loader = Make("Loader", preview, false);
		s.rotate.allowScale = true;
		// One frame runs before returning, so the components have started before any input.
		Host.Frame(FrameTime);
		return s;
	}
}
