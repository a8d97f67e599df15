/*
 * Exercises in-match character behaviour by starting the game, driving it with typed commands
 * through Play, and asserting on scene objects. Characters are addressed by PhotonView id: 1001 is
 * the local player's character, 2001 the first character spawned by the simulated player Bob, and
 * 2002 his next one. Loss measures the enemy's health drop across a command sequence, and Walk
 * measures the local character's forward travel, so most checks read as one measured action.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

public class CharacterTests
{
	static float Hp(string view) { return Get<CharacterBase>(view).health; }
	static Transform Part(string view, string child) { return Find(view).transform.FindChild(child); }
	static Vector3 Me { get { return Find("1001").transform.position; } }

	/// <summary>
	/// Returns how much health view 2001 lost while the commands ran. Every damage check in this
	/// class measures against 2001, so ArenaMatch or Battleground must have spawned it first.
	/// </summary>
	static float Loss(params string[] commands)
	{
		float before = Hp("2001");
		Do(commands);
		return before - Hp("2001");
	}

	/// <summary>
	/// Holds the Vertical axis for the given seconds and returns only the change in z, so sideways
	/// travel is not counted.
	/// </summary>
	static float Walk(float seconds)
	{
		float z = Me.z;
		Do("axis Vertical 1", "wait " + seconds, "axis Vertical 0");
		return Me.z - z;
	}

	/// <summary>
	/// Builds a named object with a box collider of the given size centred on the position; tests
	/// call it inside Engine.Build to add floors and walls.
	/// </summary>
	static GameObject Box(string name, Vector3 at, Vector3 size)
	{
		GameObject box = new GameObject(name);
		box.transform.position = at;
		box.AddComponent<BoxCollider>().size = size;
		return box;
	}

	static void Battleground()
	{
		// Enters a quick-play battleground as Warrior. Bob then joins, spawns a Warrior at the
		// origin as view 2001, and sends his team and spawn RPCs. The short waits let each step
		// arrive before the next one.
		Start();
		Do("wait 0.2", "click MenuManager act_SelectWarrior", "click MenuManager act_GameModeScreen", "click MenuManager act_QuickPlay", "wait 1.5",
			"join Bob 2", "wait 0.1", "spawn Bob Warrior0 0 0 0", "wait 0.1", "rpc Bob 2001 AddMeToTeam 2", "rpc Bob 2001 ISpawned", "wait 0.1");
	}

	[Fact]
	public void OwnCharacter_ControlsAndCameraForTheLocalPlayerOnly()
	{
		ArenaMatch("Warrior");
		// Each pair is a view id and whether it belongs to this client, so the same checks must
		// give opposite results for 1001 and 2001.
		foreach ((string view, bool mine) in new[] { ("1001", true), ("2001", false) })
		{
			foreach (string part in new[] { "Main Camera", "SkillContainer", "Joystick" })
				Assert.Equal(mine, Part(view, part).gameObject.activeSelf);
			Assert.Equal(mine, Get<AxisPlayerMove>(view).enabled);
			Assert.Equal(mine, Get<WarriorClass>(view).enabled);
			Assert.Equal(mine ? Color.green : Color.red, Part(view, "HealthBar").GetComponent<UISprite>().color);
		}
		// Walking moves only the local character, while 2001 stays where ArenaMatch spawned it at
		// x -3.
		Assert.True(Walk(0.5f) > 3);
		Assert.Equal(new Vector3(-3, 0, 0), Find("2001").transform.position);
		// A state message from Bob moves the remote copy to 3,0,2 within a second and sets its Run
		// flag. It also shows 150 of 200 health as a bar scale of 0.75.
		Do("send Bob 2001 0,0,0,1 3,0,2 true false false 150 200", "wait 1");
		Assert.True(Vector3.Distance(new Vector3(3, 0, 2), Find("2001").transform.position) < 0.01f);
		Assert.True(Part("2001", "Model").GetComponent<Animator>().GetBool("Run"));
		Assert.Equal(0.75f, Part("2001", "HealthBar").localScale.x);
	}

	[Fact]
	public void OthersProjectiles_FlyButOnlyTheCastersCopyHits()
	{
		Battleground();
		// Bob's Hunter at x -8 fires an arrow that reaches z 12.5 to 15 on this client. Minion1
		// still keeps its 100 health.
		Do("spawn Bob Hunter0 -8 0 0", "wait 0.1", "rpc Bob 2002 rpc_ThrowBasicArrow 50 2002", "wait 0.7");
		Assert.InRange(Find("BasicArrow(Clone)").transform.position.z, 12.5f, 15);
		Assert.Equal(100, Get<MinionBase>("Minion1").health);
	}

	[Fact]
	public void Movement_AxesMoveAndTurn_NoneWhileStunnedAttackingOrDead_HalfWhileSlowed()
	{
		ArenaMatch("Warrior");
		// 3.55 units in 0.5 s is about 7.1 units per second.
		Assert.Equal(3.55f, Walk(0.5f), 2);
		Assert.Equal(Vector3.forward, Get<AxisPlayerMove>("1001").myRotationObject.forward);
		// A 1 s stun blocks movement. After it ends, Alpha1 starts an attack that also blocks
		// walking.
		Do("rpc Bob 1001 Stunned 1", "wait 0.1");
		Assert.Equal(0, Walk(0.5f), 3);
		Do("wait 1", "key Alpha1", "wait 0.1");
		Assert.Equal(0, Walk(0.3f), 3);
		Do("wait 0.5", "rpc Bob 1001 Slowed 2", "wait 0.1");
		// 1.775 is half of the 3.55 measured above. The 500 damage that follows kills the
		// character and stops movement.
		Assert.Equal(1.775, Walk(0.5f), 0.01);
		Do("rpc Bob 1001 TakeDamage 500 2001", "wait 0.1");
		Assert.Equal(0, Walk(0.3f), 3);
	}

	[Fact]
	public void Damage_ShowsHudTextAndBar_DeathPlaysAndCounts()
	{
		ArenaMatch("Warrior");
		Do("rpc Bob 1001 TakeDamage 50 2001", "wait 0.1");
		// The hit shows -50 as the first HUD entry and a bar scale of 0.75, so full health here is
		// 200.
		Assert.Equal("-50", Part("1001", "hudText").GetComponent<HUDText>().entries[0].text);
		Assert.Equal(0.75f, Part("1001", "HealthBar").localScale.x, 3);
		// 150 more empties the 200 health, and the extra 10 lands on a dead character. Deaths
		// still reads 1 in both prefs and Photon properties.
		Do("rpc Bob 1001 TakeDamage 150 2001", "rpc Bob 1001 TakeDamage 10 2001", "wait 0.1");
		Assert.True(Get<CharacterBase>("1001").isDead);
		Assert.Contains("ArenaDie", Part("1001", "Model").GetComponent<Animator>().triggers);
		Assert.Equal(1, Pref("Deaths"));
		Assert.Equal(1, PhotonNetwork.player.customProperties["Deaths"]);
		Assert.False(Part("1001", "SkillContainer").gameObject.activeSelf);
	}

	[Fact]
	public void Warrior_BasicBladestormThunderboltAndCooldownFill()
	{
		// Bob's Warrior spawns at x -2 instead of the default -3.
		ArenaMatch("Warrior", "Warrior0", -2);
		Assert.Equal(0, Loss("click 1001 act_InputBasicAttack", "wait 0.5"));
		// The basic attack costs the enemy nothing here, yet its cooldown sprite is about half
		// filled 0.5 s later.
		Assert.InRange(Part("1001", "SkillContainer").FindChild("Skill1CD").GetComponent<UISprite>().fillAmount, 0.4f, 0.6f);
		// Bladestorm cast while stunned and slowed for 5 s deals 130 to 140 over 2.6 s and leaves
		// neither state set.
		Assert.InRange(Loss("rpc Bob 1001 Stunned 5", "rpc Bob 1001 Slowed 5", "wait 0.1", "key Alpha2", "wait 2.6"), 130, 140);
		Assert.False(Get<CharacterBase>("1001").stunned || Get<CharacterBase>("1001").slowed);
		Do("hold Alpha3", "wait 0.2");
		Assert.True(Part("1001", "Model").FindChild("SkillArrow").GetComponent<SpriteRenderer>().enabled);
		Assert.InRange(Loss("release Alpha3", "wait 0.3"), 40, 41);
	}

	[Fact]
	public void Mage_IceLanceFrostboltFrostNovaTeleport()
	{
		ArenaMatch("Mage");
		Do("hold Alpha1", "wait 0.2");
		Assert.True(Part("1001", "Model").FindChild("SkillArrow").GetComponent<SpriteRenderer>().enabled);
		// Ice Lance needs a hold and release, and Frostbolt uses its down and up buttons. Frost
		// Nova must also leave the enemy stunned and slowed.
		Assert.InRange(Loss("release Alpha1", "wait 0.5"), 22, 24);
		Assert.InRange(Loss("click 1001 act_InputFrostboltDown", "click 1001 act_InputFrostboltUp", "wait 0.5"), 36, 38);
		Assert.InRange(Loss("key Alpha3", "wait 0.6"), 20, 23);
		Assert.True(Get<CharacterBase>("2001").stunned && Get<CharacterBase>("2001").slowed);
		// A 0.03 s forward tap turns the Mage toward +z, and the teleport then lands at z 7.24.
		Do("axis Vertical 1", "wait 0.03", "axis Vertical 0", "click 1001 act_InputTeleport", "wait 0.1");
		Assert.Equal(7.24, Me.z, 0.01);
		// The wall spans x -11 to -1, y 0 to 2 and z 11 to 29. With it in place, the next teleport
		// ends at z 8.
		Engine.Build(() => Box("Wall", new Vector3(-6, 1, 20), new Vector3(10, 2, 18)));
		Do("wait 10", "click 1001 act_InputTeleport", "wait 0.1");
		Assert.Equal(8, Me.z, 0.01);
	}

	[Fact]
	public void Hunter_ArrowsWhileHeldFrostShockAndSprint()
	{
		ArenaMatch("Hunter");
		// Arrows keep firing while Alpha1 is held, dealing 58 to 60 in a second, and the second
		// after release costs nothing.
		Assert.InRange(Loss("hold Alpha1", "wait 1"), 58, 60);
		Assert.Equal(0, Loss("release Alpha1", "wait 1"));
		Assert.InRange(Loss("click 1001 act_InputFrostAttackDown", "click 1001 act_InputFrostAttackUp", "wait 0.5"), 31, 32);
		Assert.InRange(Loss("hold Alpha3", "wait 0.1", "release Alpha3", "wait 0.5"), 33, 35);
		AxisPlayerMove move = Get<AxisPlayerMove>("1001");
		Do("key Alpha4", "wait 0.1");
		// Sprint adds 2 to moveSpeed, and two seconds later the value is back at 8.3.
		Assert.Equal(10.3, move.moveSpeed, 0.01);
		Do("wait 2");
		Assert.Equal(8.3, move.moveSpeed, 0.01);
	}

	[Fact]
	public void Experience_KillsAndMinionsLevelUp_SkillPointsSpent()
	{
		Battleground();
		WorldManager wm = Get<WorldManager>("_WorldManager");
		// Damage from 1001 to the minion at view 3 fills the bar to 150 of 350. Killing Bob's
		// character then reaches level 2, which is shown in the HUD, on the character and by the
		// level-up screen.
		Do("rpc Bob 3 minionTakeDamage 100 1001", "wait 0.1");
		Assert.Equal(150 / 350.0, wm.lvlExpBar.transform.localScale.x, 0.001);
		Do("rpc Bob 2001 TakeDamage 300 1001", "wait 0.1");
		Assert.Equal("Level 2", Label("lbl_Lvl"));
		Assert.Equal("2", Part("1001", "lbl_Level").GetComponent<UILabel>().text);
		Assert.True(wm.lvlUpScreen.activeSelf);
		// One point each on agility and health gives moveSpeed 7.3 and maxHealth 210, and the
		// screen closes after these clicks.
		Do("click 1001 AddAgility", "click 1001 AddHealth");
		Assert.Equal(7.3, Get<AxisPlayerMove>("1001").moveSpeed, 0.001);
		Assert.Equal(210, Get<CharacterBase>("1001").maxHealth);
		Assert.False(wm.lvlUpScreen.activeSelf);
	}

	[Fact]
	public void Recording_StartsStopsAndOpensSharing()
	{
		ToArena("Warrior");
		RecordGamePlay r = Get<RecordGamePlay>("RecordGamePlay");
		// Console output is captured between Record and StopRecord so the sharing message can be
		// found, and the writer is restored before any assertion.
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		Do("click RecordGamePlay Record", "wait 0.1");
		// The state during recording is saved here because StopRecord changes the buttons before
		// the asserts run.
		bool recording = r.btn_StopRecord.activeSelf && !r.btn_StartRecord.activeSelf;
		Do("click RecordGamePlay StopRecord", "wait 0.1");
		Console.SetOut(console);
		Assert.True(recording);
		Assert.True(r.btn_StartRecord.activeSelf && !r.btn_StopRecord.activeSelf);
		Assert.Contains("Sharing dialog opened", log.ToString());
	}

	[Fact]
	public void ClickToMove_GoesWhereClicked_IgnoresGuiRect_BacksOffWalls()
	{
		Start();
		GameObject hero = null;
		Engine.Build(() =>
		{
			// The floor's top face is at y 0, and the camera at 5,10,-10 looks down at 45 degrees
			// toward +z.
			Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
			GameObject cam = new GameObject("Cam") { tag = "MainCamera" };
			cam.AddComponent<Camera>();
			cam.transform.position = new Vector3(5, 10, -10);
			cam.transform.rotation = Quaternion.LookRotation(new Vector3(0, -10, 10));
			hero = new GameObject("Hero");
			hero.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
			hero.AddComponent<ARPGPlayerMove>();
		});
		// A click at 100,50 leaves the hero at the origin. A click at 400,300 walks it to within
		// 0.5 of 5,0,0, facing +x.
		Do("wait 0.1", "mouse 100 50", "axis Fire1 1", "wait 0.1", "axis Fire1 0", "wait 1");
		Assert.Equal(Vector3.zero, hero.transform.position);
		Do("mouse 400 300", "axis Fire1 1", "wait 0.03", "axis Fire1 0", "wait 2");
		Assert.True(Vector3.Distance(hero.transform.position, new Vector3(5, 0, 0)) <= 0.5f);
		Assert.True(hero.transform.forward.x > 0.9f);
		// The wall covers x 3 to 7 and z 8.5 to 9.5. A move toward 5,0,12 behind it stops the hero
		// at z 7 to 7.75, short of the wall face.
		Engine.Build(() => Box("Wall", new Vector3(5, 0, 9), new Vector3(4, 2, 1)));
		hero.GetComponent<ARPGPlayerMove>().MoveToPosition(new Vector3(5, 0, 12));
		Do("wait 2");
		Assert.InRange(hero.transform.position.z, 7, 7.75f);
	}

	[Fact]
	public void SkillDuringCooldown_DoesNothing()
	{
		ArenaMatch("Warrior");
		Assert.True(Loss("key Alpha1", "wait 0.6") > 0);
		// A second press or a basic-attack click within the cooldown does nothing. A press 1.1 s
		// after the first hits again.
		Assert.Equal(0, Loss("key Alpha1", "click 1001 act_InputBasicAttack", "wait 0.3"));
		Assert.True(Loss("wait 0.2", "key Alpha1", "wait 0.5") > 0);
	}

	[Fact]
	public void Stunned_CannotCastUntilTheStunEnds_ButBladestormBreaksIt()
	{
		ArenaMatch("Warrior");
		Do("rpc Bob 1001 Stunned 1", "wait 0.1");
		Assert.True(Part("1001", "Model").GetComponent<Animator>().GetBool("Stunned"));
		Assert.NotNull(Part("1001", "stunSource").GetComponent<AudioSource>().lastPlayed);
		// During the stun neither cast route hurts the enemy, and a press 1.2 s after the stun
		// began works again.
		Assert.Equal(0, Loss("key Alpha1", "wait 0.3", "click 1001 act_InputBasicAttack", "wait 0.3"));
		Assert.True(Loss("wait 0.5", "key Alpha1", "wait 0.5") > 0);
		// Bladestorm cast during a fresh 5 s stun clears it.
		Do("wait 1", "rpc Bob 1001 Stunned 5", "wait 0.1", "key Alpha2", "wait 0.1");
		Assert.False(Get<CharacterBase>("1001").stunned);
	}

	[Fact]
	public void Charge_WithAWallWithinThreeMetres_StaysPut()
	{
		// Bob's Warrior is at -3,0,5, and the wall spans x -4 to -3 and z -0.5 to 0.5.
		ArenaMatch("Warrior", "Warrior0", -3, 5);
		Engine.Build(() => Box("Wall", new Vector3(-3.5f, 0, 0), new Vector3(1, 2, 1)));
		Do("key Alpha4", "wait 1");
		Assert.Equal(-6, Me.x, 0.01);
		// After a tap to face -x and a 10 s wait, the charge carries the character to about x
		// -12.7. After walking back toward the wall for 0.87 s, a later charge leaves x unchanged.
		Do("axis Horizontal -1", "wait 0.03", "axis Horizontal 0", "wait 10", "click 1001 act_InputCharge", "wait 1");
		Assert.InRange(Me.x, -13.24, -12.24);
		Do("axis Horizontal 1", "wait 0.87", "axis Horizontal 0", "wait 10");
		float x = Me.x;
		Do("key Alpha4", "wait 1");
		Assert.Equal(x, Me.x, 0.01);
	}

	[Fact]
	public void Experience_SeveralLevelsAtOnce_UsesEachLevelsCap_AndTheLastPastTheTable()
	{
		Battleground();
		// A level-20 victim lifts the player several levels to level 4, with 200 of 850 on the
		// bar. A level-2000 victim lifts the player to level 25, and the bar uses 20000 as the cap
		// past the level table.
		Do("rpc Bob 2001 rpc_ShowLevel 20", "rpc Bob 2001 TakeDamage 300 1001", "wait 0.1");
		Assert.Equal("Level 4", Label("lbl_Lvl"));
		Assert.Equal(200 / 850.0, Get<WorldManager>("_WorldManager").lvlExpBar.transform.localScale.x, 0.001);
		Do("spawn Bob Warrior0 0 0 5", "wait 0.1", "rpc Bob 2002 rpc_ShowLevel 2000", "rpc Bob 2002 TakeDamage 300 1001", "wait 0.1");
		Assert.Equal("Level 25", Label("lbl_Lvl"));
		Assert.Equal(8150 / 20000.0, Get<WorldManager>("_WorldManager").lvlExpBar.transform.localScale.x, 0.001);
	}
}
