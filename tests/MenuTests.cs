/*
 * Feeds fake server messages into the menu scene, then checks the dialogs, sounds, server
 * requests, reconnection and navigation that follow. Each test builds a scene with Scenes.Menu,
 * advances it by frames or simulated seconds through Host, and reads the dialogs back as text with
 * Dialogs. Messages are colon-separated: a type, then fields that pick the currency, wording or
 * league.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// Texts of each dialog shown, in order: header, then the text or the value.
	static List<string> Dialogs(Scenes.MenuScene s)
	{
		List<string> shown = new List<string>();
		for (int i = 0; i < s.dialogs.childCount; i++)
		{
			BonusDialog bd = s.dialogs.GetChild(i).GetComponent<BonusDialog>();
			MessageGirl02Dialog md = s.dialogs.GetChild(i).GetComponent<MessageGirl02Dialog>();
			// A child without a BonusDialog is read as a MessageGirl02Dialog, so a child with
			// neither throws here. Bonus dialogs yield three fields and message dialogs two.
			shown.Add(bd != null ? bd.header.text + "|" + bd.subHeader.text + "|" + bd.valueText.text : md.header.text + "|" + md.message.text);
		}
		return shown;
	}

	static List<string> Show(params string[] messages)
	{
		Scenes.MenuScene s = Scenes.Menu(true, messages);
		Host.Frame(Scenes.FrameTime);
		return Dialogs(s);
	}

	[Fact]
	public void RewardsHeldByTheServerAreShownAndGetAndShareWork()
	{
		Scenes.MenuScene s = Scenes.Menu(true, "rating_reward:1:50", "vip_promotion:3");
		Host.Frame(Scenes.FrameTime);
		Assert.Equal(new[] {
			"Rating reward|You are among the best snipers this week.|50 Crystals",
			"VIP|Your VIP level is now 3" }, Dialogs(s));
		BonusDialog bd = s.dialogs.GetComponentsInChildren<BonusDialog>().Single();
		Assert.Equal("Get", bd.getButtonText.text);
		bd.facebookButton.Click();
		Assert.Equal(new[] { "Rating reward" }, FB.shared);
		Assert.Equal(new[] { "play share" }, Host.audio);
		bd.getButton.Click();
		Host.Frame(Scenes.FrameTime);
		// Unity's overloaded equality reports a destroyed component as null, so this shows that
		// Get removed its dialog and left only the VIP one.
		Assert.True(bd == null);
		Assert.Equal(1, s.dialogs.childCount);
		Assert.Equal(new[] { "check_rewards", "check_money" }, Scenes.server.requests);
		Assert.Equal(new[] { "play share", "play get_gems" }, Host.audio);
	}

	[Fact]
	public void AMessagePushedLaterIsShownToo()
	{
		Scenes.MenuScene s = Scenes.Menu(true);
		Host.Frame(Scenes.FrameTime);
		Scenes.server.Push("commander_promotion");
		Host.Frame(Scenes.FrameTime);
		Assert.Equal(new[] { "Promotion|You are now your squad's commander." }, Dialogs(s));
	}

	[Fact]
	public void BoostersAreUnpackedFromOneNumberAndGiftCurrencyFollowsTheEvent()
	{
		// Currency type 0 shows Dollars and type 1 shows Crystals. Special reward type 2 packs
		// three booster counts into one number. A gift's name keeps everything after the third
		// colon, so "Bo:b" stays whole.
		Assert.Equal(new[] {
			"Special reward|Thank you for playing.|1 / 3 / 2 Boosters",
			"Special reward|Thank you for playing.|700 Dollars",
			"Rating reward|A gift from Ann|20 Dollars",
			"Rating reward|A gift from Bo:b|5 Crystals" },
			Show("special_reward:2:2000003000001", "special_reward:0:700", "gift_reward:0:20:Ann", "gift_reward:1:5:Bo:b"));
	}

	[Fact]
	public void ServerRestartTextFollowsItsTypeAndAnOtherTypeShowsTheHeaderOnly()
	{
		// Types 0, 1 and 2 give plain, daily and weekly maintenance. Type 7 matches none of them,
		// so only the header shows.
		Assert.Equal(new[] {
			"Server maintenance|Maintenance starts in 15 minutes",
			"Server maintenance|Daily maintenance starts in 10 minutes",
			"Server maintenance|Weekly maintenance starts in 5 minutes",
			"Server maintenance|" },
			Show("server_restart:15:0", "server_restart:10:1", "server_restart:5:2", "server_restart:1:7"));
	}

	[Fact]
	public void LeagueTextsAreLookedUpByTheLeagueNumber()
	{
		Assert.Equal(new[] {
			"New league|You have moved to the Silver league.",
			"Gold squad league|Your squad has moved to the Gold league.",
			"New league|" },
			Show("change_league:2", "squad_change_league:3", "change_league:9"));
	}

	[Theory]
	[InlineData(RuntimePlatform.Android, "com.amazon.venezia", "Thank you for playing from the Amazon Appstore.")]
	[InlineData(RuntimePlatform.Android, "com.android.vending", "Thank you for playing from Google Play.")]
	[InlineData(RuntimePlatform.IPhonePlayer, "", "Thank you for playing from the App Store.")]
	[InlineData(RuntimePlatform.LinuxPlayer, "", "Thank you for playing.")]
	public void SpecialRewardThanksTheStoreOfThePlatform(RuntimePlatform platform, string installer, string text)
	{
		Scenes.MenuScene s = Scenes.Menu(true, "special_reward:1:3");
		Application.platform = platform;
		Application.installerName = installer;
		Host.Frame(Scenes.FrameTime);
		Assert.Equal("Special reward|" + text + "|3 Crystals", Dialogs(s).Single());
	}

	[Fact]
	public void AnOfflineMenuIsReconnectedAfterTenSeconds()
	{
		Scenes.Menu(false, "rating_reward:0:1");
		// The offline menu is still disconnected after 9.9 simulated seconds and must connect
		// within the next 0.5 s. This places the retry between 9.9 and 10.4 s.
		Host.RunUntil(() => false, 9.9f);
		Assert.False(SocketServer.smartFox.IsConnected);
		Assert.True(Host.RunUntil(() => SocketServer.smartFox.IsConnected, 0.5f));
	}

	[Theory]
	[InlineData(true, "SquadMenu")]
	[InlineData(false, "MapSelectMenu")]
	public void NavigationShowsTheMenuAfterItsDelay(bool squad, string menu)
	{
		Scenes.MenuScene s = Scenes.Menu(true);
		SAUser.squad_id = 7;
		MenuSquad.squadID = 0;
		Host.Frame(Scenes.FrameTime);
		if (squad) s.menu.GoToSquadMenu(); else s.menu.GoToMapMenu();
		Host.Frame(Scenes.FrameTime);
		// One frame after navigating, the main menu is still up. The target menu replaces it
		// within the 0.6 s run below.
		Assert.NotNull(GameObject.Find("MainMenu"));
		Host.RunUntil(() => false, 0.6f);
		Assert.Equal(new[] { menu }, new[] { "MainMenu", "SquadMenu", "MapSelectMenu" }.Where(n => GameObject.Find(n) != null));
		// Only the squad route copies SAUser.squad_id into MenuSquad.squadID; the map route leaves
		// it at 0.
		Assert.Equal(squad ? 7 : 0, MenuSquad.squadID);
	}
}
