// Stand-in for the Unity engine's value types and services (UnityEngine): vectors, colours, maths,
// time, input, prefs, resources, logging, the application, and the small components the game uses.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return string.Format("({0:0.0}, {1:0.0})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		internal static Vector3 Inverse(Vector3 a) { return new Vector3(1 / a.x, 1 / a.y, 1 / a.z); }
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		public override string ToString() { return string.Format("({0:0.0}, {1:0.0}, {2:0.0})", x, y, z); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator !=(Color x, Color y) { return !(x == y); }
		public override bool Equals(object o) { return o is Color c && this == c; }
		public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
		public override string ToString()
		{
			// Hex text here; Unity's Color.ToString gives the form RGBA(r, g, b, a) with
			// fractional values.
			return string.Format("#{0:X2}{1:X2}{2:X2}{3}", (int)(r * 255), (int)(g * 255), (int)(b * 255), a < 1 ? ((int)(a * 255)).ToString("X2") : "");
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 size { get { return new Vector2(width, height); } }
		public Vector2 center { get { return new Vector2(x + width / 2, y + height / 2); } }
		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
	}

	public static class Mathf
	{
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static int Abs(int a) { return Math.Abs(a); }
		public static float Abs(float a) { return Math.Abs(a); }
		public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static void InitState(int seed) { rng = new System.Random(seed); }
		// the int form leaves out max, as Unity's does
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed size here; Unity reports the size of the window or screen.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		// keys the host pressed for this frame
		public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
	}

	// kept in memory for the run
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteAll() { prefs.Clear(); }
		/// <summary>
		/// Does nothing here; Unity writes the prefs to disk so they last past the run.
		/// </summary>
		public static void Save() { }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		// Resources/<path>.txt beside the program
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? (T)(Object)new TextAsset { name = path, text = File.ReadAllText(file) } : null;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			string line = message?.ToString();
			Host.log.Add(line);
			if (Host.echo) Console.WriteLine(line);
		}
		public static void LogError(object message) { Log("Error: " + message); }
	}

	public static class Application
	{
		/// <summary>
		/// The address is only recorded and logged here, not opened as in Unity.
		/// </summary>
		public static void OpenURL(string url) { Host.urls.Add(url); Debug.Log("Open URL " + url); }
		/// <summary>
		/// Only a flag is set here; Unity closes the player.
		/// </summary>
		public static void Quit() { Host.quit = true; Debug.Log("Application quit"); }
	}

	public static class LayerMask
	{
		/// <summary>
		/// Only the built-in UI layer is known here; Unity also finds the project's own named
		/// layers.
		/// </summary>
		public static int NameToLayer(string layerName) { return layerName == "UI" ? 5 : -1; }
	}

	public static class Gizmos
	{
		public static Rect lastCube;
		public static void DrawCube(Vector3 center, Vector3 size) { lastCube = new Rect(center.x - size.x / 2, center.y - size.y / 2, size.x, size.y); }
	}

	public class HideInInspector : Attribute { }

	public class Sprite : Object { }	// blank placeholder art

	public class Canvas : Behaviour { }

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		/// <summary>
		/// Any active Camera counts here, even a disabled or untagged one, where Unity takes the
		/// first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
	}

	public class Animator : Behaviour
	{
		public string lastTrigger;
		public void SetTrigger(string trigger) { lastTrigger = trigger; }
	}

	public enum TextAnchor { UpperLeft }

	public class GUIStyleState { public Color textColor; }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		// labels of this frame, for the host to print
		public static void Label(Rect position, string text, GUIStyle style) { Host.labels.Add(text); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		// the host's builder for the scene runs at the start of the next frame
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Host.loadLater(sceneName, mode == LoadSceneMode.Additive); }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour { }
}
