// Stand-in for the Unity engine: MonoBehaviour, coroutines and their yield instructions, Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, enabledCalled;
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
		internal Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject || !gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine, methodName);
			Engine.Coroutines.Add(co);
			co.Resume();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.Coroutines) if (ReferenceEquals(c.owner, this) && c.routine == routine) c.done = true; }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(string methodName) { foreach (var c in Engine.Coroutines) if (ReferenceEquals(c.owner, this) && c.methodName == methodName) c.done = true; }
		public void StopAllCoroutines() { foreach (var c in Engine.Coroutines) if (ReferenceEquals(c.owner, this)) c.done = true; }

		public void Invoke(string methodName, float time) => Engine.Invokes.Add(new Engine.InvokeTimer { owner = this, method = methodName, at = Time.time + time, repeat = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invokes.Add(new Engine.InvokeTimer { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
		public void CancelInvoke() => Engine.Invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
		public void CancelInvoke(string methodName) => Engine.Invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
		public bool IsInvoking() => Engine.Invokes.Any(i => ReferenceEquals(i.owner, this));
		public bool IsInvoking(string methodName) => Engine.Invokes.Any(i => ReferenceEquals(i.owner, this) && i.method == methodName);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) { this.owner = owner; this.routine = routine; this.methodName = methodName; stack.Push(routine); }

		internal void Resume()
		{
			while (!done)
			{
				if (stack.Count == 0) { done = true; return; }
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { done = true; Engine.Report(e, owner); return; }
				if (done) return;
				if (!moved) { stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator ie && !(y is CustomYieldInstruction)) { stack.Push(ie); continue; }
				wait = y; yieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws) resumeAt = Time.time + ws.m_Seconds;
				return;
			}
		}

		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (wait)
			{
				case WaitForSeconds _: return Time.time >= resumeAt;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				// WaitForFixedUpdate falls here and resumes on a later frame, while Unity resumes
				// it after the next physics step.
				default: return yieldFrame < Time.frameCount;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < until) return true;
				until = -1; return false;
			}
		}
	}
	public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => !p(); }
	public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => p(); }

	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> doneCheck;
		bool finished;
		Action<AsyncOperation> m_Completed;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		internal float m_Progress;
		public float progress => isDone ? 1f : m_Progress;
		public event Action<AsyncOperation> completed { add { m_Completed += value; if (finished) value(this); } remove { m_Completed -= value; } }
		public bool isDone { get { if (!finished && doneCheck != null && doneCheck()) Finish(); return finished; } }
		internal void Finish() { if (finished) return; finished = true; m_Completed?.Invoke(this); }
	}
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}
}
