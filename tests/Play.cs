/*
 * Provides the helpers every test shares: a seeded start, commands run in order through Game.Run,
 * and lookups of objects, components, labels and prefs. Parallel test runs are disabled because
 * all tests drive the same static Game.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game from its start with typed commands, as a player would.
public static class Play
{
	public static void Start(int seed = 1) { Game.Start(seed); }

	public static void Do(params string[] commands)
	{
		foreach (string c in commands)
			Game.Run(c);
	}

	/// <summary>
	/// A numeric name is taken as a PhotonView id and gives null if no view has it. Any other name
	/// is a GameObject name.
	/// </summary>
	public static GameObject Find(string name) { return int.TryParse(name, out int id) ? PhotonView.Find(id)?.gameObject : GameObject.Find(name); }
	public static string Label(string name) { return Find(name).GetComponent<UILabel>().text; }
	public static int Pref(string key) { return EncryptedPlayerPrefs.GetInt(key); }
	public static T Get<T>(string name) { return Find(name).GetComponent<T>(); }

	public static void ToArena(string character)
	{
		Start();
		Do("wait 0.2", "click MenuManager act_Select" + character, "click MenuManager act_GameModeScreen", "click MenuManager act_ArenaPlay", "wait 0.2");
	}

	/// <summary>
	/// Bob's character spawns at x, 0, z after he joins and 7 s pass.
	/// </summary>
	public static void ArenaMatch(string character, string enemy = "Warrior0", float x = -3, float z = 0)
	{
		ToArena(character);
		Do("join Bob", "wait 7", "spawn Bob " + enemy + " " + x + " 0 " + z, "wait 0.5");
	}
}
