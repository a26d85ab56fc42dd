// Stand-in for the Unity engine (UnityEngine): only the members the project calls, written from those calls.
// Loop runs what a device runs: Awake, then Start before the first Update, Update and OnGUI every frame, and
// coroutines, in fixed time steps so that a run repeats exactly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }

public class Object
{
	public string name;
	internal bool destroyed;
	public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
	public static void Destroy(Object o) => Loop.doomed.Add(o);
	public static void DontDestroyOnLoad(Object o) { }

	public static GameObject Instantiate(GameObject original)
	{
		var map = new Dictionary<object, object>();
		var copy = original.Copy(map);
		foreach (Component c in map.Values.OfType<Component>()) c.Relink(map);
		copy.transform.SetParent(null);
		return copy;
	}
}

public class Component : Object
{
	public GameObject gameObject;
	public new string name => gameObject.name;
	public Transform transform => gameObject.transform;
	public T GetComponent<T>() => gameObject.GetComponent<T>();
	internal Component Clone() => (Component)MemberwiseClone();
	internal virtual void Relink(Dictionary<object, object> map) => gameObject = (GameObject)map[gameObject];
}

public class Behaviour : Component { public bool enabled = true; }

public class MonoBehaviour : Behaviour
{
	class Routine { public IEnumerator it; public object wait; public int frame; }
	List<Routine> routines = new List<Routine>();
	internal bool awoken, started;

	public static void print(object message) => Debug.Log(message);

	public void StartCoroutine(IEnumerator routine)
	{
		var r = new Routine { it = routine };
		routines.Add(r);
		Step(r);
	}

	public void StopAllCoroutines() => routines.Clear();

	void Step(Routine r)
	{
		r.frame = Loop.frame;
		if (r.it.MoveNext()) r.wait = r.it.Current;
		else routines.Remove(r);
	}

	internal void Resume()
	{
		foreach (var r in routines.ToList())
			if (routines.Contains(r) && r.frame < Loop.frame && (!(r.wait is YieldInstruction y) || y.Done)) Step(r);
	}

	internal void Call(string message)
	{
		var m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
		m?.Invoke(this, null);
	}
}

public class GameObject : Object
{
	public List<Component> components = new List<Component>();
	public bool activeSelf = true;
	public Transform transform;

	/// <summary>
	/// Every new object gets a RectTransform and starts as a scene root, whereas Unity gives a
	/// plain Transform to an object outside a canvas.
	/// </summary>
	public GameObject(string name)
	{
		this.name = name;
		transform = AddComponent<RectTransform>();
		Loop.roots.Add(this);
	}

	/// <summary>
	/// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's scripts.
	/// </summary>
	public void SetActive(bool value) => activeSelf = value;
	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

	/// <summary>
	/// Here Awake waits for the next Loop.Frame, whereas Unity calls it inside AddComponent on an
	/// active object.
	/// </summary>
	public T AddComponent<T>() where T : Component, new()
	{
		var c = new T { gameObject = this };
		components.Add(c);
		return c;
	}

	internal GameObject Copy(Dictionary<object, object> map)
	{
		var g = (GameObject)MemberwiseClone();
		map[this] = g;
		g.components = components.Select(c => (Component)(map[c] = c.Clone())).ToList();
		g.transform = (Transform)map[transform];
		foreach (var child in transform.children) child.gameObject.Copy(map);
		return g;
	}
}

public class Transform : Component
{
	public Transform parent { get; private set; }
	internal List<Transform> children = new List<Transform>();
	public Quaternion localRotation = Quaternion.Euler(0, 0, 0);
	public Vector3 localScale = Vector3.one;
	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];

	public void SetParent(Transform p)
	{
		if (parent == null) Loop.roots.Remove(gameObject); else parent.children.Remove(this);
		parent = p;
		if (p == null) Loop.roots.Add(gameObject); else p.children.Add(this);
	}

	public Transform Find(string path)
	{
		Transform t = this;
		foreach (var n in path.Split('/')) t = t?.children.Find(c => c.gameObject.name == n);
		return t;
	}

	internal override void Relink(Dictionary<object, object> map)
	{
		base.Relink(map);
		if (parent != null && map.TryGetValue(parent, out var p)) parent = (Transform)p;
		children = children.Select(c => (Transform)map[c]).ToList();
	}
}

public class RectTransform : Transform
{
	public Vector2 pivot = new Vector2(0.5f, 0.5f);
	public Vector2 sizeDelta;
	public Vector2 anchoredPosition;

