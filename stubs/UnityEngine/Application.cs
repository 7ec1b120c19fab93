// Stand-in for the Unity engine: Time, Application, Screen, Input, PlayerPrefs (JSON file), SystemInfo and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		internal static float levelLoadTime;
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt; deltaTime = dt * timeScale;
			// realtimeSinceStartup advances here by the same simulated dt as unscaledTime, unlike
			// Unity, where it follows the real clock whatever the frame step.
			unscaledTime += dt; time += deltaTime; realtimeSinceStartup += dt;
		}
		internal static void ResetState() { time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0; timeScale = 1; frameCount = 0; fixedDeltaTime = 0.02f; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

	public static class Application
	{
		internal static bool quitRequested;
		static string m_Persistent = Path.Combine(Path.GetTempPath(), "unity-standin");
		public static string persistentDataPath { get => m_Persistent; internal set { m_Persistent = value; Directory.CreateDirectory(value); } }
		public static string temporaryCachePath => m_Persistent.TrimEnd('/', '\\') + "-cache";
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>
		/// Always false in this stub, unlike Unity, which gives true when the game runs inside the
		/// Editor.
		/// </summary>
		public static bool isEditor => false;
		public static string version { get; set; } = "1.0";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>
		/// OpenURL only records the address and prints it here, unlike Unity, which hands it to the
		/// system to open.
		/// </summary>
		public static void OpenURL(string url) { OpenedUrls.Add(url); Console.WriteLine("[Application] OpenURL " + url); }
		/// <summary>
		/// Quit only raises a flag that EngineHost's frame loops check, unlike Unity, which shuts
		/// the player down.
		/// </summary>
		public static void Quit() { quitRequested = true; }
		internal static void ResetState(string path) { persistentDataPath = path; quitRequested = false; OpenedUrls.Clear(); internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 320;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		internal static void ResetState() { width = 1080; height = 1920; dpi = 320; orientation = ScreenOrientation.Portrait; sleepTimeout = SleepTimeout.SystemSetting; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Vector3 gravity { get; set; } = new Vector3(0, -1, 0);
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Menu = 319
	}

	// Input: tests and the host set these; KeysDown/KeysUp hold for one frame (cleared when the frame ends). Mouse buttons are KeyCode.Mouse0 + n.
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static readonly List<Touch> TouchList = new List<Touch>();
		public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>(), KeysDown = new HashSet<KeyCode>(), KeysUp = new HashSet<KeyCode>();
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		public static Touch[] touches => TouchList.ToArray();
		public static int touchCount => TouchList.Count;
		public static Touch GetTouch(int index) => TouchList[index];
		public static Vector3 acceleration { get; set; } = new Vector3(0, -1, 0);
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
		public static Gyroscope gyro { get; } = new Gyroscope();
		public static bool GetMouseButton(int button) => KeysHeld.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => KeysDown.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => KeysUp.Contains(KeyCode.Mouse0 + button);
		public static bool GetKey(KeyCode key) => KeysHeld.Contains(key);
		public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => KeysUp.Contains(key);
		/// <summary>
		/// An axis name absent from Axes reads as 0 in this stub, unlike Unity, which throws an
		/// ArgumentException for an axis not set up in the Input Manager.
		/// </summary>
		public static float GetAxis(string name) => Axes.TryGetValue(name, out var v) ? v : 0f;
		internal static void EndFrame() { KeysDown.Clear(); KeysUp.Clear(); }
		internal static void ResetState() { mousePosition = Vector3.zero; TouchList.Clear(); KeysHeld.Clear(); KeysDown.Clear(); KeysUp.Clear(); Axes.Clear(); acceleration = new Vector3(0, -1, 0); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		internal static void Reload()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
				values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>() : p.Value.Type == JTokenType.Float ? (object)p.Value.Value<float>() : p.Value.Value<string>();
		}
		/// <summary>
		/// Save writes the values as indented JSON to PlayerPrefs.json under persistentDataPath,
		/// unlike Unity, which uses a platform store such as the registry.
		/// </summary>
		public static void Save() { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented)); }
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);
		public static void DeleteAll() => values.Clear();
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void SetString(string key, string value) => values[key] = value ?? "";
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get; set; } = "Android OS 8.0.0 / API-26";
		public static string deviceModel { get; set; } = "StandIn Device";
		public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000001";
		public static bool supportsGyroscope { get; set; }
	}

	public static class Debug
	{
		static void Write(string prefix, object message) => Console.WriteLine(prefix + (message?.ToString() ?? "Null"));
		public static void Log(object message) => Write("", message);
		/// <summary>
		/// The context is ignored in this stub; Unity uses it to link the message to that object.
		/// </summary>
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("[Warning] ", message);
		public static void LogWarning(object message, Object context) => Write("[Warning] ", message);
		public static void LogError(object message) => Write("[Error] ", message);
		public static void LogError(object message, Object context) => Write("[Error] ", message);
		public static void LogException(Exception exception) => Write("[Exception] ", exception);
		public static void LogException(Exception exception, Object context) => Write("[Exception] ", exception);
		/// <summary>
		/// DrawLine has an empty body here, unlike Unity, which draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
	}
}
