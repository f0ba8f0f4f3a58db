/*
 * Runs the loading screen between the menu and a match. It frees menu-side assets, downloads the
 * active weapon's camo, the weapon, hands, case, enemy, sound and map bundles one after another,
 * and then joins or creates a game room. Each download method only starts a request. Its handler,
 * subscribed in Start, stores the result in shared static registries such as Weapons, Hands,
 * EnemyCharacter, Sounds and GameEnvironment, keeps the objects across scene loads and calls the
 * next step. Room search and creation go through the SocketServer, whose callbacks decide whether
 * to retry, create a room, return to the menu or load the game scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using DankoKozar.Unity.Utils;

/// <summary>
/// Loading-scene driver. Each bundle download finishes in a callback that starts the next step, so
/// the order below is a chain of events rather than sequential code: camo, weapons, default camo,
/// hands, case, enemy, game sounds, weapon sounds, environment, level, then matchmaking.
/// </summary>
public class Matchmaking : MonoBehaviour
{
	/// <summary>
	/// Found by name in Start. If no such object exists it stays null, no download chain starts,
	/// and OnDestroy skips unsubscribing.
	/// </summary>
	private SocketServer ss;
	private int tipIndex;
	private string tipKey;
	public tk2dTextMesh tipText;
	public tk2dTextMesh loadingText;
	public tk2dTextMesh stepText;
	public tk2dUIProgressBar progressBar;
	public LoadingBundle weaponsLoading;
	public LoadingBundle handsLoading;
	public LoadingBundle caseLoading;
	public LoadingBundle enemyLoading;
	public LoadingBundle environmentLoading;
	public LoadingBundle gameSoundLoading;
	public LoadingBundle weaponSoundLoading;
	public LoadingBundle weaponCamoLoading;
	public LoadingLevelBundle levelLoading;
	/// <summary>
	/// The active weapon, read once in Awake. ClearWeaponCamo and the camo, weapon and case steps
	/// use its type, camo and name.
	/// </summary>
	private Weapon weapon;
	
	private void Awake() 
	{
		SAUser.user_loaded = false;
		
		foreach(Weapon w in Weapons.weapons)
		{
			if(w.bundleOptions.model != null)
				w.bundleOptions.model = null;
		}
		
		foreach(Helmet h in Helmets.helmets)
		{
			if(h.bundleOptions.model != null)
				h.bundleOptions.model = null;
		}
		
		weapon = Weapons.GetActiveWeapon();
		
		// Textures of tuning bundles for other weapon types are destroyed and their lists emptied.
		// The active weapon's bundle keeps only textures of its current camo, via ClearWeaponCamo.
		// Passing true to DestroyImmediate lets it destroy assets, not just scene instances.
		foreach(Tunings.TuningBundle bundle in Tunings.tuningsbundle)
		{
			if(bundle.itemType != weapon.type)
			{
				if(bundle.bundleOptions.tex2D.Count != 0)
				{
					for(int i = 0, count = bundle.bundleOptions.tex2D.Count; i < count; i++)
					{
						if(bundle.bundleOptions.tex2D[i] != null)
							UnityEngine.Object.DestroyImmediate(bundle.bundleOptions.tex2D[i], true);
					}
					
					bundle.bundleOptions.tex2D.Clear();
				}
			}
			else
			{
				ClearWeaponCamo(bundle.bundleOptions);
			}
		}
		
		// Menu sound clips are destroyed and the list is cleared. The game and weapon sound lists
		// are filled later by their download handlers.
		for(int i = 0, count = Sounds.menu.sounds.Count; i < count; i++)
		{
			if(Sounds.menu.sounds[i] != null)
				UnityEngine.Object.DestroyImmediate(Sounds.menu.sounds[i], true);
		}
		
		Sounds.menu.sounds.Clear();
	}
	
	private void ClearWeaponCamo(Tunings.BundleOptions bundle)
	{
		// A texture whose name lacks the camo name is destroyed and its slot set to null rather
		// than removed, so the list keeps its length and later loops must skip nulls. Example:
		// with CamoName "desert", [desert_a, forest_a] becomes [desert_a, null].
		for(int j = 0, c = bundle.tex2D.Count; j < c; j++)
		{
			if(bundle.tex2D[j] != null && !bundle.tex2D[j].name.Contains(weapon.CamoName))
			{
				if(bundle.tex2D[j] != null)
					UnityEngine.Object.DestroyImmediate(bundle.tex2D[j], true);
				
				bundle.tex2D[j] = null;
			}
		}
	}
	
	private void Start()
	{
		try
		{
			// GameObject.Find returns null when nothing has that name. The GetComponent call then
			// throws, and the catch turns that into a log and an early return.
			ss = GameObject.Find("SocketServer").GetComponent<SocketServer>();
		}
		catch
		{
			Debug.LogError("Socket Server not found");
			return;
		}
		
		// All handlers are attached before DownloadWeaponCamo starts the chain, so each completion
		// event already has its listener.
		ss.OnGameFinded += OnGameFinded;
		ss.OnJoinedToGame += OnJoinedToGame;
		
		weaponsLoading.OnDownloadedGO += OnWeaponsDownloaded;
		handsLoading.OnDownloadedGO += OnHandsDownloaded;
		caseLoading.OnDownloadedGO += OnCaseDownloaded;
		enemyLoading.OnDownloadedGO += OnEnemyDownloaded;
		gameSoundLoading.OnDownloadedAC += OnDownloadedGameSound;
		weaponSoundLoading.OnDownloadedAC += OnDownloadedWeaponSound;
		weaponCamoLoading.OnDownloadedTex2D += OnWeaponCamoDownloaded;
		environmentLoading.OnDownloadedGO += OnEnvironmentDownloaded;
		levelLoading.onDownloadComplete += OnLevelDownloaded;
		
		DownloadWeaponCamo();
		ShowTipOfTheDay();
	}
	
	private void ShowTipOfTheDay()
	{
		// Counts consecutive tip keys from LOADINGTIP_1 up to 99, stopping at the first missing
		// one, so length ends one past the last index found. Example: if keys 1 to 5 exist, length
		// is 6, and Random.Range(1, 6) picks 1 to 5 because the integer upper bound is exclusive.
		var length = 1;
		for(var i = 1; i < 100; i++)
		{
			if(Localization.GetWord("LOADINGTIP_" + i) == null)
				break;
	
			length++;
		}
		
		tipIndex = UnityEngine.Random.Range(1, length);
		tipKey = "LOADINGTIP_" + tipIndex;
		tipText.text = Localization.GetTranslationForWord(Localization.GetWord(tipKey));
	}
	
	private void FindGame(SniperArena.GameNames map)
	{
		// Battle modes 2 and 3 skip the room search and load the scene at once. OnJoinedToGame
		// then does not load it a second time for these modes.
		if(SniperArena.battle_mode == 2 || SniperArena.battle_mode == 3)
		{
			StartCoroutine("LoadLevel");
		}
		else
		{
			var helmet = Helmets.GetActiveHelmet();
			// A helmet aero tuning whose special value is NEW_GAME or JOKER opens a new room
			// instead of joining one. Every other case searches for an existing room.
			if(helmet.aero_type != 0)
			{
				var tuning = Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, helmet.type, helmet.aero_type);
				if(tuning != null)
				{
					if(tuning.special == "NEW_GAME" || tuning.special == "JOKER")
					{
						ss.CreateGameRoom(map, (byte)SniperArena.battle_mode);
						return;
					}
				}
			}
			
			ss.FindGameRoom(map, (byte)SniperArena.battle_mode);
		}
	}
	
	private void OnGameFinded(bool isSuccess)
	{
		// A failed search falls back to creating a room on the same map and mode. Success needs
		// nothing here, because the join result arrives through OnJoinedToGame.
		if(!isSuccess)
		{
			if(SniperArena.APP_DEBUGMODE)
				Debug.Log("Try to create game");
			
			ss.CreateGameRoom(SniperArena.gametoload, (byte)SniperArena.battle_mode);
		}
	}
	
	private void OnJoinedToGame(bool isSuccess)
	{
		if(isSuccess)
		{
			if(SniperArena.APP_DEBUGMODE)
				Debug.Log("Start loading level");
			
			// For modes 2 and 3, FindGame has already started LoadLevel.
			if((SniperArena.battle_mode != 2 && SniperArena.battle_mode != 3))
				StartCoroutine("LoadLevel");
		}
		else 
		{
			// A failed join sends modes 2 and 3 back to the menu. Other modes search again, and
			// that search can end in a new room through OnGameFinded.
			if(SniperArena.battle_mode == 2 || SniperArena.battle_mode == 3)
			{
				SceneManager.LoadScene("Menu");
			} 
			else
			{
				ss.FindGameRoom(SniperArena.gametoload, (byte)SniperArena.battle_mode);
			}
		}
	}
	
	private IEnumerator LoadLevel()
	{
		var level = string.Empty;
		
		// Maps the selected map to its scene name, for example Map05 to "Game5".
		switch(SniperArena.gametoload)
		{
			case SniperArena.GameNames.Map01:
				level = "Game";
				break;
				
			case SniperArena.GameNames.Map02:
				level = "Game2";
				break;
				
			case SniperArena.GameNames.Map03:
				level = "Game3";
				break;
				
			case SniperArena.GameNames.Map04:
				level = "Game4";
				break;
				
			case SniperArena.GameNames.Map05:
				level = "Game5";
				break;
				
			case SniperArena.GameNames.Map06:
				level = "Game6";
				break;
				
			case SniperArena.GameNames.Map07:
				level = "Game7";
				break;
				
			case SniperArena.GameNames.Map08:
				level = "Game8";
				break;
				
			default:
				Debug.LogError("Map can't be recognized");
				break;
		}
		
		var async = SceneManager.LoadSceneAsync(level);
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAME"));
		// Copies the async progress to the bar each frame, and yield return 0 waits one frame. The
		// loop exits before copying the final progress, so the bar is set to 1 afterwards.
		do 
		{
			progressBar.Value = async.progress;
			yield return 0;
		} while(!async.isDone);
		progressBar.Value = 1f;
		async = null;
	}

	private void DownloadWeaponCamo()
	{
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("CAMO_LOADING"));
		// Commit pushes the new text to the tk2d mesh right away.
		loadingText.Commit();
		// DownloadWeapons is the completion step for this first camo request. DownloadDefaultCamo
		// later swaps it for DownloadHands.
		WeaponCamoDownloader.Instance.DownloadComplete += DownloadWeapons;
		WeaponCamoDownloader.Instance.DownloadCamo(weapon.type, weapon.camo_type);
	}
	
	private void DownloadDefaultCamo()
	{
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("CAMO_LOADING"));
		loadingText.Commit();
		WeaponCamoDownloader.Instance.DownloadComplete -= DownloadWeapons;
		WeaponCamoDownloader.Instance.DownloadComplete += DownloadHands;
		// After the selected camo, camo type 0 is requested for the same weapon, and its
		// completion continues the chain with the hands step.
		WeaponCamoDownloader.Instance.DownloadCamo(weapon.type, 0);
	}

	private void DownloadWeapons()
	{
		WeaponCamoDownloader.Instance.DownloadComplete -= DownloadWeapons;
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEWEAPONS"));
		loadingText.Commit();
		// The lower-cased weapon name appears both in the form data and in the manifest key
		// "gameweapons/<name>", so the version hash belongs to the bundle being requested.
		weaponsLoading.formData = "dir=gameweapons&name=" + weapon.name.ToLower();
		weaponsLoading.version = ManifestDownloader.Instance.GetHash("gameweapons/"+weapon.name.ToLower());
		weaponsLoading.Download();	
	}
	
	private void SetupTexture()
	{
		Texture _tex = null;
		// Picks the first non-null texture whose name contains the selected camo tuning's name. If
		// none matches, _tex stays null and the renderers keep their textures.
		var bundleOptions = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, weapon.type, weapon.camo_type);
		var tuning = Tunings.GetTuning(Tunings.TuningGroups.WeaponCamo, weapon.type, weapon.camo_type);
		foreach(Texture2D t in bundleOptions.tex2D)
		{
			if(t != null && t.name.Contains(tuning.name))
			{	
				_tex = t;
				break;
			}
		}
		
		// Every weapon model is kept across scene loads. Each renderer under a WeaponPart-tagged
		// object gets the camo as _MainTex. Reading Renderer.material gives that renderer its own
		// material instance, so the shared material is not changed.
		foreach(GameObject g in weapon.bundleOptions.gameModel) 
		{
			DontDestroyOnLoad(g);
			
			if(g.tag == "WeaponPart")
			{
				var rends = g.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in rends)
				{
					if(r.material != null && _tex != null)
					{	
						r.material.SetTexture("_MainTex", _tex);
					}
				}
			}
		}
	}

	private void DownloadHands()
	{
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEHANDS"));
		loadingText.Commit();
		// The hands, case, enemy and sound bundles use fixed names. Their manifest key is the same
		// dir and name joined by a slash.
		handsLoading.formData = "dir=hands&name=military";
		handsLoading.version = ManifestDownloader.Instance.GetHash("hands/military");
		handsLoading.Download();
	}
	
	private void DownloadCase()
	{
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMECASE"));
		loadingText.Commit();
		caseLoading.formData = "dir=case&name=case";
		caseLoading.version = ManifestDownloader.Instance.GetHash("case/case");
		caseLoading.Download();
	}	

	private void DownloadEnemy()
	{
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEENEMY"));
		enemyLoading.formData = "dir=enemy&name=enemy";
		enemyLoading.version = ManifestDownloader.Instance.GetHash("enemy/enemy");
		enemyLoading.Download();
	}
	
	private void DownloadGameSound()
	{
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMESOUNDS"));
		loadingText.Commit();
		gameSoundLoading.formData = "dir=sounds&name=game_sounds";
		gameSoundLoading.version = ManifestDownloader.Instance.GetHash("sounds/game_sounds");
		gameSoundLoading.Download();
	}
	
	private void DownloadWeaponSound()
	{
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_WEAPONSOUNDS"));
		loadingText.Commit();
		weaponSoundLoading.formData = "dir=sounds&name=weapon_sounds";
		weaponSoundLoading.version = ManifestDownloader.Instance.GetHash("sounds/weapon_sounds");
		weaponSoundLoading.Download();	
	}
	
	private void DownloadEnvironment()
	{
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEMAP"));
		// ToString("g") gives the enum name and Substring(3) drops "Map". So Map05 becomes
		// "map_05" in the form data, matching the manifest key environment/map_05.
		environmentLoading.formData = "dir=environment&name=map_"+SniperArena.gametoload.ToString("g").Substring (3);
		switch(SniperArena.gametoload)
		{
			case SniperArena.GameNames.Map01:
				environmentLoading.version = ManifestDownloader.Instance.GetHash("environment/map_01");
				environmentLoading.Download();
				break;
			
			case SniperArena.GameNames.Map02:
				environmentLoading.version = ManifestDownloader.Instance.GetHash("environment/map_02");
				environmentLoading.Download();
				break;
				
			case SniperArena.GameNames.Map03:
				environmentLoading.version = ManifestDownloader.Instance.GetHash("environment/map_03");
				environmentLoading.Download();
				break;
				
			case SniperArena.GameNames.Map05:
				environmentLoading.version = ManifestDownloader.Instance.GetHash("environment/map_05");
				environmentLoading.Download();
				break;
			// Map04 and Map06 to Map08 have no environment or level bundle here; they go straight to
			// matchmaking, and Map04's case in OnEnvironmentDownloaded does nothing.
			case SniperArena.GameNames.Map04:
			case SniperArena.GameNames.Map06:
			case SniperArena.GameNames.Map07:
			case SniperArena.GameNames.Map08:
				FindGame(SniperArena.gametoload);
				break;
				
			default:
				Debug.LogError("Map can't be recognized");
				break;
		}
	}
	
	private void OnEnvironmentDownloaded(List<GameObject> gameobjects)
	{
		switch(SniperArena.gametoload)
		{
			case SniperArena.GameNames.Map01:
				// Only the first object of the bundle is used as the map prefab.
				GameEnvironment.environmentGame.mapPrefab = gameobjects[0];
				break;
				
			case SniperArena.GameNames.Map02:
				GameEnvironment.environmentGame2.mapPrefab = gameobjects[0];
				break;
				
			case SniperArena.GameNames.Map03:
				GameEnvironment.environmentGame3.mapPrefab = gameobjects[0];
				break;
				
			case SniperArena.GameNames.Map04:
				break;
			case SniperArena.GameNames.Map05:
				GameEnvironment.environmentGame5.mapPrefab = gameobjects[0];
				break;
				
			default:
				Debug.LogError("Map can't be recognized");
				break;
		}
		
		GameObjectUtil.IterateChildren(gameobjects[0], (GameObject go) =>
	    {
	        // Only objects tagged Ground have their shader reset.
	        if (go.tag == "Ground") 
	        {
				SniperArena.ResetShaderOnlyThis(go);
			}
		}, true);
		
		// The prefab is kept through the change to the game scene and deactivated, so it stays
		// hidden until the game uses it.
		UnityEngine.Object.DontDestroyOnLoad(gameobjects[0]);
		gameobjects[0].SetActive(false);
		DownloadLevelBundle();
	}
	
	private void DownloadLevelBundle()
	{
		loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEMAP"));
		
		levelLoading.zendActionName = "/index/getgameenvironment";
		var mapName = SniperArena.gametoload.ToString("g");
		// The name follows the same rule as the environment bundle, so Map02 becomes level_02.
		levelLoading.formData = "dir=environment&name=level_"+ mapName.Substring(3);
		switch(SniperArena.gametoload)
		{
			case SniperArena.GameNames.Map01:
				levelLoading.version = ManifestDownloader.Instance.GetHash("environment/level_01");
				// If the scene can already be loaded, the download is skipped and
				// onDownloadComplete is invoked directly. That runs OnLevelDownloaded, subscribed
				// in Start, as if the bundle had arrived.
				if(!Application.CanStreamedLevelBeLoaded("Game"))
					levelLoading.DownloadLevel();
				else
					levelLoading.onDownloadComplete();
				break;
			
			case SniperArena.GameNames.Map02:
				levelLoading.version = ManifestDownloader.Instance.GetHash("environment/level_02");
				if(!Application.CanStreamedLevelBeLoaded("Game2"))
					levelLoading.DownloadLevel();
				else
					levelLoading.onDownloadComplete();
				break;
			
			case SniperArena.GameNames.Map03:
				levelLoading.version = ManifestDownloader.Instance.GetHash("environment/level_03");
				if(!Application.CanStreamedLevelBeLoaded("Game3"))
					levelLoading.DownloadLevel();
				else
					levelLoading.onDownloadComplete();
				break;
			
			case SniperArena.GameNames.Map04:
			case SniperArena.GameNames.Map06:
			case SniperArena.GameNames.Map07:
			case SniperArena.GameNames.Map08:
				FindGame(SniperArena.gametoload);
				break;
			
			case SniperArena.GameNames.Map05:
				levelLoading.version = ManifestDownloader.Instance.GetHash("environment/level_05");
				if(!Application.CanStreamedLevelBeLoaded("Game5"))
					levelLoading.DownloadLevel();
				else
					levelLoading.onDownloadComplete();
				break;
				
			default:
				Debug.LogError("Map can't be recognized");
				break;
		}
	}
	
	private void OnLevelDownloaded()
	{
		// The level step ends the chain by starting matchmaking on the selected map.
		FindGame(SniperArena.gametoload);
	}
	
	/// <summary>
	/// The weapon-sound step hands on to the environment bundle, whose handler goes on to the level
	/// bundle.
	/// </summary>
	private void OnDownloadedWeaponSound(List<AudioClip> audioClips)
	{
		Sounds.weapon.sounds = audioClips;
		DownloadEnvironment();
	}
	
	private void OnDownloadedGameSound(List<AudioClip> audioClips)
	{
		Sounds.game.sounds = audioClips;
		DownloadWeaponSound();
	}
	
	private void OnEnemyDownloaded(List<GameObject> gameobjects)
	{
		// Each object is matched by name to the lying, sitting or standing pose. Objects that
		// match none are still kept across scene loads but are not assigned.
		foreach(GameObject g in gameobjects)
		{
			if(g.name.Contains("Enemy_Lying"))
			{
                SniperArena.ResetShaderPrefab(g);
				EnemyCharacter.enemy.lyingPrefab = g;
			}
			else if(g.name.Contains("Enemy_Sit"))
			{
                SniperArena.ResetShaderPrefab(g);
				EnemyCharacter.enemy.sitPrefab = g;
			}
			else if(g.name.Contains("Enemy_Stand"))
			{
                SniperArena.ResetShaderPrefab(g);
				EnemyCharacter.enemy.standPrefab = g;
			}
			
			UnityEngine.Object.DontDestroyOnLoad(g);
		}
      		
		DownloadGameSound();
	}
	
	private void OnCaseDownloaded(List<GameObject> gameobjects)
	{
		// The case model is stored on the active weapon's bundle options and kept hidden across
		// scene loads, as the hands model is.
		SniperArena.ResetShader(gameobjects[0]);
		weapon.bundleOptions.caseModel = gameobjects[0];
		UnityEngine.Object.DontDestroyOnLoad(gameobjects[0]);
		gameobjects[0].SetActive(false);
		DownloadEnemy();
	}
	
	private void OnHandsDownloaded(List<GameObject> gameobjects)
	{
		SniperArena.ResetShader(gameobjects[0]);
		Hands.hands.model = gameobjects[0];
		UnityEngine.Object.DontDestroyOnLoad(gameobjects[0]);
		gameobjects[0].SetActive(false);
		DownloadCase();
	}
	
	private void OnWeaponsDownloaded(List<GameObject> gameobjects)
	{
		// The downloaded list replaces the weapon's game models, and SetupTexture then walks this
		// same list.
		weapon.bundleOptions.gameModel = gameobjects;
		// noCamoTexture is read in the loop below before SetupTexture applies the camo, so it
		// holds the texture of the last renderer visited without the camo.
		foreach(GameObject g in weapon.bundleOptions.gameModel) 
		{
			SniperArena.ResetShader(g);
			UnityEngine.Object.DontDestroyOnLoad(g);
			g.SetActive(false);
			
			if(g.tag == "WeaponPart")
			{
				if(g.GetComponent<Renderer>() != null && g.GetComponent<Renderer>().material != null)
				{
					weapon.noCamoTexture = g.GetComponent<Renderer>().material.GetTexture("_MainTex");
				}
				
				GameObjectUtil.IterateChildren(g, (GameObject go) =>
			    {
					if(go.GetComponent<Renderer>() != null && go.GetComponent<Renderer>().material != null)
			        {
						weapon.noCamoTexture = go.GetComponent<Renderer>().material.GetTexture("_MainTex");
			        }
				}, true);	
		
			}

		}
		SetupTexture();

		DownloadDefaultCamo();
	}
	
	private void OnWeaponCamoDownloaded(List<Texture2D> objects)
	{
		// The downloaded textures replace the camo bundle's list. ClearWeaponCamo then destroys
		// all but those named for the active camo before the weapon step starts.
		var bundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, weapon.type);
		bundle.tex2D = objects;
		ClearWeaponCamo(bundle);
		
		DownloadWeapons();
	}

	private void OnDestroy()
	{
		// ss is null when Start found no SocketServer. Only the socket handlers are removed here;
		// the bundle loader handlers stay attached.
		if(ss != null)
		{
			ss.OnGameFinded -= OnGameFinded;
			ss.OnJoinedToGame -= OnJoinedToGame;
		}
	}
}
