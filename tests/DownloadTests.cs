using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlatformTests
{
	/// <summary>
	/// The two cases sit on either side of a target height of 768: 768 gives "4x" and 767 gives
	/// "2x".
	/// </summary>
	[Theory]
	[InlineData(767, "2x")]
	[InlineData(768, "4x")]
	public void PicksTheSpritePlatformFromTheTargetHeightThenLoadsPrepare(int height, string platform)
	{
		Host.Reset("Start");
		Scenes.Make("Camera").AddComponent<tk2dCamera>().TargetResolution = new Vector2(1024, height);
		Scenes.Make("ToolkitPlatform").AddComponent<ToolkitPlatform>();
		// A single frame is enough both to choose the platform and to switch the active scene to
		// Prepare.
		Host.Frame(Scenes.FrameTime);
		Assert.Equal(platform, tk2dSystem.CurrentPlatform);
		Assert.Equal("Prepare", Host.activeScene);
	}
}

public class DownloadTests
{
	static void Begin()
	{
		Scenes.Begin("Prepare");
		Scenes.FetchManifestAndTexts();
	}

	/// <summary>
	/// Steps frames until the loading check turns false, failing the test if Host.RunUntil reaches
	/// its limit of 10 first.
	/// </summary>
	static void Wait(System.Func<bool> loading)
	{
		Assert.True(Host.RunUntil(() => !loading(), 10f));
	}

