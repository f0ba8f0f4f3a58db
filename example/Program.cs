// The start: dotnet run --project example -- JOB ARGS. Each job builds its scene (Scenes.cs), runs
// frames, gives the input and prints what the game's code did. The README lists the jobs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

public static class Program
{
	/// <summary>
	/// Every job steps the host by this fixed frame length of 1/30 s, so a ten-second limit is 300
	/// frames and Time.time is the same on every run.
	/// </summary>
	const float dt = Scenes.FrameTime;

	/// <summary>
	/// The first argument picks the job, and the rest, as a, go to it. An empty argument list gives
	/// the job name "", which falls to the usage line and returns 2. A job that reads a[0] or a[1]
	/// throws when too few arguments are given, and so does a parse on a bad number or enum name.
	/// Any job that runs returns 0.
	/// </summary>
	public static int Main(string[] args)
	{
		string job = args.Length > 0 ? args[0] : "";
		string[] a = args.Skip(1).ToArray();
		switch (job)
		{
			case "platform": Platform(int.Parse(a[0])); break;
			case "localization": LocalizationJob(a); break;
			case "helmet": Helmet(int.Parse(a[0])); break;
			case "camo": Camo(int.Parse(a[0]), int.Parse(a[1])); break;
			case "mapicon": MapIcon(a[0]); break;
			case "territory": Territory(int.Parse(a[0])); break;
			// The third argument must be the exact member name of LoadingBundle.ContentTypes, such
			// as GO, AC or Tex2D, because Enum.Parse is called without ignoring case.
			case "bundle": Bundle(a[0], a[1], (LoadingBundle.ContentTypes)Enum.Parse(typeof(LoadingBundle.ContentTypes), a[2])); break;
			case "level": Level(a[0]); break;
			case "menu": MenuJob(a); break;
			case "menu-offline": MenuOffline(); break;
			case "squad": Navigate(int.Parse(a[0]), true); break;
			case "map": Navigate(0, false); break;
			// The word "room" anywhere among the job's arguments makes the loading scene hold an
			// open room of that map and mode.
			case "matchmaking": MatchmakingJob((SniperArena.GameNames)Enum.Parse(typeof(SniperArena.GameNames), a[0]), int.Parse(a[1]), a.Contains("room")); break;
			// When only the seconds are given, the enemies' hide chance is 30.
			case "thermal": Thermal(float.Parse(a[0]), a.Length > 1 ? float.Parse(a[1]) : 30f); break;
			// Touch is chosen only for the exact word "touch", and anything else means mouse. Then
			// come dx, dy, the frame count and an optional "scroll" word.
			case "preview": Preview(a[0] == "touch" ? SniperArena.InputType.touch : SniperArena.InputType.mouse, float.Parse(a[1]), float.Parse(a[2]), int.Parse(a[3]), a.Contains("scroll")); break;
			default:
				Console.WriteLine("usage: dotnet run --project example -- JOB ARGS (see README.md)");
				return 2;
		}
		return 0;
	}

	/// <summary>
	/// Joins the object names with commas, and a null entry prints as (none). For example, a
	/// texture named cam followed by a null prints "cam, (none)".
	/// </summary>
	static string Names<T>(IEnumerable<T> objs) where T : UnityEngine.Object
	{
		return string.Join(", ", objs.Select(o => o == null ? "(none)" : o.name));
	}

	/// <summary>
	/// The camera width uses integer math at 4:3. Height 768 gives 1024, and height 100 gives 400 /
	/// 3 = 133. One frame runs so ToolkitPlatform can act before the platform and scene are read.
	/// </summary>
	static void Platform(int height)
	{
		Host.Reset("Start");
		Scenes.Make("Camera").AddComponent<tk2dCamera>().TargetResolution = new Vector2(height * 4 / 3, height);
		Scenes.Make("ToolkitPlatform").AddComponent<ToolkitPlatform>();
		Host.Frame(dt);
		Console.WriteLine("platform " + tk2dSystem.CurrentPlatform);
		Console.WriteLine("scene " + Host.activeScene);
	}

	/// <summary>
	/// Every download job starts here: a fresh Prepare scene, then the manifest and texts. Later
	/// steps read the manifest hashes and the words from these.
	/// </summary>
	static void Downloads()
	{
		Scenes.Begin("Prepare");
		Scenes.FetchManifestAndTexts();
	}

