using UnityEngine;
using Xunit;
using static Play;

public class ArenaTests
{
	static void P(string s) { System.Console.WriteLine("## " + s); }
	static string Buff() { var b = Get<BuffContainer>("BuffContainer"); string s = ""; foreach (var x in b.buffBases) s += x.gameObject.activeSelf ? x.name : "-"; return s + " type " + b.currentBuffType + " coll " + Find("BuffContainer").GetComponent<BoxCollider>().enabled + " t " + Time.time; }
	[Theory]
	[InlineData(1)]
	[InlineData(3)]
	[InlineData(4)]
	public void Explore(int seed)
	{
		Start(seed);
		Do("wait 0.2", "click MenuManager act_SelectWarrior", "click MenuManager act_GameModeScreen", "click MenuManager act_ArenaPlay", "wait 0.2");
		Do("join Bob", "wait 7", "spawn Bob Warrior0 -3 0 0", "wait 0.5");
		var me = Get<CharacterBase>("1001");
		P(Buff() + " str " + me.strength + " speed " + Get<AxisPlayerMove>("1001").moveSpeed + " h " + me.health);
		Do("rpc Bob 1001 TakeDamage 50 2001", "axis Vertical 1", "wait 0.85", "axis Vertical 0", "axis Horizontal 1", "wait 0.85", "axis Horizontal 0", "wait 0.1");
		P(Find("1001").transform.position + " " + Buff() + " str " + me.strength + " speed " + Get<AxisPlayerMove>("1001").moveSpeed + " h " + me.health);
		for (int i = 0; i < 12; i++) { Do("wait 1"); P(Buff()+ " str " + me.strength + " speed " + Get<AxisPlayerMove>("1001").moveSpeed + " h " + me.health); }
	}
}
