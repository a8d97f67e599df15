/*
 * Plays arena matches through scripted command strings and checks what the game shows and stores.
 * The tests cover the countdown that closes the room and places both fighters, and winning by
 * basic attacks. They check how each way a match can end changes rating, win strike and wins. They
 * also cover the join and leave feed, and a buff pickup's effect and its return.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class ArenaTests
{
	/// <summary>
	/// Reads the trimmed text of each label under actionGrid in child order, so the feed is
	/// compared line by line.
	/// </summary>
	static string[] Feed()
	{
		Transform g = Find("actionGrid").transform;
		return Enumerable.Range(0, g.childCount).Select(i => g.GetChild(i).GetComponent<UILabel>().text.Trim()).ToArray();
	}

	[Fact]
	public void Match_CountdownSpawnsAndAKillWinsBackToMenu()
	{
		ToArena("Warrior");
		// 4.5 s after Bob joins, the room is closed and the countdown reads 3. About 3 s later,
		// with Bob spawned at x = -3, the alert is gone and our view 1001 stands at x = -6.
		Do("join Bob", "wait 4.5");
		Assert.False(PhotonNetwork.room.open);
		Assert.Equal("3", Label("lbl_ArenaAlert"));
		Do("wait 2.6", "spawn Bob Warrior0 -3 0 0", "rpc Bob 1 SetPlayerName Bob Mage 2", "wait 0.5");
		Assert.Null(Find("lbl_ArenaAlert"));
		Assert.Equal(new Vector3(-6, 0, 0), Find("1001").transform.position);
		Assert.Equal("Bob", Label("lbl_enemyPlayer"));
		Assert.Equal("Mage", Get<UISprite>("img_enemyPlayer").spriteName);
		// Attacks at most 10 times, 1.1 s apart, and stops as soon as alertScreen appears.
		for (int i = 0; i < 10 && Find("alertScreen") == null; i++)
			Do("click 1001 act_InputBasicAttack", "wait 1.1");
		Assert.Equal("YOU WIN!", Label("lbl_ArenaAlert"));
		// The win takes the rating one above the 1500 that the unchanged rows below keep, and sets
		// wins and strike to 1.
		Assert.Equal(new[] { 1501, 1, 1, 41 }, new[] { "Ratings", "ArenaWins", "ArenaStrike", "crystal" }.Select(Pref));
		Do("wait 6.5");
		Assert.Equal("Menu", Engine.sceneName);
		Assert.Equal("1501", Label("lbl_Rating"));
	}

	[Fact]
	public void Match_TheJoinerSpawnsAtTheSecondPoint()
	{
		Start();
		Do("room Bob Arena Arena1", "wait 0.2", "click MenuManager act_SelectWarrior", "click MenuManager act_GameModeScreen", "click MenuManager act_ArenaPlay", "wait 0.5");
		Assert.Null(Find("btn_cancelsearch"));
		Do("rpc Bob 1 ArenaStarting", "wait 6.5");
		Assert.Equal(new Vector3(6, 0, 0), Find("2001").transform.position);
	}

	/// <summary>
	/// Strike is set to 2 first, so an expected 2 means that ending kept it and 0 means it was
	/// reset. Losing, retiring or pausing and resuming costs one rating point. The opponent leaving
	/// or the search being cancelled keeps 1500. A ';' in the command splits it into several
	/// commands.
	/// </summary>
	[Theory]
	[InlineData(true, "rpc Bob 1001 TakeDamage 500 2001", 1499, 0, "YOU HAVE LOST!")]
	[InlineData(true, "leave Bob", 1500, 2, "Your opponent has disconnected!")]
	[InlineData(true, "click _ArenaManager act_Retire", 1499, 0, "Menu")]
	[InlineData(true, "pause;resume", 1499, 0, "Menu")]
	[InlineData(false, "click _ArenaManager act_CancelSearch", 1500, 2, "Menu")]
	public void MatchEnd_RatingAndStrike(bool started, string command, int rating, int strike, string shown)
	{
		if (started)
			ArenaMatch("Warrior");
		else
			ToArena("Warrior");
		EncryptedPlayerPrefs.SetInt("ArenaStrike", 2);
		Do(command.Split(';'));
		Do("wait 0.5");
		// For "Menu" the loaded scene is compared instead of the alert label.
		Assert.Equal(shown, shown == "Menu" ? Engine.sceneName : Label("lbl_ArenaAlert"));
		Assert.Equal(rating, Pref("Ratings"));
		Assert.Equal(strike, Pref("ArenaStrike"));
		Assert.Equal(0, Pref("ArenaWins"));
	}

	[Fact]
	public void Feed_ShowsJoinsAndLeaves_EachForItsTime()
	{
		ToArena("Warrior");
		// The join line is still the only one 10.5 s after Bob joins; his leaving adds a second
		// line below it.
		Do("wait 5", "join Bob", "wait 10.5");
		Assert.Equal(new[] { "Bob joined arena" }, Feed());
		Do("leave Bob", "wait 0.1");
		Assert.Equal(new[] { "Bob joined arena", "Bob left arena" }, Feed());
	}

	[Theory]
	[InlineData(1, "Renew", 150, 200, 200)]
	[InlineData(3, "Enrage", 14, 19, 14)]
	[InlineData(4, "Speed", 7.1f, 9.1f, 7.1f)]
	public void Buff_GivesItsEffectAndANewOneComes10sLater(int seed, string buff, float before, float taken, float after)
	{
		// Each row's seed leads to the buff it names, and Stat reads the matching value: health,
		// strength or move speed. The walk below brings the player onto the pickup, which then
		// disappears.
		Start(seed);
		Do("wait 0.2", "click MenuManager act_SelectWarrior", "click MenuManager act_GameModeScreen", "click MenuManager act_ArenaPlay", "wait 0.2",
			"join Bob", "wait 7", "spawn Bob Warrior0 -3 0 0", "wait 0.5", "rpc Bob 1001 TakeDamage 50 2001", "wait 0.1");
		CharacterBase me = Get<CharacterBase>("1001");
		float Stat() => buff == "Renew" ? me.health : buff == "Enrage" ? me.strength : Get<AxisPlayerMove>("1001").moveSpeed;
		Assert.NotNull(Find(buff));
		Assert.Equal(before, Stat(), 3);
		Do("axis Vertical 1", "wait 0.85", "axis Vertical 0", "axis Horizontal 1", "wait 0.85", "axis Horizontal -1", "wait 0.4", "axis Horizontal 0");
		Assert.Equal(taken, Stat(), 3);
		Assert.Null(Find(buff));
		// 8.6 s after pickup the effect still holds and the container's collider is off. 1.2 s
		// later the collider is on again, Enrage and Speed are back to their old values, and
		// health restored by Renew stays.
		Do("wait 8.6");
		Assert.Equal(taken, Stat(), 3);
		Assert.False(Find("BuffContainer").GetComponent<BoxCollider>().enabled);
		Do("wait 1.2");
		Assert.Equal(after, Stat(), 3);
		Assert.True(Find("BuffContainer").GetComponent<BoxCollider>().enabled);
	}
}
