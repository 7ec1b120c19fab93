// Stand-in for the Unity engine: GameObject, Component and Behaviour (components, active state, Find).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool live, activeSelfFlag = true;
		[NonSerialized] internal int sceneHandle;
		[NonSerialized] internal Transform m_Transform;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true) { foreach (var t in components) AddComponent(t); }
		internal GameObject(string name, bool register, bool rect = false)
		{
			this.name = name;
			Component.pendingOwner = this;
			m_Transform = rect ? new RectTransform() : new Transform();
			components.Add(m_Transform);
			if (register) { live = true; sceneHandle = SceneManager.activeHandle; Engine.Objects.Add(this); }
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy => activeSelfFlag && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
		public Scene scene => new Scene(sceneHandle);
		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool before = activeInHierarchy;
			activeSelfFlag = value;
			Engine.ActiveChanged(this, before);
		}
		public bool CompareTag(string t) => tag == t;

		public Component AddComponent(Type type) => Engine.AddComponent(this, type);
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type) => components.FirstOrDefault(c => !c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type));
		public Component[] GetComponents(Type type) => components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var res = new List<Component>();
			void Walk(GameObject go) { if (!includeInactive && !go.activeInHierarchy) return; res.AddRange(go.GetComponents(type)); foreach (var ch in go.m_Transform.children.ToArray()) Walk(ch.gameObject); }
			Walk(this);
			return res.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public static GameObject Find(string name) => Engine.FindGameObject(name);
		/// <summary>
		/// A tag that is not defined simply matches nothing here and gives null, whereas Unity
		/// throws a UnityException for an undefined, empty or null tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects.FirstOrDefault(g => g && g.activeInHierarchy && g.tag == tag);
		/// <summary>
		/// An undefined tag gives an empty array here rather than Unity's exception.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects.Where(g => g && g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		[ThreadStatic] internal static GameObject pendingOwner;
		[NonSerialized] internal GameObject m_GameObject;
		public Component() { m_GameObject = pendingOwner; pendingOwner = null; }
		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;
		public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public bool CompareTag(string t) => gameObject.tag == t;
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public Component GetComponentInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentInChildren(t, includeInactive);
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentsInChildren(t, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; Engine.EnabledChanged(this); }
		}
		public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
	}
}
