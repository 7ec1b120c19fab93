/*
 * Moves actions onto one chosen thread: Init records the calling thread as the main one, and Call
 * runs an action at once when already on it or queues it otherwise. A subclass must drain the
 * queue by calling TickInternal from that thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace WelmeTix
{
	public abstract class MainThread : SingletonManual<MainThread>
	{
		private readonly Queue<Action> m_functions = new Queue<Action>();

		protected int m_mainThreadId = 0;


		protected override void Init()
		{
			base.Init();

			// Init may run only once per instance; the id stays 0 until then.
			Assert.TestStrong(m_mainThreadId == 0, "Already inited");
			m_mainThreadId = Thread.CurrentThread.ManagedThreadId;
		}

		public static void Call(Action func)
		{
			Instance.CallAction(func);
		}

		public void CallAction(Action func)
		{
			// A Call made before Init fails here, since the id is still 0.
			Assert.TestStrong(m_mainThreadId != 0, "No main thread was created");
			if (m_mainThreadId == Thread.CurrentThread.ManagedThreadId)
			{
				func();
			}
			else
			{
				lock (m_functions)
				{
					m_functions.Enqueue(func);
				}
			}
		}

		protected virtual void TickInternal()
		{
			while (m_functions.Count > 0)
			{
				lock (m_functions)
				{
					// The action is removed before it runs, so a throwing action does not block
					// the ones behind it.
					m_functions.Dequeue()();
				}
			}
		}
	}
}
