using System;
using System.Threading;

namespace WelmeTix
{
	/// <summary>
	/// A re-entrant lock like Monitor, released when the returned handle is disposed.
	/// </summary>
	public static class DdMonitor
	{
		private sealed class Locker : IDisposable
		{
			private readonly object m_sync;

			public Locker(object sync)
			{
				m_sync = sync;
			}

			public void Dispose()
			{
				Monitor.Exit(m_sync);
			}
		}

		public static IDisposable Lock(object sync)
		{
			Monitor.Enter(sync);
			return new Locker(sync);
		}
	}
}
