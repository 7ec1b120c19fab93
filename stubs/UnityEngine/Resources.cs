// Stand-in for the Unity engine: Resources (assets built from JSON files, blank placeholders for art, each one told by a
// warning line), TextAsset and JsonUtility.
//
// Asset files live in BlockPuzzleGame/Resources (copied next to the build output as Resources/). <path>.json is either
//   a data asset:  the ScriptableObject's serialized fields, or {"type": "FullTypeName", "fields": {...}}
//   a prefab:      {"name": "..", "active": true, "tag": "..", "layer": 0, "rect": false,
//                   "transform": {"localPosition": {"x":0,"y":0,"z":0}, "localEulerAngles":..., "localScale":..., "anchorMin":...,
//                                 "anchorMax":..., "pivot":..., "sizeDelta":..., "anchoredPosition":...},
//                   "components": [{"type": "FullTypeName", "enabled": true, "fields": {...}}], "children": [ prefab, ... ]}
// In "fields", a reference to an engine object is a string: "@Some/Path" loads that resource; otherwise it is a path from the
// prefab root ("" or "." is the root, "Panel/Button" a child), optionally ending in ":TypeName" to pick a component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text => Encoding.UTF8.GetString(m_Bytes);
		public byte[] bytes => m_Bytes;
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		static readonly string[] textExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
		static string[] roots;
		static IEnumerable<string> Roots
		{
			get
			{
				if (roots != null) return roots;
				var list = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };
				for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "BlockPuzzleGame", "Resources"))) { list.Add(Path.Combine(d.FullName, "BlockPuzzleGame", "Resources")); break; }
				return roots = list.Where(Directory.Exists).ToArray();
			}
		}
		static string FindFile(string path, params string[] exts)
		{
			foreach (var r in Roots) foreach (var e in exts) { var f = Path.Combine(r, path + e); if (File.Exists(f)) return f; }
			return null;
		}
		internal static void ResetState() { cache.Clear(); roots = null; }

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
			var asset = Create(path, type);
			if (asset != null) { if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileName(path); cache[(path, type)] = asset; }
			return asset;
		}
		static Object Create(string path, Type type)
		{
			if (type == typeof(TextAsset))
			{
				var f = FindFile(path, textExt);
				return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
			}
			var json = FindFile(path, ".json");
			if (json != null)
			{
				if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
				{
					var go = (GameObject)(cache.TryGetValue((path, typeof(GameObject)), out var c) && c ? c : null);
					var j = JObject.Parse(File.ReadAllText(json));
					if (go == null && (j["components"] != null || j["children"] != null)) cache[(path, typeof(GameObject))] = go = AssetSerializer.BuildPrefab(j, Path.GetFileName(path));
					if (go != null) return type == typeof(GameObject) || type == typeof(Object) ? go : (Object)go.GetComponent(type);
					if (type == typeof(Object) && j["type"] != null) type = typeof(ScriptableObject);
				}
				if (typeof(ScriptableObject).IsAssignableFrom(type)) return AssetSerializer.BuildScriptable(JObject.Parse(File.ReadAllText(json)), type, Path.GetFileName(path));
			}
			var name = Path.GetFileName(path);
			if (type == typeof(Object))
			{
				// Image files become a texture through LoadImage, as Unity would decode them, but
				// a sound file yields an empty AudioClip that carries only the name and none of
				// the file's audio data, unlike Unity.
				if (FindFile(path, ".png", ".jpg", ".jpeg") is string img) { var t = new Texture2D(2, 2) { name = name }; t.LoadImage(File.ReadAllBytes(img)); return t; }
				if (FindFile(path, ".wav", ".mp3", ".ogg") != null) return new AudioClip { name = name };
				if (FindFile(path, textExt) is string txt) return new TextAsset(File.ReadAllBytes(txt)) { name = name };
			}
			// Unity returns null when nothing exists at the path, whereas this stub hands back a
			// blank GameObject, component, sprite or other instance and logs a warning. Only
			// ScriptableObject types and abstract types other than Component still come back as
			// null.
			var placeholder = Placeholder(name, type);
			if (placeholder != null) Debug.LogWarning("Resources: no asset at " + path + ", a blank " + type.Name + " stands in");
			return placeholder;
		}
		internal static Object Placeholder(string name, Type type)
		{
			if (type == typeof(Object)) type = typeof(GameObject);
			if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract && type != typeof(Component)) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name, false);
				return type == typeof(GameObject) ? go : type == typeof(Component) ? go.transform : (Object)go.AddComponent(type);
			}
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		/// <summary>
		/// The asset is loaded synchronously and the request is finished before it is returned, so
		/// it is already done when the caller first sees it, unlike Unity, where loading runs over
		/// later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { m_Asset = Load(path, type) }; r.Finish(); return r; }
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path, Type type)
		{
			var names = new SortedSet<string>();
			foreach (var r in Roots)
			{
				var dir = Path.Combine(r, path);
				if (Directory.Exists(dir)) foreach (var f in Directory.GetFiles(dir)) names.Add(Path.GetFileNameWithoutExtension(f));
			}
			return names.Select(n => Load(path.TrimEnd('/') + "/" + n, type)).Where(o => o != null && type.IsInstanceOfType(o)).ToArray();
		}
		public static void UnloadAsset(Object assetToUnload) { foreach (var k in cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToArray()) cache.Remove(k); }
		/// <summary>
		/// No asset is released here and the operation is finished at once, whereas Unity unloads
		/// unreferenced assets in the background.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
		/// <summary>
		/// Built-in names are searched in the same resource folders as ordinary assets, with a
		/// blank placeholder as the fallback, and the result bypasses the cache. Unity instead
		/// serves its own bundled resources.
		/// </summary>
		public static T GetBuiltinResource<T>(string path) where T : Object => (T)Create(path, typeof(T));
		/// <summary>
		/// Unity's version also returns inactive objects and loaded assets, but this delegates to
		/// FindObjectsOfType. That skips GameObjects that are not active in the hierarchy and never
		/// returns assets.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindObjectsOfType(type);
		public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>();
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, AssetSerializer.Settings(null));
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			return JsonConvert.DeserializeObject(json, type, AssetSerializer.Settings(null));
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite) { if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, AssetSerializer.Settings(null)); }
	}

	static class AssetSerializer
	{
		internal static JsonSerializerSettings Settings(GameObject root) => new JsonSerializerSettings
		{
			ContractResolver = Resolver.Instance,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Converters = { new ObjectRefConverter(root) },
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		class Resolver : DefaultContractResolver
		{
			internal static readonly Resolver Instance = new Resolver();
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				var res = new List<MemberInfo>();
				for (var ty = t; ty != null && ty != typeof(object) && ty != typeof(Object) && ty != typeof(Component) && ty != typeof(Behaviour) && ty != typeof(MonoBehaviour) && ty != typeof(ScriptableObject); ty = ty.BaseType)
				{
					res.AddRange(ty.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => Engine.IsSerialized(f) && !f.Name.Contains('<')));
					if (typeof(Component).IsAssignableFrom(ty) && Engine.IsStandIn(ty))
						res.AddRange(ty.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0));
				}
				return res;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				if (member is FieldInfo) { p.Readable = true; p.Writable = true; }
				return p;
			}
		}

		class ObjectRefConverter : JsonConverter
		{
			readonly GameObject root;
			public ObjectRefConverter(GameObject root) { this.root = root; }
			public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
			public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
			{
				w.WriteStartObject(); w.WritePropertyName("instanceID"); w.WriteValue(value is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject();
			}
			public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
			{
				var tok = JToken.Load(r);
				if (tok.Type != JTokenType.String) return null;
				var str = (string)tok;
				if (str.StartsWith("@")) return Resources.Load(str.Substring(1), t);
				if (root == null) return null;
				var parts = str.Split(':');
				var tr = parts[0] == "" || parts[0] == "." ? root.transform : root.transform.Find(parts[0]);
				if (tr == null) return null;
				var want = parts.Length > 1 ? Engine.FindType(parts[1]) : t;
				if (want == typeof(GameObject) || want == typeof(Object)) return tr.gameObject;
				return want != null && typeof(Component).IsAssignableFrom(want) ? tr.GetComponent(want) : null;
			}
		}

		internal static ScriptableObject BuildScriptable(JObject j, Type type, string name)
		{
			if (j["type"] != null && j["fields"] is JObject f) { type = Engine.FindType((string)j["type"]) ?? type; j = f; }
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = name;
			JsonConvert.PopulateObject(j.ToString(), so, Settings(null));
			Engine.SendScriptable(so);
			return so;
		}

		internal static GameObject BuildPrefab(JObject j, string name)
		{
			var fills = new List<(Component, JObject)>();
			var root = BuildTree(j, name, fills, false);
			var settings = Settings(root);
			foreach (var (c, f) in fills) JsonConvert.PopulateObject(f.ToString(), c, settings);
			return root;
		}
		static bool IsUI(JObject j) =>
			((j["components"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>()).Select(c => Engine.FindType((string)c["type"])).Any(t => t != null && (typeof(EventSystems.UIBehaviour).IsAssignableFrom(t) || t == typeof(Canvas) || t == typeof(RectTransform)))
			|| ((j["children"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>()).Any(IsUI);
		static GameObject BuildTree(JObject j, string defName, List<(Component, JObject)> fills, bool parentRect)
		{
			var comps = (j["components"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
			var types = comps.Select(c => Engine.FindType((string)c["type"]) ?? throw new Exception("Resources: unknown component type " + c["type"])).ToList();
			bool rect = (bool?)j["rect"] ?? (parentRect || IsUI(j));
			var go = new GameObject((string)j["name"] ?? defName, false, rect) { tag = (string)j["tag"] ?? "Untagged", layer = (int?)j["layer"] ?? 0 };
			go.activeSelfFlag = (bool?)j["active"] ?? true;
			if (j["transform"] is JObject tj)
			{
				var tr = go.transform;
				V3(tj, "localPosition", v => tr.localPosition = v); V3(tj, "localEulerAngles", v => tr.localEulerAngles = v); V3(tj, "localScale", v => tr.localScale = v);
				if (tr is RectTransform rt)
				{
					V3(tj, "anchorMin", v => rt.anchorMin = v); V3(tj, "anchorMax", v => rt.anchorMax = v); V3(tj, "pivot", v => rt.pivot = v);
					V3(tj, "sizeDelta", v => rt.sizeDelta = v); V3(tj, "anchoredPosition", v => rt.anchoredPosition = v);
				}
			}
			var used = new HashSet<Component>();
			for (int i = 0; i < comps.Count; i++)
			{
				var c = go.components.FirstOrDefault(x => x.GetType() == types[i] && !used.Contains(x)) ?? go.AddComponent(types[i]);
				used.Add(c);
				if (c is Behaviour b) b.m_Enabled = (bool?)comps[i]["enabled"] ?? true;
				if (comps[i]["fields"] is JObject f) fills.Add((c, f));
			}
			foreach (var ch in (j["children"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
			{
				var cg = BuildTree(ch, "GameObject", fills, rect);
				cg.transform.m_Parent = go.transform; go.transform.children.Add(cg.transform);
			}
			return go;
		}
		static void V3(JObject j, string key, Action<Vector3> set)
		{
			if (j[key] is JObject o) set(new Vector3((float?)o["x"] ?? 0, (float?)o["y"] ?? 0, (float?)o["z"] ?? 0));
		}
	}
}
