using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using GalveDor;
using TorroRo;
using WelmeTix;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer("Game.Tests.ByName", "Game.Tests")]

namespace Game.Tests
{
	/// <summary>Test classes run in name order, so the one booted game world meets them alike on every run.</summary>
	public class ByName : Xunit.ITestCollectionOrderer
	{
		public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> collections)
		{
			return System.Linq.Enumerable.OrderBy(collections, c => c.DisplayName, StringComparer.Ordinal);
		}
	}

	/// <summary>
	/// The services a host program sets up before the libraries run.
	/// </summary>
	public static class Libraries
	{
		public class TestMainThread : MainThread
		{
			public void Tick()
			{
				TickInternal();
			}
		}

		// The command scan starts from the entry assembly, as in a game or server program; the game's
		// servers are the stand-in on this machine.
		[ModuleInitializer]
		internal static void SetEntry()
		{
			Assembly.SetEntryAssembly(typeof(Libraries).Assembly);
			Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", "127.0.0.1:8080");
			Environment.SetEnvironmentVariable("PLAY_GAMES_SAVED_GAMES", Path.Combine(Path.GetTempPath(), "game-tests-cloud-" + Guid.NewGuid().ToString("N")));
		}

		/// <summary>
		/// The services of a server program: a ticker thread and a main thread pumped by the test.
		/// </summary>
		public static void Init()
		{
			if (WelmeTix.Logger.Instance == null)
				WelmeTix.Logger.Instance = new ConsoleLogger();
			if (!(Ticker.Instance is NetTicker))
				Ticker.Instance = new NetTicker();
			if (StaticSettings.Instance == null)
				StaticSettings.Instance = new KeyStaticSettings();
			if (PingResolver.Instance == null)
				PingResolver.Instance = new NetPingResolver();
			if (!(MainThread.Instance is TestMainThread))
				MainThread.Instance = new TestMainThread();
		}

		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public static void WaitFor(Func<bool> condition, int timeoutMs = 10000)
		{
			var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			while (!condition())
			{
				if (DateTime.UtcNow > end)
					throw new TimeoutException("Condition not reached");
				Thread.Sleep(10);
			}
		}
	}
}
