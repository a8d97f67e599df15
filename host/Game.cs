using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// The start: does Unity's part for the game's scripts — builds the scenes, steps frames at 1/30 s and takes typed commands.
public static class Game
{
	public const float FrameTime = 1f / 30f;

	public static void Start(int seed)
	{
		Engine.Reset();
		PhotonNetwork.Reset();
		UnityEngine.Random.InitState(seed);
		MenuManager.selectedCharacter = null;
		Scenes.Register();
		Engine.LoadScene("Menu");
	}

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			Run(line);
	}

	public static void Run(string line)
	{
		Console.WriteLine("> " + line);
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
			return;
		try
		{
			Execute(w);
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException || e is InvalidCastException)
		{
			Console.WriteLine("? " + e.Message);
		}
	}

	static void Execute(string[] w)
	{
		switch (w[0])
		{
			case "click":
				if (!Target(w[1]).SendMessage(w[2]))
					Console.WriteLine("? " + w[1] + " has no method " + w[2]);
				break;
			case "type":
				Target(w[1]).GetComponent<UILabel>().text = string.Join(" ", w.Skip(2));
				break;
			case "key":
				Input.Tap(Enum.Parse<KeyCode>(w[1]));
				break;
			case "hold":
				Input.Press(Enum.Parse<KeyCode>(w[1]));
				break;
			case "release":
				Input.Release(Enum.Parse<KeyCode>(w[1]));
				break;
			case "axis":
				Input.SetAxis(w[1], Number(w[2]));
				break;
			case "mouse":
				Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
				break;
			case "wait":
				for (int i = (int)Math.Round(Number(w[1]) / FrameTime); i > 0; i--)
					Engine.Step(FrameTime);
				break;
			case "pause":
				Engine.Broadcast("OnApplicationPause", true);
				break;
			case "resume":
				Engine.Broadcast("OnApplicationPause", false);
				break;
			case "show":
				Show();
				break;
			case "room":
				PhotonServer.OpenRoom(w[1], w[2], w[3], w.Length > 4 ? new Hashtable { { "team", int.Parse(w[4]) } } : new Hashtable());
				break;
			case "join":
				if (PhotonNetwork.room == null)
					throw new InvalidOperationException("this client is in no room");
				PhotonServer.Join(w[1], w.Length > 2 ? new Hashtable { { "team", int.Parse(w[2]) } } : new Hashtable());
				break;
			case "leave":
				PhotonServer.Leave(Player(w[1]));
				break;
			case "spawn":
				PhotonServer.Spawn(Player(w[1]), w[2], new Vector3(Number(w[3]), Number(w[4]), Number(w[5])));
				break;
			case "rpc":
				Rpc(Player(w[1]), Target(w[2]).GetComponent<PhotonView>(), w[3], w.Skip(4).ToArray());
				break;
			case "send":
				PhotonServer.Send(Player(w[1]), Target(w[2]).GetComponent<PhotonView>() ?? throw new ArgumentException("that object has no PhotonView"), w.Skip(3).Select(Value).ToArray());
				break;
			case "disconnect":
				PhotonServer.Drop();
				break;
			default:
				Console.WriteLine("? unknown command " + w[0]);
				break;
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static object Value(string s)
	{
		if (s == "true" || s == "false")
			return s == "true";
		float[] n = s.Split(',').Select(Number).ToArray();
		if (n.Length == 3)
			return new Vector3(n[0], n[1], n[2]);
		if (n.Length == 4)
			return new Quaternion(n[0], n[1], n[2], n[3]);
		if (n.Length == 1)
			return n[0];
		throw new FormatException("'" + s + "' is no number, x,y,z or x,y,z,w");
	}

	static GameObject Target(string name)
	{
		GameObject go = int.TryParse(name, out int id) && PhotonView.Find(id) != null ? PhotonView.Find(id).gameObject : GameObject.Find(name);
		if (go == null)
			throw new ArgumentException("no active object " + name);
		return go;
	}

	static PhotonPlayer Player(string name)
	{
		PhotonPlayer p = PhotonServer.Player(name);
		if (p == null)
			throw new ArgumentException("no other player " + name + " in this room");
		return p;
	}

	static void Rpc(PhotonPlayer sender, PhotonView view, string method, string[] args)
	{
		if (view == null)
			throw new ArgumentException("that object has no PhotonView");
		foreach (MonoBehaviour mb in view.GetComponents<MonoBehaviour>())
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (m.Name == method && m.IsDefined(typeof(PunRPC)) && m.GetParameters().Length == args.Length)
				{
					PhotonServer.Rpc(sender, view, method, m.GetParameters().Select((p, i) => p.ParameterType == typeof(Vector3) ? (Vector3)Value(args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
					return;
				}
		throw new ArgumentException("no RPC " + method + " with " + args.Length + " argument(s)");
	}

	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

	static void Show()
	{
		Room room = PhotonNetwork.room;
		Console.WriteLine("scene " + Engine.sceneName + ", " + PhotonNetwork.connectionState + (room == null ? "" : ", room " + room.name + " " + string.Join(" ", room.players)));
		foreach (UIWidget w in UnityEngine.Object.FindObjectsOfType<UIWidget>())
		{
			string color = w.color.Equals(Color.white) ? "" : " " + w.color;
			if (w is UILabel label && label.text != "")
				Console.WriteLine("  label " + Path(w.transform) + ": " + label.text + color);
			else if (w is UISprite sprite && sprite.spriteName != "")
				Console.WriteLine("  sprite " + Path(w.transform) + ": " + sprite.spriteName + (sprite.fillAmount == 1 ? "" : " fill " + sprite.fillAmount.ToString("F2", CultureInfo.InvariantCulture))
					+ (w.transform.localScale.x == 1 ? "" : " width " + w.transform.localScale.x.ToString("F2", CultureInfo.InvariantCulture)) + color);
		}
		foreach (HUDText hud in UnityEngine.Object.FindObjectsOfType<HUDText>())
			foreach (HUDText.Entry e in hud.entries)
				Console.WriteLine("  hud " + Path(hud.transform) + ": " + e.text);
		foreach (Animator a in UnityEngine.Object.FindObjectsOfType<Animator>())
			if (a.activeBools.Any() || a.triggers.Count > 0)
				Console.WriteLine("  animator " + Path(a.transform) + ": " + string.Join(" ", a.activeBools) + (a.triggers.Count > 0 ? " (last trigger " + a.triggers[a.triggers.Count - 1] + ")" : ""));
		foreach (PhotonView v in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			CharacterBase cb = v.GetComponent<CharacterBase>();
			MinionBase minion = v.GetComponent<MinionBase>();
			Console.WriteLine("  view " + v.viewID + " owner " + v.owner + " " + v.name + " at " + v.transform.position + " tag " + v.tag
				+ (cb != null ? " health " + cb.health + "/" + cb.maxHealth : minion != null ? " health " + minion.health : ""));
		}
	}
}
