// Stand-in for the game's servers: start-up, options, the shared state lock and the main loop.
using System;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading;
using GalveDor;
using TorroRo;
using WelmeTix;

namespace GameServer
{
	public class ServerMainThread : MainThread
	{
		public void Tick()
		{
			TickInternal();
		}
	}

	public static class Program
	{
		public static readonly IPAddress Address = IPAddress.Loopback;
		// All game state (accounts, players, games) is changed under this lock.
		public static readonly object Sync = new object();
		public static MixedServerNetworkConnection Server;
		public static string DataFolder = Path.Combine(Environment.CurrentDirectory, "GameServerData");
		// Shipped beside the program: what the server answers where the data folder has nothing of its own.
		public static readonly string DefaultDataFolder = Path.Combine(AppContext.BaseDirectory, "DefaultData");
		public static int HostPort = 25011;
		// Seconds a player waits for a partner before the server plays the partner.
		public static int WaitSeconds = 10;
		// The game's own version (MultiplayerManager.BuildVersion in 004).
		public static string Version = "1.0.8";

		public static int Main(string[] args)
		{
			int masterPort = 25010, httpPort = 8080;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				string value = args[i + 1];
				switch (args[i])
				{
					case "--master-port": masterPort = int.Parse(value); break;
					case "--host-port": HostPort = int.Parse(value); break;
					case "--http-port": httpPort = int.Parse(value); break;
					case "--data": DataFolder = Path.GetFullPath(value); break;
					case "--wait-seconds": WaitSeconds = int.Parse(value); break;
					case "--version": Version = value; break;
					default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
				}
			}
			Directory.CreateDirectory(DataFolder);

			WelmeTix.Logger.Instance = new ConsoleLogger();
			var mainThread = new ServerMainThread();
			MainThread.Instance = mainThread;
			Ticker.Instance = new NetTicker();
			StaticSettings.Instance = new KeyStaticSettings();
			PingResolver.Instance = new NetPingResolver();
			CommandsCacher.Init();
			Accounts.Load();

			var master = new TcpServerNetworkConnection();
			master.Init(Address, masterPort);
			var host = new TcpServerNetworkConnection();
			host.Init(Address, HostPort);
			Server = new MixedServerNetworkConnection();
			Server.AddServerNetworkConnection(master);
			Server.AddServerNetworkConnection(host);
			Server.EventClientDisconnected += Players.OnDisconnected;
			Server.Start();
			Http.Start(httpPort);

			Console.WriteLine("GameServer listening master " + Address + ":" + masterPort);
			Console.WriteLine("GameServer listening host " + Address + ":" + HostPort);
			Console.WriteLine("GameServer listening http http://" + Address + ":" + httpPort + "/");
			Console.WriteLine("GameServer data " + DataFolder);

			// NetTicker's thread never ends, so stopping the process is how the server stops.
			Console.CancelKeyPress += (s, e) => Environment.Exit(0);
			while (true)
			{
				try
				{
					mainThread.Tick();
					lock (Sync)
					{
						LoveGame.Update();
						BlackJack.Update();
					}
				}
				catch (Exception ex)
				{
					WelmeTix.Logger.LogError(ex.ToString());
				}
				Thread.Sleep(20);
			}
		}

		// The data folder's file, else the default data's.
		public static string DataFile(params string[] parts)
		{
			string path = Path.Combine(DataFolder, Path.Combine(parts));
			return File.Exists(path) ? path : Path.Combine(DefaultDataFolder, Path.Combine(parts));
		}

		public static T ReadJson<T>(string name) where T : new()
		{
			string path = Path.Combine(DataFolder, name);
			return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : new T();
		}

		public static void WriteJson<T>(string name, T value)
		{
			string path = Path.Combine(DataFolder, name);
			File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(value));
			File.Move(path + ".tmp", path, true);
		}
	}
}