	// The screen area: the root spans the screen; a zero size stretches over the parent.
	public Rect Area()
	{
		var a = parent is RectTransform p ? p.Area() : new Rect(0, 0, Screen.width, Screen.height);
		float w = sizeDelta.x == 0 ? a.width : sizeDelta.x, h = sizeDelta.y == 0 ? a.height : sizeDelta.y;
		return new Rect(a.x + a.width / 2 + anchoredPosition.x - pivot.x * w, a.y + a.height / 2 + anchoredPosition.y - pivot.y * h, w, h);
	}

	public Vector3 position { get { var r = Area(); return new Vector3(r.x + pivot.x * r.width, r.y + pivot.y * r.height, 0); } }
}

public struct Vector2
{
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => new Vector2(0, 0);
	public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
	public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
	public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	public override string ToString() => $"({x:F1}, {y:F1})";
}

public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 one => new Vector3(1, 1, 1);
	public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

public struct Quaternion
{
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	// Unity's order: z, then x, then y.
	public static Quaternion Euler(float x, float y, float z)
	{
		float h = MathF.PI / 360;
		return new Quaternion(0, MathF.Sin(y * h), 0, MathF.Cos(y * h)) * new Quaternion(MathF.Sin(x * h), 0, 0, MathF.Cos(x * h))
			* new Quaternion(0, 0, MathF.Sin(z * h), MathF.Cos(z * h));
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

	public Vector3 eulerAngles
	{
		get
		{
			double d = 180 / Math.PI, sx = Math.Clamp(2 * (w * x - y * z), -1, 1);
			Func<double, float> deg = r => (float)((r * d % 360 + 360) % 360);
			return new Vector3(deg(Math.Asin(sx)), deg(Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
				deg(Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));
		}
	}
}

public struct Rect
{
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
}

public struct Color
{
	public float r, g, b;
	public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
	public static Color red => new Color(1, 0, 0);
	public static Color gray => new Color(0.5f, 0.5f, 0.5f);
	public static Color blue => new Color(0, 0, 1);
	public static Color white => new Color(1, 1, 1);
}

public static class Mathf
{
	public static float DeltaAngle(float current, float target)
	{
		float d = ((target - current) % 360 + 360) % 360;
		return d > 180 ? d - 360 : d;
	}

	public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
}

public static class Random
{
	static System.Random random = new System.Random();
	public static int Range(int min, int max) => random.Next(min, max);
}

public enum KeyCode { Escape }

public class Gyroscope { public bool enabled; public Quaternion attitude = Quaternion.Euler(0, 0, 0); }

// Set by whatever drives the loop.
public static class Input
{
	public static Vector3 mousePosition;
	public static Gyroscope gyro = new Gyroscope();
	public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
	public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
}

/// <summary>
/// The screen is fixed at 1280 by 720 here, whereas Unity reports the device's screen.
/// </summary>
public static class Screen { public static int width = 1280, height = 720; }

/// <summary>
/// Time advances only in Loop.Frame, by 0.02 per frame, rather than with the clock as in Unity.
/// </summary>
public static class Time { public static float time; }

public enum LogType { Log, Exception }
public delegate void LogCallback(string condition, string stackTrace, LogType type);

public static class Debug
{
	public static void Log(object message)
	{
		Console.WriteLine(message);
		Application.logMessageReceived?.Invoke(message + "", "", LogType.Log);
	}
}

public static class Application
{
	public static LogCallback logMessageReceived;
	public static bool quit;
	/// <summary>
	/// Prints the address instead of opening it as Unity does.
	/// </summary>
	public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	public static void Quit() => quit = true;
}

public static class PlayerPrefs
{
	/// <summary>
	/// Values are held only in memory and cleared by Loop.Reset, whereas Unity keeps them on the
	/// device between runs.
	/// </summary>
	internal static Dictionary<string, int> values = new Dictionary<string, int>();
	public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
	public static void SetInt(string key, int value) => values[key] = value;
}

public class YieldInstruction { internal virtual bool Done => true; }

public class WaitForFixedUpdate : YieldInstruction { }

public class WaitForSeconds : YieldInstruction
{
	float end;
	public WaitForSeconds(float seconds) => end = Time.time + seconds;
	internal override bool Done => Time.time >= end - Loop.step / 2;
}

public class WaitUntil : YieldInstruction
{
	Func<bool> predicate;
	public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
	internal override bool Done => predicate();
}

// A real HTTP GET, finished before the next frame. The environment variable SERVICES_URL, where set,
// sends it to the replacement services on this machine, keeping path and query.
public class WWW
{
	static HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
	public string text, error;
	byte[] bytes = new byte[0];

	public WWW(string url)
	{
		var services = Environment.GetEnvironmentVariable("SERVICES_URL");
		if (!string.IsNullOrEmpty(services)) url = services.TrimEnd('/') + new Uri(url).PathAndQuery;
		try
		{
			var answer = http.GetAsync(url).Result;
			bytes = answer.Content.ReadAsByteArrayAsync().Result;
			if (!answer.IsSuccessStatusCode) error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
		}
		catch (Exception e) { error = e.GetBaseException().Message; }
		text = System.Text.Encoding.UTF8.GetString(bytes);
	}

	// Sized from the PNG header's width and height.
	public Texture2D texture => new Texture2D(BigEndian(16), BigEndian(20));
	int BigEndian(int at) => bytes.Length < at + 4 ? 0 : bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
}

public class Texture2D : Object
{
	public int width, height;
	public Texture2D(int width, int height) { this.width = width; this.height = height; }
}

public class Sprite : Object
{
	public Texture2D texture;
	/// <summary>
	/// The rect and pivot are ignored here, whereas Unity cuts the sprite from the texture by the
	/// rect and places it by the pivot.
	/// </summary>
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
}

public class AudioClip : Object { }

public class AudioSource : Component
{
	public AudioClip clip;
	public bool isPlaying;
	public void Play() => isPlaying = true;
	public void Pause() => isPlaying = false;
}

public class Animator : Behaviour { }

// GUI.Button answers a tap on its caption; GUILayout.Label keeps what it draws.
public static class GUI
{
	public static Color color;
	public static string tapped;
	public static bool Button(Rect position, string text) => text == tapped;
}

public static class GUILayout
{
	public static string shown;
	/// <summary>
	/// Only the last label drawn is kept, and Host.Show prints it; Unity draws each label on
	/// screen.
	/// </summary>
	public static void Label(string text) => shown = text;
}

// The host's side of the engine: the scene's roots, the frame loop and a fresh start.
public static class Loop
{
	public const float step = 0.02f;
	public static int frame;
	internal static List<GameObject> roots = new List<GameObject>();
	internal static List<Object> doomed = new List<Object>();

	public static void Reset()
	{
		roots.Clear();
		doomed.Clear();
		PlayerPrefs.values.Clear();
		Time.time = frame = 0;
		Input.keysDown.Clear();
		Input.gyro = new Gyroscope();
		Application.logMessageReceived = null;
		Application.quit = false;
		GUILayout.shown = GUI.tapped = null;
		admob.Admob.instance = null;
		Advertisements.Advertisement.Reset();
		Billing.paid = false;
	}

	// The active objects, parents before children: the order they are drawn in.
	public static List<GameObject> Active()
	{
		var list = new List<GameObject>();
		foreach (var g in roots.ToList()) Walk(g, list);
		return list;
	}

	static void Walk(GameObject g, List<GameObject> list)
	{
		if (!g.activeSelf) return;
		list.Add(g);
		foreach (var c in g.transform.children.ToList()) Walk(c.gameObject, list);
	}

	public static void Frame()
	{
		var all = Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		foreach (var b in all.Where(b => !b.awoken)) { b.awoken = true; b.Call("Awake"); }
		foreach (var b in all.Where(b => b.enabled && !b.started && !b.destroyed)) { b.started = true; b.Call("Start"); }
		foreach (var b in all.Where(b => b.enabled && !b.destroyed)) b.Call("Update");
		foreach (var b in all.Where(b => !b.destroyed)) b.Resume();
		foreach (var b in all.Where(b => b.enabled && !b.destroyed)) b.Call("OnGUI");
		foreach (var o in doomed) Remove(o);
		doomed.Clear();
		GUI.tapped = null;
		Input.keysDown.Clear();
		frame++;
		Time.time = frame * step;
	}

	public static void Wait(float seconds)
	{
		for (int n = (int)Math.Round(seconds / step); n > 0 && !Application.quit; n--) Frame();
	}

	static void Remove(Object o)
	{
		o.destroyed = true;
		if (o is GameObject g)
		{
			g.components.ForEach(c => c.destroyed = true);
			if (g.transform.parent == null) roots.Remove(g); else g.transform.parent.children.Remove(g.transform);
		}
		else if (o is Component c) c.gameObject.components.Remove(c);
	}
}
