/*
 * Plays battleground rounds through scripted command strings and checks tags, colours, scores,
 * saved prefs and timings. Each test starts a round with Battle or by joining Bob's room. Remote
 * players' characters are spawned and killed with RPC commands. The tests cover kill rewards and
 * round results, respawning through the world camera, and which team a player joins. They also
 * cover the rewarded ad, a minion's status effects, citizens' idle animations and the buff after
 * the host leaves.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class BattlegroundTests
{
	/// <summary>
	/// Starts quick play as the given character with Bob joined for team 2; our first character is
	/// view 1001.
	/// </summary>
	static void Battle(string character = "Warrior")
	{
		Start();
		Do("wait 0.2", "click MenuManager act_Select" + character, "click MenuManager act_GameModeScreen", "click MenuManager act_QuickPlay", "wait 0.2", "join Bob 2", "wait 1.2");
	}

	/// <summary>
	/// Spawns the character two units along x from the team's spawn point, then sends AddMeToTeam
	/// and ISpawned for that view so the game places it in the team.
	/// </summary>
	static void Spawn(string who, int view, int team)
	{
		Vector3 p = Find("SpawnPoint" + team).transform.position;
		Do($"spawn {who} Warrior0 {p.x + 2} 0 {p.z}", "wait 0.1", $"rpc {who} {view} AddMeToTeam {team}", $"rpc {who} {view} ISpawned", "wait 0.1");
	}

	/// <summary>
	/// Each kill needs a fresh view number, because a killed character is removed, as the respawn
	/// test shows for ours.
	/// </summary>
	static void KillBob(int first, int times)
	{
		for (int v = first; v < first + times; v++)
		{
			Spawn("Bob", v, 2);
			Do($"rpc Bob {v} TakeDamage 500 1001", "wait 0.1");
		}
	}

	static Color Name(string view) => Find(view).transform.FindChild("lbl_PlayerName").GetComponent<UILabel>().color;

	/// <summary>
	/// Rounds each health-bar channel to 4 places, so float colours compare exactly with literals
	/// such as 0.4745.
	/// </summary>
	static double[] Rgb(string view) => new[] { Find(view).transform.FindChild("HealthBar").GetComponent<UISprite>().color }.SelectMany(c => new[] { c.r, c.g, c.b }).Select(x => Math.Round(x, 4)).ToArray();

	[Fact]
	public void Round_TagsKillsScoreAndTheWinnerSavesTheQuests()
	{
		Battle();
		Do("join Cid 1", "wait 0.1");
		Spawn("Cid", 3001, 1);
		Spawn("Bob", 2001, 2);
		Assert.Equal(Find("SpawnPoint1").transform.position, Find("1001").transform.position);
		// Cid on our team 1 is tagged Friend with a green name; Bob on team 2 is tagged Enemy with
		// a red one.
		Assert.Equal(("Friend", Color.green, "Enemy", Color.red), (Find("3001").tag, Name("3001"), Find("2001").tag, Name("2001")));
		Do("rpc Bob 2001 TakeDamage 500 1001", "wait 0.1");
		// One kill gives 1 crystal, 1 kill, 200 XP and 1 EastScore, so our team 1 scores as East
		// here.
		Assert.Equal(new[] { 1, 1, 200, 1 }, new[] { Pref("crystal"), Pref("Kills"), Get<ExperienceSystem>("1001").currentXP, (int)PhotonNetwork.room.customProperties["EastScore"] });
		KillBob(2002, 1);
		Assert.Null(Find("resultScreen"));
		KillBob(2003, 1);
		// The round ends on the third kill and not the second.
		Assert.NotNull(Find("resultScreen"));
		Assert.Equal("YOU WIN!", Label("lbl_Result"));
		Assert.Equal(new[] { 1, 1, 1 }, new[] { "BattlegroundWins", "BattlegroundStrike", "SelectedMVP" }.Select(Pref));
		Assert.NotNull(Find("btn_quit"));
		Do("click _WorldManager act_Quit", "wait 0.2");
		Assert.Equal("Menu", Engine.sceneName);
	}

	[Fact]
	public void Round_DeathsRespawnViaTheWorldCameraAndTheLoserResetsTheStrike()
	{
		Battle();
		Spawn("Bob", 2001, 2);
		EncryptedPlayerPrefs.SetInt("BattlegroundStrike", 2);
		for (int v = 1001; v < 1003; v++)
		{
			// After a lethal hit the character lasts at least 0.9 s. By 1.1 s it is gone and
			// worldCam shows. 2.1 s later the camera is gone and the next view stands at
			// SpawnPoint1.
			Do($"rpc Bob {v} TakeDamage 500 2001", "wait 0.9");
			Assert.Null(Find("worldCam"));
			Do("wait 0.2");
			Assert.Null(Find(v.ToString()));
			Assert.NotNull(Find("worldCam"));
			Do("wait 2.1");
			Assert.Null(Find("worldCam"));
			Assert.Equal(Find("SpawnPoint1").transform.position, Find((v + 1).ToString()).transform.position);
		}
		Do("rpc Bob 1003 TakeDamage 500 2001", "wait 0.1");
		Assert.Equal("YOU HAVE LOST!", Label("lbl_Result"));
		// The third death loses the round and resets the strike from 2 to 0; no fourth character
		// follows.
		Assert.Equal(new[] { 0, 0, 0 }, new[] { "BattlegroundWins", "BattlegroundStrike", "SelectedMVP" }.Select(Pref));
		Do("wait 4");
		Assert.Null(Find("1004"));
	}

	[Fact]
	public void Team_TheSmallerOneIsJoinedAndColoursTheHealthBar()
	{
		Battle();
		// Team 1's health bar is blue. After Cid and Dan fill team 1, rejoining puts us on team 2
		// at SpawnPoint2 with a dark red bar.
		Assert.Equal(new[] { 0, 0.4745, 1 }, Rgb("1001"));
		Do("join Cid 1", "join Dan 1", "click _WorldManager act_Quit", "wait 0.5", "click MenuManager act_SelectWarrior", "click MenuManager act_GameModeScreen", "click MenuManager act_QuickPlay", "wait 1.5");
		Assert.Equal(Find("SpawnPoint2").transform.position, Find("5001").transform.position);
		Assert.Equal(new[] { 0.5137, 0, 0 }, Rgb("5001"));
	}

	[Fact]
	public void RewardedAd_AfterTheRoundGives15CrystalsOnce()
	{
		Battle();
		KillBob(2001, 2);
		Assert.Null(Find("btnShowReward"));
		KillBob(2003, 1);
		Do("wait 0.1", "click BattleUnityAds act_ShowRewardVideo");
		// 3 crystals come from the three kills and 15 from the ad; the button is gone afterwards,
		// so the reward cannot be taken twice.
		Assert.Equal(18, Pref("crystal"));
		Do("wait 0.1");
		Assert.Null(Find("btnShowReward"));
	}

	[Fact]
	public void Minion_IsHurtStunnedSlowedAndKilledForExperience()
	{
		Battle("Mage");
		Vector3 p = Find("1001").transform.position;
		float s = Get<AxisPlayerMove>("1001").moveSpeed;
		// Walks toward x = -8 and then z = 9.5, timing each leg as distance over moveSpeed; the
		// vertical leg assumes the start lies below z = 9.5.
		Do($"axis Horizontal {Math.Sign(-8 - p.x)}", $"wait {Math.Abs(-8 - p.x) / s}", "axis Horizontal 0", "axis Vertical 1", $"wait {(9.5 - p.z) / s}", "axis Vertical 0", "click 1001 act_InputFrostnova", "wait 0.6");
		MinionBase m = Get<MinionBase>("Minion1");
		Assert.True(m.health < 100 && m.isStunned && m.isSlowed);
		Do("wait 1");
		// The stun ends within a second of Frostnova, and the slow outlasts it.
		Assert.True(!m.isStunned && m.isSlowed);
		for (int i = 0; i < 9 && Find("Minion1") != null; i++)
			Do("click 1001 act_InputIceLanceDown", "click 1001 act_InputIceLanceUp", "wait 1.1");
		Assert.Null(Find("Minion1"));
		Assert.Equal(150, Get<ExperienceSystem>("1001").currentXP);
	}

	[Fact]
	public void Citizens_AlternateRelaxingWithAnotherAnimation()
	{
		Battle();
		Animator a = Get<Animator>("Citizen1");
		string last = null;
		int changes = 0;
		for (int i = 0; i < 40; i++)
		{
			Do("wait 1");
			// Single throws unless exactly one of the four animations is on. Changes must start at
			// Relax and switch between Relax and another animation each time.
			string on = new[] { "Relax", "Talk", "Wave", "Dance" }.Single(a.GetBool);
			if (on != last)
			{
				Assert.True(last == null ? on == "Relax" : (last == "Relax") != (on == "Relax"));
				(last, changes) = (on, changes + 1);
			}
		}
		Assert.True(changes > 3);
	}

	[Fact]
	public void Team_JoiningAnEastOwnerPutsUsWest_AndHisCharacterKeepsItsViewOnRejoin()
	{
		Start();
		Do("room Bob Battleground Battleground2 1", "wait 0.2", "click MenuManager act_SelectWarrior", "click MenuManager act_GameModeScreen", "click MenuManager act_QuickPlay", "wait 1.5");
		// In Bob's room created with 1, we land on team 2 with view 2001 at SpawnPoint2.
		Assert.Equal(2, Get<WorldManager>("_WorldManager").myTeamID);
		Assert.Equal(Find("SpawnPoint2").transform.position, Find("2001").transform.position);
		Do("spawn Bob Warrior0 0 0 0", "wait 0.1", "rpc Bob 1001 AddMeToTeam 1", "rpc Bob 1001 ISpawned", "wait 0.1");
		Assert.Equal("Enemy", Find("1001").tag);
		Assert.Equal(new[] { 0, 0.4745, 1 }, Rgb("1001"));
		Do("click _WorldManager act_Quit", "wait 0.2", "click MenuManager act_GameModeScreen", "click MenuManager act_QuickPlay", "wait 1.5");
		// After we quit and rejoin, Bob's character keeps view 1001 and its clone name.
		Assert.Equal("Warrior0(Clone)", Find("1001").name);
	}

	[Fact]
	public void Buff_ANewMasterTakesItOver()
	{
		Start();
		Do("room Bob Battleground Battleground1", "wait 0.2", "click MenuManager act_SelectWarrior", "click MenuManager act_GameModeScreen", "click MenuManager act_QuickPlay", "wait 6");
		BoxCollider buff = Get<BoxCollider>("BuffContainer");
		// The buff stays off 9.8 s after the host leaves and comes on within 0.4 s more, once we
		// are in charge of it.
		Assert.False(buff.enabled);
		Do("leave Bob", "wait 9.8");
		Assert.False(buff.enabled);
		Do("wait 0.4");
		Assert.True(buff.enabled);
	}
}
