// Stand-in for the Unity engine: UnityEvent and UnityAction (runtime listeners, plus persistent calls set in prefab JSON).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	// A call wired in the inspector: in prefab JSON {"m_PersistentCalls": [{"target": "Path:Type", "method": "Name", "argument": "..."}]}.
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string method;
		public string argument;
		internal void Invoke(object[] args)
		{
			if (!target || string.IsNullOrEmpty(method)) return;
			var ms = target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Where(m => m.Name == method).ToArray();
			var m0 = argument != null ? ms.FirstOrDefault(m => m.GetParameters().Length == 1) : ms.FirstOrDefault(m => m.GetParameters().Length == args.Length) ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (m0 == null) return;
			var ps = m0.GetParameters();
			object[] a = ps.Length == 0 ? null : argument != null ? new[] { Convert.ChangeType(argument, ps[0].ParameterType) } : args;
			m0.Invoke(target, a);
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();
		public int GetPersistentEventCount() => m_PersistentCalls.Count;
		public string GetPersistentMethodName(int index) => m_PersistentCalls[index].method;
		public Object GetPersistentTarget(int index) => m_PersistentCalls[index].target;
		public void RemoveAllListeners() => listeners.Clear();
		protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
		/// <summary>
		/// Only the last matching listener is removed, so a delegate added twice still fires once
		/// after one removal; Unity's RemoveListener removes every runtime listener that matches.
		/// </summary>
		protected void Remove(Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
		protected void Fire(params object[] args)
		{
			foreach (var p in m_PersistentCalls.ToArray()) p.Invoke(args);
			foreach (var d in listeners.ToArray()) d.DynamicInvoke(args.Length == 0 ? null : args);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { foreach (var p in m_PersistentCalls.ToArray()) p.Invoke(new object[0]); foreach (UnityAction d in listeners.ToArray()) d(); }
	}
	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { foreach (var p in m_PersistentCalls.ToArray()) p.Invoke(new object[] { arg0 }); foreach (UnityAction<T0> d in listeners.ToArray()) d(arg0); }
	}
	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1) => Fire(arg0, arg1);
	}
	[Serializable]
	public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Fire(arg0, arg1, arg2);
	}
}
