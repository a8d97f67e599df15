using UnityEngine;
using Xunit;
using static Play;

public class ArenaTests
{
	static void P(string s) { System.Console.WriteLine("## " + s); }
	static string Buff() { var b = Get<BuffContainer>("BuffContainer"); string s = ""; foreach (var x in b.buffBases) s += x.gameObject.activeSelf ? x.name : "-"; return s + " type " + b.currentBuffType + " coll " + Find("BuffContainer").GetComponent<BoxCollider>().enabled + " t " + Time.time; }
	[Fact]
	public void Explore()
	{
		ArenaMatch("Warrior");
		var me = Get<CharacterBase>("1001");
		P(Buff() + " str " + me.strength + " speed " + Get<AxisPlayerMove>("1001").moveSpeed + " h " + me.health);
		Do("rpc Bob 1001 TakeDamage 50 2001", "axis Horizontal 1", "wait 0.8", "axis Horizontal 0", "axis Vertical 1", "wait 0.8", "axis Vertical 0");
		P(Find("1001").transform.position + " " + Buff() + " str " + me.strength + " speed " + Get<AxisPlayerMove>("1001").moveSpeed + " h " + me.health);
		for (int i = 0; i < 12; i++) { Do("wait 1"); P(Buff()); }
	}
	[Fact]
	public void Explore2()
	{
		for (int s = 1; s < 8; s++) {
		Start(s);
		Do("wait 0.2", "click MenuManager act_SelectWarrior", "click MenuManager act_GameModeScreen", "click MenuManager act_ArenaPlay", "wait 0.2");
		Do("wait 5"); P(s + " " + Buff());
		}
	}
}
