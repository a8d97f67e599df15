// Stand-in for the Unity engine's small services (not a rebuild): time, input, camera, animator, effects, log, prefs, scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static double now;
		public static float deltaTime { get; private set; }
		public static float time { get { return (float)now; } }
		public static int frameCount { get; private set; }
		internal static void Advance(float dt) { deltaTime = dt; now += dt; frameCount++; }
		internal static void Reset() { now = 0; deltaTime = 0; frameCount = 0; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 800 by 600 and writable here, whereas Unity's screen size is read-only and
		/// follows the real window.
		/// </summary>
		public static int width = 800, height = 600;
	}

	public enum KeyCode { None, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Escape, Return }

	public static class Input
	{
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		/// <summary>
		/// An axis never set gives 0 here, whereas Unity throws for an axis missing from its input
		/// settings; a set value comes back at once, without Unity's keyboard-axis smoothing.
		/// </summary>
		public static float GetAxis(string axis) { return axes.TryGetValue(axis, out float v) ? v : 0f; }

		public static void Press(KeyCode key) { down.Add(key); }
		public static void Release(KeyCode key) { up.Add(key); }
		public static void Tap(KeyCode key) { Press(key); tapped.Add(key); }
		public static void SetAxis(string axis, float value) { axes[axis] = value; }

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode k in tapped)
				Release(k);
			tapped.Clear();
		}
		internal static void Reset()
		{
			down.Clear(); up.Clear(); tapped.Clear(); axes.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.tag == "MainCamera")
						return c;
				return null;
			}
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			float h = (float)Math.Tan(fieldOfView * Math.PI / 360.0), aspect = (float)Screen.width / Screen.height;
			Vector3 local = new Vector3((2f * p.x / Screen.width - 1f) * h * aspect, (2f * p.y / Screen.height - 1f) * h, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public List<string> triggers = new List<string>();
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
		public IEnumerable<string> activeBools { get { foreach (KeyValuePair<string, bool> b in bools) if (b.Value) yield return b.Key; } }
		public void SetTrigger(string name) { triggers.Add(name); }
	}

	public class ParticleSystem : Component
	{
		public float time;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioClip : Object { }
	public class Material : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip lastPlayed { get; private set; }
		public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}
	public class SpriteRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public static class Debug
	{
		static Dictionary<string, int> lastFrame = new Dictionary<string, int>();
		public static void Log(object message) { Write(message); }
		public static void LogWarning(object message) { Write(message); }
		public static void LogError(object message) { Write(message); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		static void Write(object message)
		{
			string text = message == null ? "Null" : message.ToString();
			// A text written in this frame or the one before is skipped, unlike Unity, which logs
			// every call: a warning sent every frame prints once until a frame passes without it.
			if (!lastFrame.TryGetValue(text, out int frame) || frame < Time.frameCount - 1)
				Console.WriteLine(text);
			lastFrame[text] = Time.frameCount;
		}
	}

	public static class Application
	{
		public static void OpenURL(string url) { Debug.Log("Open URL: " + url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
	}
}
