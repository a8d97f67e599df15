// Stand-in for NGUI: the widget, tween, HUD text and localization members the game scripts use.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates the NGUI members the game reads; widgets only hold their fields and draw nothing, and
/// HUDText keeps each entry's text, color and time left, unlike NGUI, which renders them.
/// </summary>
public class UIRect : MonoBehaviour {
	[System.Serializable]
	public class AnchorPoint {
		public Transform target;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint();
}

public class UIWidget : UIRect {
	public Color color = Color.white;
}

public class UILabel : UIWidget {
	public string text = "";
	public int fontSize;
}

public class UISprite : UIWidget {
	public string spriteName = "";
	public float fillAmount = 1f;
}

public static class NGUITools {
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = Object.Instantiate(prefab);
		Transform t = go.transform;
		t.SetParent(parent.transform);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static void DestroyChildren(Transform t) {
		for (int i = t.childCount - 1; i >= 0; i--) {
			Transform child = t.GetChild(i);
			child.SetParent(null);
			Object.Destroy(child.gameObject);
		}
	}
}

public class TweenPosition : MonoBehaviour {
	public Vector3 from, to;
	public float duration = 1f;
	float factor;
	int direction;

	public void PlayForward() {
		direction = 1;
	}

	public void PlayReverse() {
		direction = -1;
	}

	void Update() {
		if (direction == 0)
			return;
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		factor = System.Math.Clamp(factor + direction * step, 0f, 1f);
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

public class HUDText : MonoBehaviour {
	public class Entry {
		public string text;
		public Color color;
		public float timeLeft;
	}

	public List<Entry> entries = new List<Entry>();

	public void Add(object text, Color c, float stayDuration) {
		entries.Add(new Entry { text = text?.ToString(), color = c, timeLeft = stayDuration });
	}

	void Update() {
		foreach (Entry e in entries)
			e.timeLeft -= Time.deltaTime;
		entries.RemoveAll(e => e.timeLeft <= 0f);
	}
}

public static class Localization {
	public static string language = "English";
}
