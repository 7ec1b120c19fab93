using System;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;

using WelmeTix;

namespace TorroRo
{
	/// <summary>
	/// Async connection check using the Begin/End pattern. Every BeginCheck needs exactly one
	/// EndCheck, or its callback entry stays in the dictionary.
	/// </summary>
	public abstract class ConnectionChecker
	{
		public IAsyncResult BeginCheck(AsyncCallback asyncCallback, Object state)
		{
			Assert.TestStrong(IsInited, "Not inited");
			ConnectionCheckerStatus checkStatus = new ConnectionCheckerStatus();
			checkStatus.AsyncState = state;
			lock (m_callbacks)
			{
				m_callbacks.Add(checkStatus, asyncCallback);
			}
			// The entry is added before queuing, so a check that finishes quickly still finds its
			// callback.
			QueueCheckConnection(checkStatus);
			return checkStatus;
		}
		
		public Boolean EndCheck(IAsyncResult asyncResult)
		{
			Assert.TestStrong(IsInited, "Not inited");
			Assert.TestStrong(asyncResult != null, "Async result is null");
			ConnectionCheckerStatus checkStatus = null;
			lock (m_callbacks)
			{
				checkStatus = (ConnectionCheckerStatus)asyncResult;
				Boolean removed = m_callbacks.Remove(checkStatus);
				// A second EndCheck on the same result fails here, because the entry is already
				// gone.
				Assert.TestStrong(removed, "No callback for this async result");
			}
			return checkStatus.Result;
		}
		
		public virtual void CancelCheck()
		{
		}
		
		protected class ConnectionCheckerStatus : IAsyncResult
		{
			/// <summary>
			/// Gets a value indicating whether the asynchronous operation has completed.
			/// </summary>
			public Boolean IsCompleted { get; set; }
			
			/// <summary>
			/// Waits for the pending asynchronous operation to complete.
			/// </summary>
			public WaitHandle AsyncWaitHandle
			{
				// There is no wait handle, so callers must use the callback instead of blocking.
				get { throw new Exception("Dont use me"); }
			}

			/// <summary>
			/// Gets a user-defined object that qualifies or contains information about an asynchronous operation.
			/// </summary>
			public Object AsyncState { get; set; }

			/// <summary>
			/// Gets a value that indicates whether the asynchronous operation completed synchronously.
			/// </summary>
			public Boolean CompletedSynchronously
			{
				get { return false; }
			}
			
			public Boolean Result { get; set; }
		}

		protected abstract Boolean IsInited { get; }
		protected abstract void CheckConnection(Object state);

		[Conditional("CONNECTION_CHECKER"), DebuggerStepThrough]
		protected void Log(String msg)
		{
			Logger.Log(GetType() + ": " + msg);
		}

		protected readonly Dictionary<ConnectionCheckerStatus, AsyncCallback> m_callbacks = new Dictionary<ConnectionCheckerStatus, AsyncCallback>();

		protected virtual void QueueCheckConnection(ConnectionCheckerStatus checkStatus)
		{
			// Runs CheckConnection on the thread pool; a subclass may queue it another way.
			if (!ThreadPool.QueueUserWorkItem(CheckConnection, checkStatus))
				throw new Exception("Cannot queue task");
		}
	}
}
