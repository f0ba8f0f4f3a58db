using System.Linq;
using Sfs2X;
using UnityEngine;
using Xunit;

public class MatchmakingTests
{
	static bool Play()
	{
		return Host.RunUntil(() => Host.activeScene != "Loading", 30f);
	}

	static string[] Fetched()
	{
		lock (Scenes.files.requested) return Scenes.files.requested.ToArray();
	}

	[Fact]
	public void TheChainDeliversEveryStepThenJoinsTheOpenRoomAndLoadsTheGame()
	{
		Scenes.LoadingScene s = Scenes.Loading(SniperArena.GameNames.Map01, 0, true);
		Assert.True(Play());
		Assert.Equal("Game", Host.activeScene);
		// The order of this list is the order of the chain's steps: the manifest and texts, the
		// camo and weapon, hands, case, enemy, sounds, and finally the map's environment and level
		// bundles.
		Assert.Equal(new[] { "manifest/manifest", "localizations/localizations", "weaponcamouflages/m4_cam_03", "gameweapons/m4",
			"weaponcamouflages/m4_cam_00", "hands/military", "case/case", "enemy/enemy", "sounds/game_sounds", "sounds/weapon_sounds",
			"environment/map_01", "environment/level_01" }, Fetched());
		Room room = Scenes.server.rooms.Single();
		// A user count of 2 shows the player joined the open room that was already there instead
		// of creating a new one.
		Assert.Equal(2, room.userCount);
		Weapon w = Weapons.GetActiveWeapon();
		Assert.Equal(new[] { "m4_body", "m4_scope" }, w.bundleOptions.gameModel.Select(g => g.name));
		// The assertion goes through Object's == operator, so it also fails for a model that has
		// been destroyed.
		Assert.All(w.bundleOptions.gameModel, g => Assert.False(g == null));
		// Objects of an earlier run are destroyed, and a destroyed object equals null.
		Assert.True(Hands.hands.model != null && w.bundleOptions.caseModel != null && EnemyCharacter.enemy.lyingPrefab != null);
		Assert.Equal("military", Hands.hands.model.name);
		Assert.Equal("case", w.bundleOptions.caseModel.name);
		Assert.Equal("Enemy_Lying", EnemyCharacter.enemy.lyingPrefab.name);
		Assert.Equal(4, Sounds.game.sounds.Count);
		Assert.Equal("m4_shot", Sounds.weapon.sounds[1].name);
		GameObject map = GameEnvironment.environmentGame.mapPrefab;
		Assert.Equal("map_01", map.name);
		// The map prefab must still exist but be inactive.
		Assert.False(map == null || map.activeSelf);
		Assert.Equal("Loading game", s.loadingText.text);
	}

	[Fact]
	public void NoCamoTextureIsTheWeaponsOwnAndTheCamoIsApplied()
	{
		Scenes.Loading(SniperArena.GameNames.Map01, 0, true);
		Assert.True(Play());
		Weapon w = Weapons.GetActiveWeapon();
		Assert.Equal("m4_scope", w.noCamoTexture.name);
		Assert.All(w.bundleOptions.gameModel.SelectMany(g => g.GetComponentsInChildren<Renderer>()),
			r => Assert.Equal("m4_cam_03", r.material.GetTexture("_MainTex").name));
	}

	[Fact]
	public void WithNoOpenRoomARoomIsCreated()
	{
		Scenes.Loading(SniperArena.GameNames.Map05, 1, false);
		// Neither room can be joined: the first has mode 0 while the game asks for mode 1, and the
		// mode 1 room is full at 1 of 1, so a third room is created.
		Scenes.server.rooms.Add(new Room { map = "Map05", mode = 0, maxUsers = 8 });
		Scenes.server.rooms.Add(new Room { map = "Map05", mode = 1, maxUsers = 1, userCount = 1 });
		Assert.True(Play());
		Assert.Equal("Game5", Host.activeScene);
		Assert.True(GameEnvironment.environmentGame5.mapPrefab != null);
		Assert.Equal("map_05", GameEnvironment.environmentGame5.mapPrefab.name);
		Room created = Scenes.server.rooms.Last();
		Assert.Equal(3, Scenes.server.rooms.Count);
		// The created room carries the map name, the mode as a byte and the player as its only
		// user.
		Assert.Equal(new object[] { "Map05", (byte)1, 1 }, new object[] { created.map, created.mode, created.userCount });
	}

