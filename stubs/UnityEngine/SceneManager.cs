// Stand-in for the Unity engine: SceneManager and Scene (scenes have no content; loading one destroys what is not kept).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		public int handle => m_Handle;
		public string name => m_Handle == Engine.DontDestroyScene ? "DontDestroyOnLoad" : SceneManager.names.TryGetValue(m_Handle, out var n) ? n : null;
		public string path => name == null ? "" : "Assets/Scenes/" + name + ".unity";
		public int buildIndex => -1;
		public bool isLoaded => m_Handle == Engine.DontDestroyScene || SceneManager.names.ContainsKey(m_Handle);
		public bool IsValid() => m_Handle != 0;
		public int rootCount => GetRootGameObjects().Length;
		public GameObject[] GetRootGameObjects() { int h = m_Handle; return Engine.Objects.Where(g => g.transform.parent == null && g.sceneHandle == h).ToArray(); }
		public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
		public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
		public override bool Equals(object o) => o is Scene s && s == this;
		public override int GetHashCode() => m_Handle;
	}

	public static class SceneManager
	{
		internal static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		internal static int activeHandle, nextHandle;
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, int frame)> pending = new List<(string, LoadSceneMode, AsyncOperation, int)>();
		static SceneManager() { ResetState("Boot"); }
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;
		public static int sceneCount => names.Count;
		public static int sceneCountInBuildSettings => 0;
		public static Scene GetActiveScene() => new Scene(activeHandle);
		public static Scene GetSceneAt(int index) => new Scene(names.Keys.ElementAt(index));
		public static Scene GetSceneByName(string name) => new Scene(names.FirstOrDefault(kv => kv.Value == name).Key);
		public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; var old = GetActiveScene(); activeHandle = scene.handle; activeSceneChanged?.Invoke(old, scene); return true; }
		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((sceneName, mode, null, -1));
		/// <summary>
		/// There is no build list here: sceneCountInBuildSettings is 0 and buildIndex is -1. An
		/// index is therefore turned into a scene named "Scene" plus the number, so 2 loads
		/// "Scene2", unlike Unity, which loads the scene at that index in the build settings.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene("Scene" + sceneBuildIndex, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			pending.Add((sceneName, mode, op, Time.frameCount));
			return op;
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync("Scene" + sceneBuildIndex, mode);
		/// <summary>
		/// The scene's root objects are destroyed at once and the returned operation is already
		/// finished. Unity unloads over later frames and refuses to unload the last loaded scene,
		/// while this stub unloads it anyway.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var s = GetSceneByName(sceneName);
			if (s.IsValid()) Unload(s.handle);
			var op = new AsyncOperation(); op.Finish(); return op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);

		static void Unload(int handle)
		{
			var scene = new Scene(handle);
			foreach (var go in scene.GetRootGameObjects()) Engine.DestroyNow(go);
			names.Remove(handle);
			sceneUnloaded?.Invoke(scene);
		}
		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) foreach (var h in names.Keys.ToArray()) Unload(h);
			int handle = ++nextHandle;
			names[handle] = name;
			var old = GetActiveScene();
			if (mode == LoadSceneMode.Single) { activeHandle = handle; Time.levelLoadTime = Time.time; activeSceneChanged?.Invoke(old, GetActiveScene()); }
			Console.WriteLine("[SceneManager] loaded scene " + name);
			sceneLoaded?.Invoke(new Scene(handle), mode);
		}
		internal static void ProcessPending()
		{
			foreach (var p in pending.ToArray())
			{
				if (p.op != null)
				{
					if (p.frame >= Time.frameCount) continue;
					p.op.m_Progress = 0.9f;
					if (!p.op.allowSceneActivation) continue;
				}
				pending.Remove(p);
				try { Load(p.name, p.mode); } catch (Exception e) { Engine.Report(e); }
				p.op?.Finish();
			}
		}
		internal static void ResetState(string first)
		{
			names.Clear(); pending.Clear();
			activeHandle = ++nextHandle;
			names[activeHandle] = first;
		}
	}
}
