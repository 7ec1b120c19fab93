// Stand-in for the Unity engine: rendering, animation, audio, physics and device types (values stored and read back; nothing drawn or heard).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}

	public sealed class Camera : Behaviour
	{
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5;
		public float nearClipPlane { get; set; } = 0.3f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		/// <summary>
		/// Draws nothing and leaves targetTexture untouched, while Unity renders the view into it.
		/// </summary>
		public void Render() { }
		// An orthographic view centred on the camera: orthographicSize world units per half screen height.
		float UnitsPerPixel => orthographicSize * 2f / pixelHeight;
		/// <summary>
		/// Screen conversions always use this orthographic mapping, even with orthographic false,
		/// while Unity applies a perspective projection then.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var l = transform.InverseTransformPoint(p);
			return new Vector3(l.x / UnitsPerPixel + pixelWidth / 2f, l.y / UnitsPerPixel + pixelHeight / 2f, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) => transform.TransformPoint(new Vector3((s.x - pixelWidth / 2f) * UnitsPerPixel, (s.y - pixelHeight / 2f) * UnitsPerPixel, s.z));
		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward);
	}

	/// <summary>
	/// Any name gives a new Shader, while Unity returns null for a shader it cannot find.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetTexture(string n, Texture t) => props[n] = t;
		public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
		public void SetColor(string n, Color c) { if (n == "_Color") color = c; else props[n] = c; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444, RGB24, RGBA32, ARGB32 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		static readonly byte[] OnePixelPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
		byte[] encoded;
		Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		// Keeps the bytes it was given; a PNG header gives the size.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			encoded = data;
			// Pixels are never decoded, and any array of 24 bytes or more is accepted, while Unity
			// returns false for data that is not a PNG or JPG. A JPG leaves width and height
			// unchanged here.
			if (data[0] == 0x89 && data[1] == 0x50) { width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19]; height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]; }
			return true;
		}
		/// <summary>
		/// Returns the loaded bytes or a fixed stored PNG whatever the size or pixels, while Unity
		/// encodes the texture's current pixels.
		/// </summary>
		public byte[] EncodeToPNG() => encoded ?? OnePixelPng;
		public void Apply() { }
		/// <summary>
		/// Copies nothing from the screen; it only drops the stored bytes, so EncodeToPNG falls
		/// back to the fixed PNG.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { encoded = null; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public sealed class Sprite : Object
	{
		Sprite() { }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
	}

	public sealed class Mesh : Object { }

	public class Renderer : Component
	{
		[SerializeField] Material[] m_Materials = new Material[0];
		public bool enabled { get; set; } = true;
		public Material material { get { if (m_Materials.Length == 0 || m_Materials[0] == null) m_Materials = new[] { new Material((Shader)null) }; return m_Materials[0]; } set => m_Materials = new[] { value }; }
		public Material[] sharedMaterials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
	}
	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh()); set => sharedMesh = value; }
	}

	public sealed class Light : Behaviour { }

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true; }
		public void Stop() { foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = false; }
	}

	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		internal int m_Name, m_Tag; internal float m_Time, m_Start;
		public int shortNameHash => m_Name;
		public float normalizedTime => m_Time;
		public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
	}
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	// One state of the simulated state machine: entered when the int or bool parameter `param` is set to `value` (bool true = 1);
	// a state that does not loop goes on to `next` (or the first state) once its normalized time reaches 1; a state with `until`
	// goes on the same way once that float parameter is 0 or less.
	[Serializable]
	public class AnimatorSimState { public string name, tag, param, next, until; public int value; public bool loop; }

	// Animator: parameters are stored and read back; Play records the state, whose normalizedTime then runs with game time (1 s per loop).
	// With `states` set, setting a parameter moves layer 0 to the first state conditioned on it, and the first state is the default.
	public class Animator : Behaviour
	{
		public AnimatorSimState[] states = new AnimatorSimState[0];
		readonly Dictionary<int, object> values = new Dictionary<int, object>();
		readonly Dictionary<int, AnimatorStateInfo> current = new Dictionary<int, AnimatorStateInfo>();
		public static int StringToHash(string name) { unchecked { int h = (int)2166136261; foreach (char c in name ?? "") h = (h ^ c) * 16777619; return h; } }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1;
		public AnimatorCullingMode cullingMode { get; set; }
		T Get<T>(int id) => values.TryGetValue(id, out var v) && v is T t ? t : default;
		void Set(int id, object v, int match)
		{
			values[id] = v;
			var s = states.FirstOrDefault(x => x.param != null && StringToHash(x.param) == id && x.value == match);
			if (s != null && GetCurrentAnimatorStateInfo(0).m_Name != StringToHash(s.name)) Enter(s);
		}
		void Enter(AnimatorSimState s) => current[0] = new AnimatorStateInfo { m_Name = StringToHash(s.name), m_Tag = StringToHash(s.tag), m_Start = Time.time };
		public void SetBool(string name, bool v) => SetBool(StringToHash(name), v);
		public void SetBool(int id, bool v) => Set(id, v, v ? 1 : 0);
		public bool GetBool(string name) => Get<bool>(StringToHash(name));
		public bool GetBool(int id) => Get<bool>(id);
		public void SetInteger(string name, int v) => SetInteger(StringToHash(name), v);
		public void SetInteger(int id, int v) => Set(id, v, v);
		public int GetInteger(string name) => Get<int>(StringToHash(name));
		public int GetInteger(int id) => Get<int>(id);
		public void SetFloat(string name, float v) => values[StringToHash(name)] = v;
		public void SetFloat(int id, float v) => values[id] = v;
		public float GetFloat(string name) => Get<float>(StringToHash(name));
		public float GetFloat(int id) => Get<float>(id);
		/// <summary>
		/// The trigger stays set as a true bool until reset, while Unity clears a trigger once a
		/// transition consumes it.
		/// </summary>
		public void SetTrigger(string name) => SetBool(name, true);
		public void SetTrigger(int id) => SetBool(id, true);
		public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) => current[Math.Max(0, layer)] = new AnimatorStateInfo { m_Name = stateNameHash, m_Time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime, m_Start = Time.time };
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (!current.TryGetValue(layerIndex, out var s))
			{
				if (layerIndex != 0 || states.Length == 0) return default;
				Enter(states[0]);
				s = current[0];
			}
			s.m_Time += (Time.time - s.m_Start) * speed;
			var sim = layerIndex == 0 ? states.FirstOrDefault(x => StringToHash(x.name) == s.m_Name) : null;
			if (sim != null && (!sim.loop && s.m_Time >= 1 || sim.until != null && Get<float>(StringToHash(sim.until)) <= 0))
			{
				Enter(states.FirstOrDefault(x => x.name == sim.next) ?? states[0]);
				return GetCurrentAnimatorStateInfo(0);
			}
			return s;
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
		/// <summary>
		/// No transitions are simulated: state changes are instant, so this is never true and there
		/// is never a next state, unlike Unity.
		/// </summary>
		public bool IsInTransition(int layerIndex) => false;
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; } = 1;
		public int samples { get; set; } = 44100;
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
		/// <summary>
		/// Leaves the buffer untouched yet returns true, while Unity fills it with the clip's
		/// samples.
		/// </summary>
		public bool GetData(float[] data, int offsetSamples) => true;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
	}
	// AudioSource: isPlaying stays true for a looping clip, else until the clip's length has passed in game time.
	public sealed class AudioSource : Behaviour
	{
		float startedAt = -1;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying => startedAt >= 0 && clip != null && (loop || Time.time - startedAt < clip.length);
		public void Play() => startedAt = Time.time;
		public void Stop() => startedAt = -1;
	}
	public sealed class AudioListener : Behaviour { }
	public static class AudioSettings { public static int outputSampleRate { get; set; } = 44100; }

	public struct RaycastHit { public Vector3 point; public Transform transform; }
	// Physics: nothing simulates; ray casts find nothing.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
	}
	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D { }
	public class CircleCollider2D : Collider2D { }
	public class PolygonCollider2D : Collider2D { }
	public enum ForceMode2D { Force, Impulse }
	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float mass { get; set; } = 1;
		/// <summary>
		/// Velocity changes at once, while Unity applies the force in the next physics step. With
		/// Force mode, force 10, mass 2 and a 0.02 s step, velocity gains 0.1 here.
		/// </summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) => velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
	}

	// Device services with nothing behind them.
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
	public static class Handheld
	{
		public static readonly List<string> PlayedMovies = new List<string>();
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { PlayedMovies.Add(path); return true; }
	}
	public static class Microphone
	{
		static readonly HashSet<string> recording = new HashSet<string>();
		public static string[] devices { get; set; } = { "Microphone" };
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) { recording.Add(deviceName ?? ""); return AudioClip.Create("Microphone", lengthSec * Math.Max(1, frequency), 1, Math.Max(1, frequency), false); }
		public static void End(string deviceName) => recording.Remove(deviceName ?? "");
		public static bool IsRecording(string deviceName) => recording.Contains(deviceName ?? "");
		/// <summary>
		/// Gives 1 while recording and 0 otherwise, while Unity returns the advancing sample
		/// position.
		/// </summary>
		public static int GetPosition(string deviceName) => IsRecording(deviceName) ? 1 : 0;
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
	}
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename, int superSize = 1)
		{
			var path = System.IO.Path.IsPathRooted(filename) ? filename : System.IO.Path.Combine(Application.persistentDataPath, filename);
			// Writes the fixed PNG of a blank texture, not the screen image, and ignores
			// superSize.
			System.IO.File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}
	}
	public class AndroidJavaObject : IDisposable
	{
		public string className { get; }
		/// <summary>Void Java calls made, as "className.methodName" (e.g. "currentActivity.startActivity").</summary>
		public static readonly List<string> Calls = new List<string>();
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		static T Result<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default;
		public void Call(string methodName, params object[] args) { Calls.Add(className + "." + methodName); }
		/// <summary>
		/// No Java runs: asking for an AndroidJavaObject gives a new one named after the method or
		/// field, and any other type gives its default.
		/// </summary>
		public T Call<T>(string methodName, params object[] args) => Result<T>(methodName);
		public T CallStatic<T>(string methodName, params object[] args) => Result<T>(methodName);
		public T GetStatic<T>(string fieldName) => Result<T>(fieldName);
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }

	public sealed class GUILayoutOption { }
	public static class GUILayout { public static void Label(string text, params GUILayoutOption[] options) { } }
}