	[Theory]
	[InlineData(2)]
	[InlineData(3)]
	public void ModesTwoAndThreeLoadWithoutARoom(int mode)
	{
		Scenes.Loading(SniperArena.GameNames.Map01, mode, true);
		Assert.True(Play());
		Assert.Equal("Game", Host.activeScene);
		// The room that was already open keeps its single user, because modes 2 and 3 join no
		// room.
		Assert.Equal(1, Scenes.server.rooms.Single().userCount);
	}

	[Fact]
	public void AHelmetMarkedNewGameCreatesARoomThoughOneIsOpen()
	{
		Scenes.Loading(SniperArena.GameNames.Map01, 0, true);
		Helmets.GetHelmetViaType(1).active = false;
		Helmets.GetHelmetViaType(2).active = true;
		Assert.True(Play());
		// Both rooms end with one user: the open room is left alone and the new room holds the
		// player.
		Assert.Equal(new[] { 1, 1 }, Scenes.server.rooms.Select(r => r.userCount));
	}

	[Theory]
	[InlineData(SniperArena.GameNames.Map04, "Game4")]
	[InlineData(SniperArena.GameNames.Map06, "Game6")]
	public void MapsWithNoBundlesSkipTheEnvironmentAndLevelBundles(SniperArena.GameNames map, string scene)
	{
		Scenes.Loading(map, 0, false);
		Assert.True(Play());
		Assert.Equal(scene, Host.activeScene);
		// Maps 4 and 6 fetch nothing under environment/, yet the weapon sounds are still fetched,
		// so the rest of the chain still runs.
		Assert.DoesNotContain(Fetched(), f => f.StartsWith("environment/"));
		Assert.Contains("sounds/weapon_sounds", Fetched());
	}

	[Fact]
	public void AFailedJoinSearchesAgainAndCreatesARoom()
	{
		Scenes.Loading(SniperArena.GameNames.Map01, 0, true);
		SocketServer ss = GameObject.Find("SocketServer").GetComponent<SocketServer>();
		Room open = Scenes.server.rooms[0];
		int found = 0;
		// Another player takes the last place between the search and the join.
		ss.OnGameFinded += ok => { if (ok && found++ == 0) open.userCount = open.maxUsers; };
		Assert.True(Play());
		Assert.Equal(1, found);
		Assert.Equal(2, Scenes.server.rooms.Count);
		Assert.Equal(1, Scenes.server.rooms[1].userCount);
	}

	[Fact]
	public void TheTipIsOneOfTheTipsPresent()
	{
		Scenes.LoadingScene s = Scenes.Loading(SniperArena.GameNames.Map04, 0, false);
		// LOADINGTIP_2 is removed before the first frame, so the tip must come from the keys that
		// remain.
		Localization.words.Remove("LOADINGTIP_2");
		Host.Frame(Scenes.FrameTime);
		Assert.Equal("Hold your breath to steady the scope.", s.tipText.text);
	}

	[Fact]
	public void OnlyTheActiveWeaponsCamoTexturesAreKept()
	{
		Scenes.Loading(SniperArena.GameNames.Map01, 0, false);
		Texture2D active = new Texture2D { name = "m4_cam_03" }, other = new Texture2D { name = "m4_cam_05" }, rifle = new Texture2D { name = "awp_cam_03" };
		Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, 1, 3).tex2D.AddRange(new[] { active, other });
		Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, 2, 3).tex2D.Add(rifle);
		// The object is active, so AddComponent runs Matchmaking's Awake at once, and that pruning
		// happens before any frame runs.
		Scenes.Make("SecondLoading").AddComponent<Matchmaking>();
		Assert.Equal(new[] { active, null }, Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, 1, 3).tex2D);
		// Only the texture named for the active weapon's camo 3 survives; the other two are
		// destroyed, and a destroyed Object compares equal to null.
		Assert.True(other == null && rifle == null);
		Assert.Empty(Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, 2, 3).tex2D);
	}
}
