using UnityEngine;
using Xunit;
using static Play;

public class CharacterTests
{
	static void P(string s) { System.Console.WriteLine("### " + s); }
	[Fact]
	public void Explore()
	{
		ArenaMatch("Warrior", "Warrior0", -3, 5);
		var me = Find("1001");
		P("model rot " + me.GetComponent<AxisPlayerMove>().myRotationObject.rotation + " fwd " + me.GetComponent<AxisPlayerMove>().myRotationObject.forward);
		Do("key Alpha4", "wait 1");
		P("after charge " + me.transform.position);
		Do("axis Vertical 1", "wait 0.5", "axis Vertical 0");
		P("after move " + me.transform.position + " " + me.GetComponent<AxisPlayerMove>().myRotationObject.forward);
		Do("rpc Bob 1001 Stunned 1", "wait 0.1", "axis Vertical 1", "wait 0.5", "axis Vertical 0");
		P("stunned move " + me.transform.position + " " + me.GetComponent<CharacterBase>().stunned);
		Do("wait 1", "rpc Bob 1001 Slowed 2", "wait 0.1", "axis Vertical 1", "wait 0.5", "axis Vertical 0");
		P("slowed move " + me.transform.position + " " + me.GetComponent<CharacterBase>().slowed);
	}
}