	[Fact]
	public void LocalizationGivesEachKeysTextAndEmptyForAMissingKey()
	{
		Begin();
		Assert.Equal("Get", Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")));
		// An unknown key gives a null word, and translating that null gives an empty string rather
		// than throwing.
		Assert.Null(Localization.GetWord("NO_SUCH_KEY"));
		Assert.Equal("", Localization.GetTranslationForWord(Localization.GetWord("NO_SUCH_KEY")));
		// GetHash gives the default Hash128 for a path the manifest does not list, and another
		// value for a listed one.
		Assert.NotEqual(default(Hash128), ManifestDownloader.Instance.GetHash("localizations/localizations"));
		Assert.Equal(default(Hash128), ManifestDownloader.Instance.GetHash("nothing/here"));
		// The texts can be downloaded again.
		Localization.words.Clear();
		LocalizationDownloader.Instance.Download();
		Wait(LocalizationDownloader.Instance.IsLoading);
		Assert.Equal("Get", Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")));
	}

	[Fact]
	public void HelmetGetsItsModel()
	{
		Begin();
		HelmetDownloader.Instance.DownloadHelmet(1);
		Wait(HelmetDownloader.Instance.IsLoading);
		Assert.Equal("ranger", Helmets.GetHelmetViaType(1).bundleOptions.model.name);
	}

	[Fact]
	public void CamoFillsItsTuningBundle()
	{
		Begin();
		WeaponCamoDownloader.Instance.DownloadCamo(1, 3);
		Wait(WeaponCamoDownloader.Instance.IsLoading);
		// The camo bundle's textures land in the tuning bundle for weapon 1 and camo 3, in the
		// bundle's order.
		Assert.Equal(new[] { "m4_cam_03", "m4_cam_03_scope" }, Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, 1, 3).tex2D.Select(t => t.name));
	}

	[Fact]
	public void MapIconIsKeptUnderTheFullMapName()
	{
		Begin();
		MapIconDownloader.Instance.Download("Map01");
		Wait(MapIconDownloader.Instance.IsLoading);
		// The icon is keyed by the full map name, Map01, although the asset itself is named
		// map_icon_01.
		Assert.Equal("map_icon_01", ServerData.map_icons["Map01"].name);
	}

	[Fact]
	public void TerritoryIconNameIsZeroPadded()
	{
		Begin();
		// An id of 7 gives territory_icon_07, so the downloader pads the id to two digits.
		WarTerritory t = new WarTerritory { id = 7 };
		TerritoryIconDownloader.Instance.Download(t);
		Wait(TerritoryIconDownloader.Instance.IsLoading);
		Assert.Equal("territory_icon_07", t.territory_icon.name);
	}

	[Fact]
	public void LevelBundleMakesItsScenesLoadable()
	{
		Begin();
		LoadingLevelBundle l = Scenes.Make("Level").AddComponent<LoadingLevelBundle>();
		l.formData = "dir=environment&name=level_05";
		int completed = 0;
		l.onDownloadComplete += () => completed++;
		// Before the download, no loaded bundle holds Game5, so the scene is not yet loadable.
		Assert.False(Application.CanStreamedLevelBeLoaded("Game5"));
		l.DownloadLevel();
		Assert.True(Host.RunUntil(() => completed == 1, 10f));
		Assert.True(Application.CanStreamedLevelBeLoaded("Game5"));
		Assert.False(Application.CanStreamedLevelBeLoaded("Game"));
		// A failed download reports no completion and keeps the bundle loaded before.
		l.formData = "dir=environment&name=level_09";
		l.DownloadLevel();
		// A condition that never holds makes RunUntil run frames for its whole limit, which gives
		// the failed request time to finish.
		Host.RunUntil(() => false, 1f);
		Assert.Equal(1, completed);
		// levelAssetBundle is static and still holds the level_05 bundle after the failed level_09
		// request.
		Assert.Equal(new[] { "Game5" }, LoadingLevelBundle.levelAssetBundle.GetAllScenePaths());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LoadingBundleGivesClonesOrTheBundlesOwnAssets(bool autoInstantiate)
	{
		Begin();
		LoadingBundle b = Scenes.Make("Bundle").AddComponent<LoadingBundle>();
		b.formData = "dir=gameweapons&name=m4";
		b.dontUseMessages = true;
		b.autoInstantiate = autoInstantiate;
		List<GameObject> got = null;
		b.OnDownloadedGO += objs => got = objs;
		b.Download();
		Assert.True(Host.RunUntil(() => got != null, 10f));
		Assert.Equal(new[] { "m4_body", "m4_scope" }, got.Select(g => g.name));
		// Bundle GameObjects are built as assets, which are kept out of Host.objects, so Find sees
		// m4_body only when autoInstantiate has cloned it into the scene.
		Assert.Equal(autoInstantiate, GameObject.Find("m4_body") != null);
		Assert.False(b.isLoading());
	}

	[Fact]
	public void AMissingBundleCompletesOnceWithTheErrorAndTheNextCallDownloadsAgain()
	{
		Begin();
		string texts = null;
		LoadingBundle b = Scenes.Make("Bundle").AddComponent<LoadingBundle>();
		// No such bundle exists, so the request fails and the error text placed in textMesh begins
		// with the status code 404.
		b.formData = "dir=sounds&name=none";
		b.textMesh = Scenes.Make("Text").AddComponent<tk2dTextMesh>();
		b.OnDownloadError += () => texts = b.textMesh.text;
		b.Download();
		Assert.True(Host.RunUntil(() => texts != null, 10f));
		Assert.StartsWith("404", texts);

		int completed = 0;
		HelmetDownloader.Instance.DownloadComplete += () => completed++;
		// The helmet 2 bundle, menuhelmets/ghost, is also missing, so the model stays null after
		// DownloadComplete fires once.
		HelmetDownloader.Instance.DownloadHelmet(2);
		Wait(HelmetDownloader.Instance.IsLoading);
		Host.RunUntil(() => false, 1f);
		Assert.Equal(1, completed);
		Assert.Null(Helmets.GetHelmetViaType(2).bundleOptions.model);
		HelmetDownloader.Instance.DownloadHelmet(2);
		Wait(HelmetDownloader.Instance.IsLoading);
		// Two requests for the same file show that the failed download was not remembered and was
		// tried again.
		Assert.Equal(2, Scenes.files.requested.Count(r => r == "menuhelmets/ghost"));
		Assert.Equal(1, completed);
	}

	[Fact]
	public void StopDownloadCompletesListenersAndNothingLandsLater()
	{
		Begin();
		// The stale texture shows that the list ends up empty and that nothing from the stopped
		// download is added later.
		Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, 1, 3).tex2D.Add(new Texture2D { name = "old" });
		int completed = 0;
		WeaponCamoDownloader.Instance.DownloadComplete += () => completed++;
		WeaponCamoDownloader.Instance.DownloadCamo(1, 3);
		// StopDownload is called before any frame runs, so the request is still in flight when it
		// is stopped.
		WeaponCamoDownloader.Instance.StopDownload();
		Assert.Equal(1, completed);
		Assert.False(WeaponCamoDownloader.Instance.IsLoading());
		Host.RunUntil(() => false, 1f);
		Assert.Empty(Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, 1, 3).tex2D);
		Assert.Equal(1, completed);
	}
}