	/// <summary>
	/// A key missing from the loaded texts prints (missing). A key that is present but lacks the
	/// current language prints an empty text, because GetTranslationForWord returns "" then.
	/// </summary>
	static void LocalizationJob(string[] keys)
	{
		Downloads();
		foreach (string key in keys)
			Console.WriteLine(key + ": " + (Localization.GetWord(key) == null ? "(missing)" : Localization.GetTranslationForWord(Localization.GetWord(key))));
	}

	/// <summary>
	/// The helmet must be in the login's list, so an unknown type never starts a download. Success
	/// is read from the helmet's bundle model, which stays null when nothing arrived within the
	/// ten-second cap.
	/// </summary>
	static void Helmet(int type)
	{
		Downloads();
		Helmet h = Helmets.GetHelmetViaType(type);
		if (h == null) { Console.WriteLine("no helmet of type " + type); return; }
		HelmetDownloader.Instance.DownloadHelmet(type);
		Host.RunUntil(() => !HelmetDownloader.Instance.IsLoading(), 10f, dt);
		Console.WriteLine("helmet " + h.name + ": " + (h.bundleOptions.model == null ? "download failed" : "model " + h.bundleOptions.model.name));
	}

	/// <summary>
	/// Only weapon type 1 exists in the login that Begin sets. The textures are read back through
	/// the WeaponCamo tuning bundle for this weapon and camo, and an empty list is reported as a
	/// failure.
	/// </summary>
	static void Camo(int weaponType, int camoType)
	{
		Downloads();
		if (Weapons.GetWeaponViaType(weaponType) == null) { Console.WriteLine("no weapon of type " + weaponType); return; }
		WeaponCamoDownloader.Instance.DownloadCamo(weaponType, camoType);
		Host.RunUntil(() => !WeaponCamoDownloader.Instance.IsLoading(), 10f, dt);
		List<Texture2D> textures = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, weaponType, camoType).tex2D;
		Console.WriteLine(textures.Count == 0 ? "download failed" : "textures " + Names(textures));
	}

	/// <summary>
	/// Success means map_icons gained an entry under the map name. Begin clears that table, so an
	/// entry from an earlier scene cannot count.
	/// </summary>
	static void MapIcon(string map)
	{
		Downloads();
		MapIconDownloader.Instance.Download(map);
		Host.RunUntil(() => !MapIconDownloader.Instance.IsLoading(), 10f, dt);
		Console.WriteLine(ServerData.map_icons.ContainsKey(map) ? "icon " + ServerData.map_icons[map].name : "download failed");
	}

	/// <summary>
	/// The territory is built with only its id, and the icon is read back from this same object
	/// after the wait.
	/// </summary>
	static void Territory(int id)
	{
		Downloads();
		WarTerritory t = new WarTerritory { id = id };
		TerritoryIconDownloader.Instance.Download(t);
		Host.RunUntil(() => !TerritoryIconDownloader.Instance.IsLoading(), 10f, dt);
		Console.WriteLine(t.territory_icon == null ? "download failed" : "icon " + t.territory_icon.name);
	}

	/// <summary>
	/// Builds a LoadingBundle by hand. For example, dir weapons and name m4 send
	/// "dir=weapons&amp;name=m4" and use the manifest hash of "weapons/m4" as the version. The
	/// three content handlers and the error handler all write the one result variable, and the
	/// first write ends the wait.
	/// </summary>
	static void Bundle(string dir, string name, LoadingBundle.ContentTypes type)
	{
		Downloads();
		LoadingBundle b = Scenes.Make("Bundle").AddComponent<LoadingBundle>();
		b.formData = "dir=" + dir + "&name=" + name;
		b.contenttype = type;
		b.dontUseMessages = true;
		b.version = ManifestDownloader.Instance.GetHash(dir + "/" + name);
		string result = null;
		b.OnDownloadedGO += objs => result = Names(objs);
		b.OnDownloadedAC += objs => result = Names(objs);
		b.OnDownloadedTex2D += objs => result = Names(objs);
		b.OnDownloadError += () => result = "download failed";
		b.Download();
		// If no event fires within ten seconds, result stays null, and the line prints the type
		// with nothing after the colon.
		Host.RunUntil(() => result != null, 10f, dt);
		Console.WriteLine(type + ": " + result);
	}

	/// <summary>
	/// Each scene path in the level bundle is cut to its file name without extension before the
	/// check. For example, "Assets/Scenes/Desert.unity" is checked as "Desert".
	/// </summary>
	static void Level(string name)
	{
		Downloads();
		LoadingLevelBundle l = Scenes.Make("Level").AddComponent<LoadingLevelBundle>();
		l.formData = "dir=environment&name=" + name;
		l.version = ManifestDownloader.Instance.GetHash("environment/" + name);
		bool done = false;
		l.onDownloadComplete += () => done = true;
		l.DownloadLevel();
		Host.RunUntil(() => done, 10f, dt);
		// The wait also ends at its ten-second cap, so the static bundle is tested rather than the
		// done flag.
		if (LoadingLevelBundle.levelAssetBundle == null) { Console.WriteLine("download failed"); return; }
		foreach (string scene in LoadingLevelBundle.levelAssetBundle.GetAllScenePaths())
		{
			string level = System.IO.Path.GetFileNameWithoutExtension(scene);
			Console.WriteLine("scene " + level + " can be loaded: " + Application.CanStreamedLevelBeLoaded(level));
		}
	}

	/// <summary>
	/// Prints one line per child of the dialog centre. A child with a BonusDialog shows its five
	/// texts, and every other child must hold a MessageGirl02Dialog.
	/// </summary>
	public static void PrintDialogs(Transform dialogs)
	{
		for (int i = 0; i < dialogs.childCount; i++)
		{
			GameObject d = dialogs.GetChild(i).gameObject;
			BonusDialog bd = d.GetComponent<BonusDialog>();
			MessageGirl02Dialog md = d.GetComponent<MessageGirl02Dialog>();
			if (bd != null)
				Console.WriteLine("bonus dialog: " + bd.header.text + " | " + bd.subHeader.text + " | " + bd.valueText.text + " | [" + bd.getButtonText.text + "] [" + bd.facebookButtonText.text + "]");
			else
				Console.WriteLine("message dialog: " + md.header.text + " | " + md.message.text);
		}
	}

	/// <summary>
	/// The given texts are held on the server before the menu connects. One frame turns them into
	/// dialogs, then each bonus dialog gets a share click followed by a Get click. A second frame
	/// runs before the shared links, sounds, requests and the dialogs still open are printed.
	/// </summary>
	static void MenuJob(string[] messages)
	{
		Scenes.MenuScene s = Scenes.Menu(true, messages);
		Host.Frame(dt);
		PrintDialogs(s.dialogs);
		// The bonus dialogs are collected once, before any click.
		foreach (BonusDialog bd in s.dialogs.GetComponentsInChildren<BonusDialog>())
		{
			bd.facebookButton.Click();
			bd.getButton.Click();
		}
		Host.Frame(dt);
		Console.WriteLine("shared: " + string.Join(", ", FB.shared));
		Console.WriteLine("sounds: " + string.Join(", ", Host.audio));
		Console.WriteLine("requests: " + string.Join(", ", Scenes.server.requests));
		Console.WriteLine("dialogs left open: " + s.dialogs.childCount);
		PrintDialogs(s.dialogs);
	}

	/// <summary>
	/// No SocketConnect call is made here. 10.1 s is 303 frames of dt, a few frames past the ten
	/// seconds named in the second line.
	/// </summary>
	static void MenuOffline()
	{
		Scenes.Menu(false);
		Console.WriteLine("connected at start: " + SocketServer.smartFox.IsConnected);
		Host.RunUntil(() => false, 10.1f, dt);
		Console.WriteLine("connected after ten seconds: " + SocketServer.smartFox.IsConnected);
	}

	/// <summary>
	/// The squad id is set before the first frame, so the menu's start already sees it. The map job
	/// passes 0, the same value Begin sets.
	/// </summary>
	static void Navigate(int squad, bool toSquad)
	{
		Scenes.MenuScene s = Scenes.Menu(true);
		SAUser.squad_id = squad;
		Host.Frame(dt);
		if (toSquad) s.menu.GoToSquadMenu(); else s.menu.GoToMapMenu();
		Host.RunUntil(() => false, 1f, dt);
		// Reports which of the three menu screens GameObject.Find returns after one second of
		// frames.
		foreach (GameObject screen in new[] { "MainMenu", "SquadMenu", "MapSelectMenu" }.Select(GameObject.Find).Where(g => g != null))
			Console.WriteLine("menu shown: " + screen.name);
		Console.WriteLine("squad " + MenuSquad.squadID + ", section " + MenuSquad.currentSection);
	}

	/// <summary>
	/// Runs up to thirty seconds until the active scene is no longer Loading. It then prints what
	/// each loader filled in: weapon parts and textures, camos, hands, case, enemy poses, sounds,
	/// the map prefab and the server rooms.
	/// </summary>
	static void MatchmakingJob(SniperArena.GameNames map, int mode, bool room)
	{
		Scenes.LoadingScene s = Scenes.Loading(map, mode, room);
		// The weapon is taken before the run: the active M4 from Begin's login.
		Weapon w = Weapons.GetActiveWeapon();
		string shown = null, step = null;
		Host.RunUntil(() => {
			// shown and step hold the last printed text, so a text prints once each time it
			// changes. An empty text is never printed and leaves the last value in place.
			if (s.loadingText.text != shown && s.loadingText.text != "") Console.WriteLine("loading text: " + (shown = s.loadingText.text));
			if (s.stepText.text != step && s.stepText.text != "") Console.WriteLine("bundle text: " + (step = s.stepText.text));
			return Host.activeScene != "Loading";
		}, 30f, dt);
		Console.WriteLine("tip: " + s.tipText.text);
		// The request list is read under the file server's own lock, the same lock Begin clears it
		// under.
		lock (Scenes.files.requested) Console.WriteLine("bundles fetched: " + string.Join(", ", Scenes.files.requested));
		foreach (GameObject part in w.bundleOptions.gameModel)
			Console.WriteLine("weapon part " + part.name + ", textures " + Names(part.GetComponentsInChildren<Renderer>().Select(r => r.material.GetTexture("_MainTex"))));
		foreach (Tunings.TuningBundle b in Tunings.tuningsbundle)
			Console.WriteLine("camo textures of camo " + b.type + ": " + Names(b.bundleOptions.tex2D));
		Console.WriteLine("texture without camo: " + (w.noCamoTexture == null ? "(none)" : w.noCamoTexture.name));
		Console.WriteLine("hands: " + Names(new[] { Hands.hands.model }) + "; case: " + Names(new[] { w.bundleOptions.caseModel }));
		Console.WriteLine("enemy prefabs: " + Names(new[] { EnemyCharacter.enemy.standPrefab, EnemyCharacter.enemy.sitPrefab, EnemyCharacter.enemy.lyingPrefab }));
		Console.WriteLine("game sounds: " + Names(Sounds.game.sounds) + "; weapon sounds: " + Names(Sounds.weapon.sounds));
		// This array is indexed by the map enum's integer value: 0, 1 and 2 are the first three
		// environments, 3 is null and 4 is environmentGame5. An index of 3, or of 5 and above,
		// prints (none).
		GameEnvironment[] envs = { GameEnvironment.environmentGame, GameEnvironment.environmentGame2, GameEnvironment.environmentGame3, null, GameEnvironment.environmentGame5 };
		int index = (int)map;
		Console.WriteLine("map prefab: " + (index < envs.Length && envs[index] != null ? Names(new[] { envs[index].mapPrefab }) : "(none)"));
		foreach (Sfs2X.Room r in Scenes.server.rooms)
			Console.WriteLine("room " + r.map + " mode " + r.mode + ": " + r.userCount + "/" + r.maxUsers + " players");
		Console.WriteLine("scene loaded: " + Host.activeScene);
	}

	/// <summary>
	/// Space is held for exactly one frame to switch the device. The run then lasts the given
	/// seconds, and the time is printed at each state change, counter change and scan end.
	/// </summary>
	static void Thermal(float seconds, float hideChance)
	{
		Scenes.GameScene s = Scenes.Game(hideChance);
		GameSpecialDevice d = s.device;
		Host.Frame(dt);
		Host.keys.Add(KeyCode.Space);
		Host.Frame(dt);
		Host.keys.Clear();
		GameSpecialDevice.States state = d.state;
		string counter = d.counterMesh.text;
		bool lines = false;
		Console.WriteLine(Time.time.ToString("F2") + " " + state + ", counter " + counter);
		// The predicate always returns false, so the run lasts the whole time limit.
		Host.RunUntil(() => {
			if (d.state != state)
			{
				state = d.state;
				Console.WriteLine(Time.time.ToString("F2") + " " + state);
				// At on and off, the ground shaders, ambient light, lightmaps, skybox, flare layer
				// and gun lights are printed, so the two ends of the vision can be compared.
				if (state == GameSpecialDevice.States.on || state == GameSpecialDevice.States.off)
					Console.WriteLine("  ground shaders: " + string.Join(", ", s.ground.Select(r => r.material.shader.name)) + "; ambient " + RenderSettings.ambientLight
						+ "; lightmaps " + (LightmapSettings.lightmaps != null) + ", skybox " + (RenderSettings.skybox != null) + ", flare layer " + Camera.FindObjectOfType<FlareLayer>().enabled + ", gun lights " + d.gunLights.activeSelf);
			}
			if (d.counterMesh.text != counter) Console.WriteLine(Time.time.ToString("F2") + " counter " + (counter = d.counterMesh.text));
			// lines holds the previous frame's Lines state. A change from active to inactive marks
			// the end of a scan, and each enemy's materials are printed then.
			if (lines && !s.lines.activeSelf)
				foreach (GameEnemy e in s.enemies)
					Console.WriteLine(Time.time.ToString("F2") + " scan: " + e.name + " " + Names(e.GetComponentsInChildren<Renderer>().Select(r => r.sharedMaterial)));
			lines = s.lines.activeSelf;
			return false;
		}, seconds, dt);
		foreach (GameEnemy e in s.enemies)
			Console.WriteLine("after: " + e.name + " " + Names(e.GetComponentsInChildren<Renderer>().Select(r => r.sharedMaterial)));
		Console.WriteLine("IR work times: " + string.Join(", ", Scenes.server.requests));
		Console.WriteLine("sounds: " + string.Join(", ", Host.audio));
	}

	/// <summary>
	/// Uses one of four inputs: the mouse wheel, a two-finger spread, a mouse drag or a one-finger
	/// drag. The button is pressed for every input except the wheel. The element is read once after
	/// the input and again after resetTime plus two idle seconds.
	/// </summary>
	static void Preview(SniperArena.InputType input, float dx, float dy, int frames, bool scroll)
	{
		Scenes.PreviewScene s = Scenes.Preview(input);
		Transform element = s.rotate.element;
		// The wheel needs both scroll and mouse. Scroll with touch takes the two-finger branch
		// instead.
		bool wheel = scroll && input == SniperArena.InputType.mouse;
		if (!wheel) s.button.Press(0);
		for (int i = 0; i < frames; i++)
		{
			// In the spread, finger 1 moves 10 px right per frame from x 600 while finger 0 stays
			// at 500. On frame 3 the gap is 630 − 500 = 130, against 100 at the start.
			if (wheel) Host.axes["Mouse ScrollWheel"] = 0.1f;
			else if (scroll) Host.touches = new List<Touch> { new Touch { fingerId = 0, position = new Vector2(500, 400) }, new Touch { fingerId = 1, position = new Vector2(600 + i * 10, 400) } };
			else if (input == SniperArena.InputType.mouse) { Host.axes["Mouse X"] = dx; Host.axes["Mouse Y"] = dy; }
			else Host.touches = new List<Touch> { new Touch { fingerId = 0, deltaPosition = new Vector2(dx, dy), deltaTime = dt, position = new Vector2(700, 400) } };
			Host.Frame(dt);
		}
		// All input is cleared and the button released before the idle phase, so the reset runs
		// with no input.
		Host.axes.Clear();
		Host.touches.Clear();
		s.button.Release();
		Console.WriteLine("after input: rotation " + element.localRotation.eulerAngles + ", scale " + element.localScale);
		Host.RunUntil(() => false, s.rotate.resetTime + 2f, dt);
		Console.WriteLine("after idle: rotation " + element.localRotation.eulerAngles + ", scale " + element.localScale);
	}
}
