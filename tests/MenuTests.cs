/*
 * Exercises the main menu by driving MenuManager, QuestManager, InAppManager and
 * LocalizationManager with typed commands and then reading labels and objects back. Simulated
 * players such as Bob and Ann open rooms with the room command, so matchmaking is checked both
 * against existing rooms and with no rooms. Saved values are written through EncryptedPlayerPrefs,
 * and the Menu scene is reloaded to confirm the menu reads them at start-up and keeps what it
 * saves. One test replaces the billing client with PaidClient and restores the default afterwards.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

public class MenuTests
{
	/// <summary>
	/// A billing client that reports every purchase as successful at once, with the requested id as
	/// the bought product.
	/// </summary>
	class PaidClient : UM_InAppPurchaseManager
	{
		public override void Purchase(string productId) { FinishPurchase(new UM_PurchaseResult { isSuccess = true, product = new UM_InAppProduct { id = productId } }); }
	}

	/// <summary>
	/// The wait lets the reloaded menu run its start-up code before labels are read.
	/// </summary>
	static void Reload() { Engine.LoadScene("Menu"); Do("wait 0.2"); }

	[Fact]
	public void Connect_JoinsTheLobby_AndConnectsAgainAfterADisconnect()
	{
		Start();
		Do("room Bob Arena Arena1", "wait 0.03");
		// At 0.03 s the client is still connecting. By 0.2 s it shows the lobby screens and online
		// counts of 1 and 2.
		Assert.Equal("Connecting", Label("lbl_ConnectionState"));
		Assert.Null(Find("btnPlay"));
		Do("wait 0.2");
		Assert.True(Find("btnPlay") && Find("dailyScreen") && Find("onlinesScreen"));
		Assert.Equal("", Label("lbl_ConnectionState"));
		Assert.Equal("1", Label("lbl_countOnlineArena"));
		Assert.Equal("2", Label("lbl_countOnlinePlayer"));
		// Disconnecting from the character screen returns to the main menu with only the connect
		// button. act_Connect then reconnects Photon, billing and game services.
		Do("click MenuManager act_Play", "click MenuManager act_SelectWarrior", "disconnect", "wait 0.1");
		Assert.Equal("Disconnected", Label("lbl_ConnectionState"));
		Assert.True(Find("btnConnect") && Find("mainMenu"));
		Assert.Null(Find("btnPlay"));
		Assert.Null(Find("characterZoomScreen"));
		Do("click MenuManager act_Connect", "wait 0.2");
		Assert.True(PhotonNetwork.connected && Find("btnPlay"));
		Assert.Null(Find("btnConnect"));
		Assert.True(UM_InAppPurchaseManager.Client.IsConnected && SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected);
	}

	[Fact]
	public void PlayerName_IsGivenOnce_ThenChangedAndKept()
	{
		Start(7);
		Do("wait 0.1");
		// On the first start the name is Player followed by digits, and the same name is set on
		// the Photon player.
		Assert.Matches("^Player [0-9]+$", Label("lbl_Playername"));
		Assert.Equal(Label("lbl_Playername"), PhotonNetwork.player.name);
		// The typed name reaches Photon at once and is shown again after a reload.
		Do("type lbl_Playername Alice", "click MenuManager ChangePlayerName");
		Assert.Equal("Alice", PhotonNetwork.player.name);
		Reload();
		Assert.Equal("Alice", Label("lbl_Playername"));
	}

	[Fact]
	public void Stats_AreReadFromTheSavedStats()
	{
		Start();
		Do("wait 0.1");
		// A fresh start shows rating 1500 and zero kills and deaths. The rating is stored under
		// the key Ratings.
		Assert.Equal(new[] { "1500", "0", "0" }, new[] { Label("lbl_Rating"), Label("lbl_Kills"), Label("lbl_Deaths") });
		EncryptedPlayerPrefs.SetInt("Kills", 4);
		EncryptedPlayerPrefs.SetInt("Deaths", 2);
		EncryptedPlayerPrefs.SetInt("Ratings", 1498);
		Reload();
		Assert.Equal(new[] { "1498", "4", "2" }, new[] { Label("lbl_Rating"), Label("lbl_Kills"), Label("lbl_Deaths") });
	}

	[Fact]
	public void CharacterSelect_ZoomsOnTheClass_WearsItsSkin_AndOpensGameModesOnlyWhenConnected()
	{
		Start();
		EncryptedPlayerPrefs.SetInt("mageSkin", 2);
		// The skin is saved before the Mage is chosen. Clicking act_GameModeScreen this early
		// opens nothing.
		Do("click MenuManager act_Play", "click MenuManager act_SelectMage", "click MenuManager act_GameModeScreen");
		Assert.Equal("Mage", MenuManager.selectedCharacter);
		Assert.True(Find("characterZoomScreen") && Find("mageInfo"));
		Assert.Null(Find("warriorInfo"));
		Assert.Null(Find("gameModeScreen"));
		Transform model = Find("MageModel").transform;
		// Skin 2 shows only the third child in each of the six slots and puts Cloth2 on the base
		// mesh.
		for (int slot = 0; slot < 6; slot++)
			for (int i = 0; i < 3; i++)
				Assert.Equal(i == 2, model.GetChild(slot).GetChild(i).gameObject.activeSelf);
		Assert.Equal("Cloth2", model.FindChild("Base").GetComponent<SkinnedMeshRenderer>().material.name);
		// Two seconds let the menu camera reach MageCamPos, and going back returns it to
		// StartCamPos.
		Do("wait 2");
		Assert.True(Vector3.Distance(Find("MenuCamera").transform.position, Find("MageCamPos").transform.position) < 0.1f);
		Do("click MenuManager act_GameModeScreen");
		Assert.True(Find("gameModeScreen"));
		Assert.Null(Find("characterZoomScreen"));
		Do("click MenuManager act_BackToCharactersFromGameMode", "wait 2");
		Assert.True(Find("charactersScreen"));
		Assert.True(Vector3.Distance(Find("MenuCamera").transform.position, Find("StartCamPos").transform.position) < 0.1f);
		Do("click MenuManager act_BackToMainMenu");
		Assert.True(Find("mainMenu"));
	}

	[Fact]
	public void QuickPlay_JoinsAnOpenBattleground_ElseCreatesOne()
	{
		Start();
		// With Bob's battleground and Ann's arena open, quick play joins Bob's room and loads its
		// map.
		Do("room Bob Battleground Battleground2", "room Ann Arena Arena1", "wait 0.2", "click MenuManager act_SelectWarrior", "click MenuManager act_QuickPlay", "wait 0.2");
		Assert.Equal("Bob", PhotonNetwork.room.name);
		Assert.Equal("Battleground2", Engine.sceneName);
		Start();
		// With no rooms open, quick play hosts a new room with the prefix bg for 8 players and
		// loads the map named in its MapName property.
		Do("wait 0.2", "click MenuManager act_SelectWarrior", "click MenuManager act_QuickPlay", "wait 0.2");
		Assert.StartsWith("bg", PhotonNetwork.room.name);
		Assert.Equal(8, PhotonNetwork.room.maxPlayers);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(PhotonNetwork.room.customProperties["MapName"], Engine.sceneName);
		Assert.StartsWith("Battleground", Engine.sceneName);
	}

	[Fact]
	public void ArenaPlay_JoinsAnOpenArena_ElseCreatesOne()
	{
		Start();
		// Bob's battleground is not an open arena, so arena play creates a two-player room with
		// the prefix ar on Arena1. When Bob's arena exists, that room is joined instead.
		Do("room Bob Battleground Battleground1", "wait 0.2", "click MenuManager act_SelectHunter", "click MenuManager act_ArenaPlay", "wait 0.2");
		Assert.StartsWith("ar", PhotonNetwork.room.name);
		Assert.Equal(2, PhotonNetwork.room.maxPlayers);
		Assert.Equal("Arena1", Engine.sceneName);
		Start();
		Do("room Bob Arena Arena1", "wait 0.2", "click MenuManager act_SelectHunter", "click MenuManager act_ArenaPlay", "wait 0.2");
		Assert.Equal("Bob", PhotonNetwork.room.name);
		Assert.False(PhotonNetwork.isMasterClient);
	}

	[Fact]
	public void PrivateRoom_NeedsAName_ThenJoinsOrCreatesIt()
	{
		Start();
		// An empty name shows an error that clears after about 3 s. Typing with no text still
		// fails and joins no room.
		Do("wait 0.2", "click MenuManager act_PrivatePlay");
		Assert.Equal("ERROR: Please enter room name.", Label("lbl_privateRoomError"));
		Do("wait 3.1");
		Assert.Equal("", Label("lbl_privateRoomError"));
		Do("type lbl_privateRoomName", "click MenuManager act_PrivatePlay");
		Assert.NotEqual("", Label("lbl_privateRoomError"));
		Assert.Null(PhotonNetwork.room);
		// A known name joins that room, here Bob's arena. An unknown name creates a battleground
		// room with that name.
		Do("room Bob Arena Arena1", "type lbl_privateRoomName Bob", "click MenuManager act_SelectMage", "click MenuManager act_PrivatePlay", "wait 0.2");
		Assert.Equal("Arena1", Engine.sceneName);
		Start();
		Do("wait 0.2", "type lbl_privateRoomName Friends", "click MenuManager act_SelectMage", "click MenuManager act_PrivatePlay", "wait 0.2");
		Assert.Equal("Friends", PhotonNetwork.room.name);
		Assert.Equal("Battleground", PhotonNetwork.room.customProperties["GameMode"]);
		Assert.StartsWith("Battleground", Engine.sceneName);
	}

	[Fact]
	public void RateAndFacebook_OpenTheirLinks()
	{
		Start();
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// The finally restores the console even if a click throws.
		try { Do("click MenuManager act_Rate", "click MenuManager act_Facebook"); }
		finally { Console.SetOut(console); }
		Assert.Contains("Open URL: " + Get<MenuManager>("MenuManager").googleLink, log.ToString());
		Assert.Contains("Open URL: " + Get<MenuManager>("MenuManager").facebookLink, log.ToString());
	}

	/// <summary>
	/// Returns the text of a quest row's child if its widget is a UILabel, and the sprite name of
	/// its UISprite otherwise.
	/// </summary>
	static string Row(int quest, string child) { return Find("Quest" + quest).transform.FindChild(child).GetComponent<UIWidget>() is UILabel l ? l.text : Find("Quest" + quest).transform.FindChild(child).GetComponent<UISprite>().spriteName; }

	[Fact]
	public void Quests_ShowProgressFromTheStats_AndAreClaimedOnce()
	{
		Start();
		Do("wait 0.1");
		EncryptedPlayerPrefs.SetInt("ArenaWins", 1);
		EncryptedPlayerPrefs.SetInt("ArenaStrike", 2);
		Reload();
		QuestManager qm = Get<QuestManager>("QuestManager");
		// One arena win and a strike of 2 give progress 1/1, 0/1 and 2/3, with one reward waiting.
		Assert.Equal(new[] { "1/1", "0/1", "2/3" }, new[] { Row(0, "lbl_reqs"), Row(1, "lbl_reqs"), Row(3, "lbl_reqs") });
		Assert.Equal(2f / 3, Find("Quest3").transform.FindChild("barScale").localScale.x, 3);
		Assert.Equal("1", Label("lbl_didntClaim"));
		// Claiming an unfinished quest plays the can't-claim clip. Claiming quest 0 twice pays 50
		// crystals once and marks it accepted, and both survive a reload.
		Do("click Quest3 act_ClaimReward");
		Assert.Same(qm.questCantClaimClip, qm.questSource.lastPlayed);
		Do("click Quest0 act_ClaimReward", "click Quest0 act_ClaimReward", "wait 0.1");
		Assert.Equal("50", Label("lbl_Crystal"));
		Assert.Equal("Accept", Row(0, "lbl_claimIcon"));
		Assert.Null(Find("didntClaimScreen"));
		Reload();
		Assert.Equal("Accept", Row(0, "lbl_claimIcon"));
		Assert.Equal("50", Label("lbl_Crystal"));
		// Each toggle slides the quest screen within 0.6 s between local y 0 and -600.
		Do("click QuestManager act_btnOpenCloseQuest", "wait 0.6");
		Assert.Equal(Vector3.zero, Find("QuestScreen").transform.localPosition);
		Do("click QuestManager act_btnOpenCloseQuest", "wait 0.6");
		Assert.Equal(new Vector3(0, -600, 0), Find("QuestScreen").transform.localPosition);
	}

	[Fact]
	public void StrikeQuest_LeftUnclaimed_IsKeptAfterTheStrikeResets()
	{
		Start();
		Do("wait 0.1");
		EncryptedPlayerPrefs.SetInt("BattlegroundStrike", 3);
		Reload();
		Assert.Equal("1", Label("lbl_didntClaim"));
		// Once the strike falls back to 0, the completed row still reads 3/3 and stays claimable.
		// Claiming it adds exactly its listed reward to a balance of 0.
		EncryptedPlayerPrefs.SetInt("BattlegroundStrike", 0);
		Reload();
		Assert.Equal("3/3", Row(4, "lbl_reqs"));
		Reload();
		Assert.Equal("1", Label("lbl_didntClaim"));
		Do("click Quest4 act_ClaimReward", "wait 0.1");
		Assert.Equal(Row(4, "lbl_reward"), Label("lbl_Crystal"));
	}

	[Fact]
	public void Shop_OpensAfterBilling_AndAnUnpaidPackGrantsNothing()
	{
		Start();
		Do("wait 0.1");
		Assert.True(Find("btnInAppButton"));
		Do("click InAppManager act_OpenInAppPurchaseScreen");
		Assert.True(Find("inAppScreen"));
		Assert.Null(Find("QuestScreen"));
		// With the default billing client, the 750 pack grants nothing and its button stays.
		Do("click InAppManager act_750Hp", "wait 0.1");
		Assert.Equal("0", Label("lbl_Crystal"));
		Assert.True(Find("btn750"));
		Do("click InAppManager act_closeInappPurchaseScreen");
		Assert.True(Find("QuestScreen"));
		Assert.Null(Find("inAppScreen"));
	}

	[Fact]
	public void PaidPack_GrantsItsCrystalsOnce_AndItsButtonStaysHidden()
	{
		// The paid client is installed before Start and put back in finally, so later tests get
		// the default client.
		UM_InAppPurchaseManager.Client = new PaidClient();
		try
		{
			Start();
			// The 1500 pack adds its crystals and hides only its own button, even after a reload.
			Do("wait 0.1", "click InAppManager act_OpenInAppPurchaseScreen", "click InAppManager act_1500Hp", "wait 0.1");
			Assert.Equal("1500", Label("lbl_Crystal"));
			Assert.Null(Find("btn1500"));
			Assert.True(Find("btn750"));
			Reload();
			Do("click InAppManager act_OpenInAppPurchaseScreen");
			Assert.Null(Find("btn1500"));
		}
		finally { UM_InAppPurchaseManager.Client = new UM_InAppPurchaseManager(); }
	}

	[Fact]
	public void Language_SetsTheLanguageAndFlag_WhichStaysChosen()
	{
		Start();
		Do("wait 0.1", "click LocalizationManager act_btnLanguage");
		Assert.True(Find("languagePopUp"));
		// Choosing TR sets the language and flag and closes the popup, and the flag is kept after
		// a reload.
		Do("click LocalizationManager act_TR", "wait 0.1");
		Assert.Equal("Türkçe", Localization.language);
		Assert.Equal("Flag_of_Turkey", Sprite("spriteFlag"));
		Assert.Null(Find("languagePopUp"));
		Reload();
		Assert.Equal("Flag_of_Turkey", Sprite("spriteFlag"));
	}

	static string Sprite(string name) { return Get<UISprite>(name).spriteName; }

	[Fact]
	public void Crystals_AreShown_AddedByEveryReward_AndKept()
	{
		Start();
		Do("wait 0.1");
		EncryptedPlayerPrefs.SetInt("ArenaWins", 1);
		EncryptedPlayerPrefs.SetInt("BattlegroundWins", 1);
		Reload();
		// One win in each mode makes quests 0 and 1 claimable, and their two rewards total 100,
		// kept after a reload.
		Do("click Quest0 act_ClaimReward", "click Quest1 act_ClaimReward", "wait 0.1");
		Assert.Equal("100", Label("lbl_Crystal"));
		Reload();
		Assert.Equal("100", Label("lbl_Crystal"));
	}
}
