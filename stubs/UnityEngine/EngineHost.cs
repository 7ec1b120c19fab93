// Stand-in for the Unity engine: the frame loop, object registry, messages, Destroy and Instantiate; EngineHost is the host's entry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool QuitRequested => Application.quitRequested;

		public static void Reset(string persistentDataPath, string sceneName = "Boot")
		{
			foreach (var go in Engine.Objects) { go.m_Destroyed = true; foreach (var c in go.components) c.m_Destroyed = true; }
			Engine.Objects.Clear(); Engine.Coroutines.Clear(); Engine.Invokes.Clear(); Engine.ClearDestroys();
			Exceptions.Clear();
			Time.ResetState();
			Application.ResetState(persistentDataPath);
			PlayerPrefs.Reload();
			Resources.ResetState();
			SceneManager.ResetState(sceneName);
			Input.ResetState();
			Screen.ResetState();
			EventSystems.EventSystem.current = null;
		}

		public static void ReloadPlayerPrefs() => PlayerPrefs.Reload();
		public static void Frame(float deltaTime = 1f / 60f) => Engine.Frame(deltaTime);
		public static void RunFrames(int n, float deltaTime = 1f / 60f) { for (int i = 0; i < n && !QuitRequested; i++) Engine.Frame(deltaTime); }
		public static void RunSeconds(float seconds, float deltaTime = 1f / 60f) { for (float t = 0; t < seconds && !QuitRequested; t += deltaTime) Engine.Frame(deltaTime); }
		public static void ApplicationPause(bool paused) { foreach (var mb in Engine.LiveBehaviours()) Engine.Send(mb, "OnApplicationPause", paused, true); }
		public static void ApplicationFocus(bool focus) { foreach (var mb in Engine.LiveBehaviours()) Engine.Send(mb, "OnApplicationFocus", focus, true); }
		/// <summary>
		/// Only OnApplicationQuit is sent before the flag is set; unlike Unity, which goes on to
		/// disable and destroy every object, sending OnDisable and OnDestroy, nothing is torn down
		/// here.
		/// </summary>
		public static void ApplicationQuit() { foreach (var mb in Engine.LiveBehaviours()) Engine.Send(mb, "OnApplicationQuit"); PlayerPrefs.Save(); Application.quitRequested = true; }
	}

	internal static class Engine
	{
		internal const int DontDestroyScene = -1;
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal class InvokeTimer { public MonoBehaviour owner; public string method; public float at, repeat; }
		internal static readonly List<InvokeTimer> Invokes = new List<InvokeTimer>();
		static readonly List<(Object obj, float at)> delayed = new List<(Object, float)>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		internal static void ClearDestroys() { delayed.Clear(); pendingDestroy.Clear(); }

		internal static void Report(Exception e, Object context = null)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			EngineHost.Exceptions.Add(e);
			Debug.LogException(e, context);
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			if (methods.TryGetValue((type, name, argc), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == argc);
			return methods[(type, name, argc)] = m;
		}
		internal static bool Send(Object target, string message, object arg = null, bool hasArg = false)
		{
			var m = FindMethod(target.GetType(), message, hasArg ? 1 : 0);
			if (m == null) return false;
			try
			{
				var r = m.Invoke(target, hasArg ? new[] { arg } : null);
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (Exception e) { Report(e, target); }
			return true;
		}
		internal static void SendScriptable(ScriptableObject so) { Send(so, "Awake"); Send(so, "OnEnable"); }

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var t)) return t;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all; try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
				t = all.FirstOrDefault(x => x.FullName == name) ?? t ?? all.FirstOrDefault(x => x.Name == name);
				if (t != null && t.FullName == name) break;
			}
			return types[name] = t;
		}

		internal static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			var res = new List<MonoBehaviour>();
			foreach (var go in Objects.ToArray()) foreach (var c in go.components) if (c is MonoBehaviour mb && !mb.m_Destroyed) res.Add(mb);
			return res;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var go in Objects)
					if (go.transform.parent == null && go.name == parts[0])
					{
						var t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		// ---- components and active state
		internal static void EnsureRect(GameObject go)
		{
			var old = go.m_Transform;
			if (old is RectTransform) return;
			Component.pendingOwner = go;
			var rt = new RectTransform { m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null) old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = rt;
			foreach (var c in old.children) { c.m_Parent = rt; rt.children.Add(c); }
			go.components[go.components.IndexOf(old)] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform)) return go.transform;
			if (type == typeof(RectTransform)) { EnsureRect(go); return go.transform; }
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
			if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas)) EnsureRect(go);
			Component.pendingOwner = go;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.components.Add(c);
			if (go.live && go.activeInHierarchy && c is MonoBehaviour mb) Awaken(mb);
			return c;
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
			if (mb.m_Enabled && !mb.enabledCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) { mb.enabledCalled = true; Send(mb, "OnEnable"); }
		}

		internal static void ActiveChanged(GameObject go, bool before)
		{
			if (!go.live || go.m_Destroyed || before == go.activeInHierarchy) return;
			if (!before) Activate(go); else Deactivate(go);
		}
		static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed) Awaken(mb);
			foreach (var ch in go.transform.children.ToArray()) Activate(ch.gameObject);
		}
		static void Deactivate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb);
					if (mb.enabledCalled) { mb.enabledCalled = false; Send(mb, "OnDisable"); }
				}
			foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.activeSelfFlag) Deactivate(ch.gameObject);
		}
		static void StopCoroutines(MonoBehaviour mb) { foreach (var co in Coroutines) if (co.owner == (object)mb) co.done = true; }
		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb.gameObject == null || !mb.gameObject.live || !mb.gameObject.activeInHierarchy || mb.m_Destroyed) return;
			if (mb.m_Enabled) Awaken(mb);
			else if (mb.enabledCalled) { mb.enabledCalled = false; Send(mb, "OnDisable"); }
		}

		// ---- destroy
		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0) delayed.Add((obj, Time.time + t));
			else if (!obj.m_Destroying) { obj.m_Destroying = true; pendingDestroy.Add(obj); }
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			switch (obj)
			{
				case GameObject go:
					go.transform.m_Parent?.children.Remove(go.transform);
					DestroyTree(go);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not allowed.");
					break;
				case Component c:
					DestroyComponent(c);
					c.gameObject?.components.Remove(c);
					break;
				default:
					if (obj is ScriptableObject) { Send(obj, "OnDisable"); Send(obj, "OnDestroy"); }
					obj.m_Destroyed = true;
					break;
			}
		}
		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) DestroyComponent(c);
			foreach (var ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject);
			go.m_Destroyed = true;
			Objects.Remove(go);
		}
		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				Invokes.RemoveAll(i => i.owner == (object)mb);
				if (mb.enabledCalled) { mb.enabledCalled = false; Send(mb, "OnDisable"); }
				if (mb.awoken) Send(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
		}

		// ---- instantiate
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcGo == null)
			{
				var copy = (Object)New(original.GetType());
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject so) SendScriptable(so);
				return copy;
			}
			var root = CloneTree(srcGo, map);
			foreach (var kv in map.ToArray()) if (kv.Key is Component sc) CopyFields(sc, kv.Value, map, 0);
			root.name = srcGo.name + "(Clone)";
			var rt = root.transform;
			if (parent != null) { rt.m_Parent = parent; parent.children.Add(rt); }
			if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
			else if (parent != null && worldStays) { rt.position = srcGo.transform.position; rt.rotation = srcGo.transform.rotation; }
			int scene = parent != null ? parent.gameObject.sceneHandle : SceneManager.activeHandle;
			foreach (var go in map.Values.OfType<GameObject>()) { go.live = true; go.sceneHandle = scene; Objects.Add(go); }
			Activate(root);
			return original is Component oc ? (Object)map[oc] : root;
		}
		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false, src.transform is RectTransform) { tag = src.tag, layer = src.layer };
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go; map[src.transform] = go.transform;
			foreach (var comp in src.components)
			{
				if (comp is Transform || comp.m_Destroyed) continue;
				Component.pendingOwner = go;
				var c = (Component)Activator.CreateInstance(comp.GetType(), true);
				c.m_GameObject = go; go.components.Add(c); map[comp] = c;
			}
			foreach (var ch in src.transform.children)
			{
				var cc = CloneTree(ch.gameObject, map);
				cc.transform.m_Parent = go.transform; go.transform.children.Add(cc.transform);
			}
			return go;
		}
		static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly && (t.Namespace ?? "").StartsWith("UnityEngine");
		internal static bool IsSerialized(FieldInfo f) =>
			!f.IsStatic && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
			&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || IsStandIn(f.DeclaringType));
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (IsSerialized(f) && TryCopy(f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
		}
		static bool TryCopy(object v, Dictionary<object, object> map, int depth, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return true;
			if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
			if (depth > 7) return false;
			var t = v.GetType();
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), map, depth + 1, out var e)) na.SetValue(e, i);
				result = na; return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) nl.Add(TryCopy(x, map, depth + 1, out var e) ? e : null);
				result = nl; return true;
			}
			if (t.IsValueType) return true;
			if (!t.IsSerializable || v is Delegate) return false;
			var copy = New(t);
			CopyFields(v, copy, map, depth + 1);
			result = copy; return true;
		}

		// ---- frame loop
		internal static void Frame(float dt)
		{
			Time.Advance(dt);
			SceneManager.ProcessPending();
			RunStarts();
			// FixedUpdate runs exactly once per frame here whatever fixedDeltaTime is, unlike
			// Unity, which runs it zero or more times per frame so fixed steps keep pace with
			// elapsed time; with dt of 1/60 s and a fixed step of 0.02 s, Unity would run about
			// five in every six frames.
			foreach (var mb in LiveBehaviours()) if (mb.started && !mb.m_Destroyed && mb.isActiveAndEnabled) Send(mb, "FixedUpdate");
			foreach (var mb in LiveBehaviours()) if (mb.started && !mb.m_Destroyed && mb.isActiveAndEnabled) Send(mb, "Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (var mb in LiveBehaviours()) if (mb.started && !mb.m_Destroyed && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
			// OnGUI is sent once per frame here, unlike Unity, which calls it once per GUI event,
			// so at least for layout and repaint in each frame.
			foreach (var mb in LiveBehaviours()) if (mb.started && !mb.m_Destroyed && mb.isActiveAndEnabled) Send(mb, "OnGUI");
			// As in Unity, objects are destroyed after the frame's updates and before the end of the frame (WaitForEndOfFrame).
			foreach (var d in delayed.ToArray()) if (Time.time >= d.at) { delayed.Remove(d); if (d.obj) DestroyNow(d.obj); }
			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToArray(); pendingDestroy.Clear();
				foreach (var o in list) if (o) DestroyNow(o);
			}
			RunCoroutines(true);
			Coroutines.RemoveAll(c => c.done);
			Input.EndFrame();
		}
		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (var mb in LiveBehaviours())
					if (!mb.started && mb.awoken && !mb.m_Destroyed && mb.isActiveAndEnabled) { mb.started = true; any = true; Send(mb, "Start"); }
				if (!any) break;
			}
		}
		static void RunInvokes()
		{
			foreach (var t in Invokes.ToArray())
			{
				if (!Invokes.Contains(t)) continue;
				if (!t.owner) { Invokes.Remove(t); continue; }
				if (Time.time < t.at) continue;
				if (t.repeat < 0) Invokes.Remove(t); else t.at += Mathf.Max(t.repeat, 0.0001f);
				if (!Send(t.owner, t.method)) Debug.LogError($"Trying to Invoke method: {t.owner.GetType().Name}.{t.method} couldn't be called.");
			}
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in Coroutines.ToArray())
			{
				if (c.done) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				bool ready;
				try { ready = c.Ready(endOfFrame); } catch (Exception e) { Report(e, c.owner); c.done = true; continue; }
				if (ready) c.Resume();
			}
		}
	}
}
