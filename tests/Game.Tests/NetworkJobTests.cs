/*
 * Integration tests that drive the game's own multiplayer, love-game, blackjack, version-check,
 * Facebook level, asset-bundle download and coin-shop code against a GameServer child process on
 * local ports. GameServerProcess is an xUnit class fixture: it starts the process once for the
 * class, waits until ports 25010, 25011 and 8080 answer, and on dispose kills it and deletes its
 * data folder. Partner opens its own master and host connections to act as a second player, and
 * queues every command it receives for the test to wait on. NetworkJobTests boots the game world
 * before each test, builds scene objects by hand with View, and steps frames with Until. Several
 * tests restore the profile settings, statics and subscriptions they change in finally blocks,
 * because the server and the game singletons outlive a single test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Facebook.Unity;
using GalveDor;
using TorroRo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// The servers' stand-in (stubs/GameServer) run as a child process on the ports the game names, with a fresh
	/// data folder; a partner waits 10 s before the server plays for the missing one; its version is newer than the game's.
	/// </summary>
	public class GameServerProcess : IDisposable
	{
		/// <summary>
		/// A unique temp folder per fixture, named from a new GUID in "N" form (32 hex digits, no
		/// dashes). Tests drop server files into it (assetbundles, elbi), and Dispose deletes it
		/// recursively.
		/// </summary>
		public readonly string Data = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
		readonly Process process;
		/// <summary>
		/// Collects stdout and stderr lines from the asynchronous readers. It is locked because
		/// both handlers can run at once, and its text goes into the startup failure message.
		/// </summary>
		readonly StringBuilder log = new StringBuilder();

		/// <summary>
		/// xUnit builds class fixtures through this public parameterless constructor, so the server
		/// always starts with its own empty assetbundles folder.
		/// </summary>
		public GameServerProcess() : this(ownBundles: true) { }

		/// <summary>Without bundles of its own, the server answers the ones its default data ships.</summary>
		protected GameServerProcess(bool ownBundles)
		{
			// CreateDirectory also creates Data when it makes the assetbundles subfolder, so each
			// branch leaves Data in place.
			Directory.CreateDirectory(ownBundles ? Path.Combine(Data, "assetbundles") : Data);
			// Finds the server build by swapping the tests/Game.Tests segment of the test output
			// path for stubs/GameServer. For example, repo/tests/Game.Tests/bin/Debug/ becomes
			// repo/stubs/GameServer/bin/Debug/, so the server must be built with the same output
			// layout.
			string folder = AppContext.BaseDirectory.Replace(Path.Combine("tests", "Game.Tests"), Path.Combine("stubs", "GameServer"));
			// When the test host itself runs under dotnet, its exact executable is reused;
			// otherwise "dotnet" must be found on PATH.
			string dotnet = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
			// Both streams are redirected and read asynchronously below, so a chatty server cannot
			// block on a full pipe.
			var start = new ProcessStartInfo(dotnet) { RedirectStandardOutput = true, RedirectStandardError = true };
			// ArgumentList quotes each entry separately, so a temp path containing spaces stays
			// one argument. The 1.0.9 here is the version the version-check test expects to see
			// saved.
			foreach (string arg in new[] { Path.Combine(folder, "GameServer.dll"), "--data", Data, "--wait-seconds", "10", "--version", "1.0.9" })
				start.ArgumentList.Add(arg);
			process = Process.Start(start);
			// One handler serves both streams. At end of stream e.Data is null, and AppendLine
			// then adds only a line break.
			DataReceivedEventHandler keep = (s, e) => { lock (log) log.AppendLine(e.Data); };
			process.OutputDataReceived += keep;
			process.ErrorDataReceived += keep;
			// Reading starts only after Start and after the handlers are attached, so no early
			// line is lost.
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			// A single 60 second deadline covers all three ports together, not each port.
			DateTime end = DateTime.UtcNow.AddSeconds(60);
			// The ports are polled in order every 50 ms, so a later port is only tried once the
			// earlier ones answer. An exited process or a passed deadline throws with the
			// collected log.
			foreach (int port in new[] { 25010, 25011, 8080 })
				while (!Answers(port))
				{
					if (process.HasExited || DateTime.UtcNow > end)
						throw new InvalidOperationException("GameServer did not start:\n" + log);
					Thread.Sleep(50);
				}
		}

		/// <summary>The HTTP port counts once a request is served: its listener accepts before its paths are set.</summary>
		static bool Answers(int port)
		{
			try
			{
				// Port 8080 must serve a real GET with a success status. A 404 during startup
				// simply returns false, and a refused connection surfaces through .Result as an
				// AggregateException, which is caught below.
				if (port == 8080)
					using (var http = new System.Net.Http.HttpClient())
						return http.GetAsync("http://127.0.0.1:8080/versiong.php?platform=test").Result.IsSuccessStatusCode;
				// The other ports only need a TCP connect; a refused connection raises
				// SocketException.
				using (var client = new TcpClient())
					client.Connect("127.0.0.1", port);
				return true;
			}
			catch (Exception e) when (e is SocketException || e is AggregateException)
			{
				return false;
			}
		}

		public void Dispose()
		{
			// Kill(true) also ends any child processes. WaitForExit comes before the delete so the
			// server no longer holds files in Data.
			process.Kill(true);
			process.WaitForExit();
			Directory.Delete(Data, true);
		}
	}

	/// <summary>
	/// A second player, played by the test through the libraries' own client connection; what it receives is
	/// copied off the socket and not handed to the game's handlers.
	/// </summary>
	sealed class Partner : IDisposable
	{
		/// <summary>
		/// Filled from the connections' receive events with copies made by RoundTrip, and drained
		/// only by Next.
		/// </summary>
		readonly ConcurrentQueue<CmdDesc> received = new ConcurrentQueue<CmdDesc>();
		/// <summary>
		/// master is the account server on 25010. host is the port named by the login answer and is
		/// replaced on each pass of the registration loop.
		/// </summary>
		readonly TcpClientNetworkConnection master, host;

		/// <summary>Registers new accounts until the host gives one of the wanted sex.</summary>
		public Partner(DogSex sex)
		{
			master = Connect(25010);
			// The loop has no limit: it registers and signs in fresh accounts until the host's
			// connect answer carries the wanted sex.
			while (true)
			{
				// Each pass registers a brand-new account, and the server assigns its name,
				// password and sex.
				master.Send(CommandsCacher.GetDesc<CmdRegisterAccountDesc>());
				var account = Next<CmdRegisterAccountAnswerDesc>();
				var auth = CommandsCacher.GetDesc<CmdAuthAccountDesc>();
				auth.UserName = account.UserName;
				// The password is sent as the hex string of Crypter's hash of its UTF-8 bytes.
				auth.PassHash = Crypter.GetHash(Encoding.UTF8.GetBytes(account.Password)).ToHexString();
				master.Send(auth);
				var login = Next<CmdAuthAccountAnswerDesc>();
				// Only the host connection is reopened on each pass; the master connection stays
				// open for the next registration.
				host = Connect(login.HostPort);
				var connect = CommandsCacher.GetDesc<CmdConnectClientToHostDesc>();
				connect.PlayerId = login.PlayerId;
				connect.ClientToken = login.AuthToken;
				Send(connect);
				var answer = Next<CmdConnectClientToHostAnswerDesc>();
				Assert.True(answer.CanConnect);
				// On a match both connections stay open for the test and are closed in Dispose.
				if (answer.Sex == sex)
					return;
				// A wrong sex closes this host connection before the next account is tried.
				host.DeInit();
			}
		}

		TcpClientNetworkConnection Connect(int port)
		{
			var connection = new TcpClientNetworkConnection();
			bool connected = false;
			// Both handlers are attached before Init, so a connect event or a command arriving at
			// once is not missed.
			connection.EventClientConnected += c => connected = true;
			connection.EventCmdRecieved += (c, desc) => received.Enqueue(LibraryTests.RoundTrip(desc));
			connection.Init("127.0.0.1", port);
			// A no-op handler, so commands are only queued and never executed by the game's
			// command handlers.
			connection.CommandHandler = handler => { };
			// Blocks until the connect event has fired, so callers can send straight away.
			Libraries.WaitFor(() => connected);
			return connection;
		}

		public void Send(CmdDesc desc) => Assert.True(host.Send(desc));

		/// <summary>
		/// Dequeues until a T arrives and drops every other command on the way. For a queue holding
		/// [waiters answer, choose answer], Next&lt;choose answer&gt; discards the waiters answer
		/// for good, so callers must read answers in the order they arrive.
		/// </summary>
		public T Next<T>() where T : CmdDesc
		{
			CmdDesc desc = null;
			// The lambda captures desc, so the command from the successful TryDequeue is the one
			// returned. The wait allows up to 30000.
			Libraries.WaitFor(() => received.TryDequeue(out desc) && desc is T, 30000);
			return (T)desc;
		}

		public void Dispose()
		{
			host.DeInit();
			master.DeInit();
		}
	}

	/// <summary>
	/// The network jobs through the game's own classes against the servers' stand-in.
	/// </summary>
	public class NetworkJobTests : IClassFixture<GameServerProcess>
	{
		readonly GameServerProcess server;
		/// <summary>
		/// Static shortcuts to the game singletons, read on every use so a rebooted world's
		/// instances are picked up.
		/// </summary>
		static MultiplayerManager Multiplayer => MainManager.Instance.MultiplayerManager;
		static MessageBoardManager Boards => MessageBoardManager.Instance;

		/// <summary>
		/// xUnit makes a new instance for each test, so the boot and the resets run before every
		/// test. Clearing Exceptions lets each test assert that none were logged while it ran.
		/// </summary>
		public NetworkJobTests(GameServerProcess server)
		{
			this.server = server;
			GameWorld.Boot();
			EngineHost.Exceptions.Clear();
			Boards.TryCloseMessage();
			ExperienceManager.Instance.LevelChangedFlag = false;
		}

		/// <summary>Runs frames until done, giving the sockets a millisecond of real time each frame.</summary>
		static void Until(Func<bool> done) => GameWorld.RunUntil(() => { if (done()) return true; Thread.Sleep(1); return false; }, 600);

		/// <summary>A launch of the multiplayer part as MainManager starts it, with no saved account or with the saved one.</summary>
		static void Launch(bool newAccount)
		{
			// Stop first, so Start always begins a new session. Blank credentials make Start
			// register a new account instead of signing in.
			Multiplayer.Stop();
			if (newAccount)
				Profile.Instance.AccountSettings.AccountName = Profile.Instance.AccountSettings.AccountPasswordHash = "";
			Multiplayer.Start();
			Until(() => Multiplayer.IsConnectedToHost);
		}

		/// <summary>An object as its scene holds it: fill sets fields first, the rest get child objects (UiTests.AutoFill).</summary>
		static T View<T>(string name, Action<T> fill = null, Transform parent = null, bool active = true) where T : Component
		{
			// The object starts inactive, so Unity defers the component's Awake and OnEnable until
			// its fields are set.
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null)
				go.transform.SetParent(parent, false);
			var c = go.AddComponent<T>();
			fill?.Invoke(c);
			// AutoFill supplies child objects for the fields that fill left unset.
			UiTests.AutoFill(c, 5);
			// Activation runs Awake and OnEnable on the filled component; with active false, the
			// game's own code decides when to show it.
			go.SetActive(active);
			return c;
		}

		static T Get<T>(object o, string field) => MiniScene.Get<T>(o, field);
		static void Tap(object view, string button) => UiTests.Tap(Get<Button>(view, button));

		static void TapScreen()
		{
			// The press and the release land on separate frames, so code that checks either edge
			// of the click sees it.
			Input.KeysDown.Add(KeyCode.Mouse0);
			EngineHost.Frame();
			Input.KeysUp.Add(KeyCode.Mouse0);
			EngineHost.Frame();
		}

		static bool InMain => SceneManager.GetActiveScene().name == LoadManager.MainSceneName.ToString();

		[Fact]
		public void FirstLaunchRegistersAndSavesTheAccountALaterLaunchSignsInWithItAWrongHashIsRefused()
		{
			// The original name and hash are kept so the finally block can put them back.
			AccountSettings account = Profile.Instance.AccountSettings;
			string name = account.AccountName, hash = account.AccountPasswordHash;
			int registered = 0, failed = 0;
			Action onRegistered = () => registered++, onFailed = () => failed++;
			Multiplayer.EventAccountRegistered += onRegistered;
			Multiplayer.EventAccountAuthenticateFailed += onFailed;
			try
			{
				Launch(newAccount: true);
				int id = Multiplayer.Session.PlayerId;
				Assert.Equal(1, registered);
				// The server assigns sex by id parity: an odd id is male, an even one female.
				Assert.Equal(id % 2 == 1 ? DogSex.Male : DogSex.Female, Multiplayer.Session.Sex);
				// Reloading the prefs and filling a fresh Profile from them proves the account was
				// written to storage, not just kept in memory.
				EngineHost.ReloadPlayerPrefs();
				var saved = new Profile();
				saved.Reset();
				saved.LoadFrom(new PlayerPrefsUnityObfImpl());
				Assert.StartsWith("player_", saved.AccountSettings.AccountName);
				Assert.Equal((account.AccountName, account.AccountPasswordHash), (saved.AccountSettings.AccountName, saved.AccountSettings.AccountPasswordHash));

				// A launch with the saved credentials signs in: same player id, and the
				// registration count stays at 1.
				Launch(newAccount: false);
				Assert.Equal((id, 1), (Multiplayer.Session.PlayerId, registered));

				// A hash that does not match the account. Stop and Start are called directly
				// because Launch would wait for a connection that never comes.
				account.AccountPasswordHash = "00";
				Multiplayer.Stop();
				Multiplayer.Start();
				Until(() => failed == 1);
				Assert.False(Multiplayer.IsConnectedToHost);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Multiplayer.EventAccountRegistered -= onRegistered;
				Multiplayer.EventAccountAuthenticateFailed -= onFailed;
				(account.AccountName, account.AccountPasswordHash) = (name, hash);
				// Restarting with the restored credentials leaves a connected session for later
				// tests.
				Multiplayer.Stop();
				Multiplayer.Start();
			}
		}

		/// <summary>
		/// Six PreferContent slots (indices 0 to 5) let every screen number 5..1 used below index
		/// into the array. The shop gets one item info, so it builds one row with one item.
		/// </summary>
		static LoveGameScreen LoveGameScene() => View<LoveGameScreen>("LoveGameScreen", s =>
		{
			MiniScene.Set(s, "m_preference", View<PreferenceScreen>("Preference", p => MiniScene.Set(p, "m_preferedContent",
				Enumerable.Range(0, 6).Select(i => new PreferContent()).ToArray()), s.transform));
			MiniScene.Set(s, "m_shop", View<LoveGamePresentShopScreen>("Shop", p => MiniScene.Set(p, "m_shopItems",
				new[] { new LoveGameShopItemInfo() }), s.transform));
		});

		[Fact]
		public void LoveGameBadgeCountsAWaitingPartnerThenARoundMatchesPreferencesAndPresentsReachTheOtherSide()
		{
			// A female dog (odd ids are male on the stand-in) meets a waiting male one.
			do Launch(newAccount: true); while (Multiplayer.Session.PlayerId % 2 == 1);
			// The partner takes the opposite sex, so the two dogs can pair up.
			using (var partner = new Partner(Multiplayer.Session.Sex.ToOpposite()))
			{
				var enter = CommandsCacher.GetDesc<CmdEnterLoveGameDesc>();
				// The screens the partner sends decide which preference screens both players get,
				// and in what order.
				enter.RandomScreens.AddRange(new[] { 5, 4, 3, 2, 1 });
				partner.Send(enter);

				// The badge shows how many partners are waiting; "1" means the partner's enter
				// request has reached this client.
				var badge = View<LoveGameButtonBehaviour>("LoveGameButton");
				Until(() => Get<Text>(badge, "m_buttonText").text == "1");
				Tap(badge, "m_button");
				EngineHost.Frame();
				Assert.Equal("LoveGame", SceneManager.GetActiveScene().name);

				LoveGameScreen screen = LoveGameScene();
				var preference = Get<PreferenceScreen>(screen, "m_preference");
				EngineHost.Frame();
				Until(() => preference.gameObject.activeSelf);
				// The partner's enter answer echoes the screens, and the preference screen walks
				// content[5], content[4] … content[1] in that order.
				Assert.Equal(new[] { 5, 4, 3, 2, 1 }, partner.Next<CmdEnterLoveGameAnswerDesc>().PlayingScreens);
				var content = Get<PreferContent[]>(preference, "m_preferedContent");
				Assert.Equal(new[] { 5, 4, 3, 2, 1 }.Select(i => content[i]), Get<List<PreferContent>>(preference, "m_currentPreferedContent"));

				// The partner chooses first (the waiters' answer shows the host has the choice), so both answers
				// come when this dog chooses.
				var choose = CommandsCacher.GetDesc<CmdChooseLovePreferencesDesc>();
				// The partner's picks for the five screens.
				choose.Preferences.AddRange(new[] { 1, 2, 1, 1, 2 });
				partner.Send(choose);
				partner.Send(CommandsCacher.GetDesc<CmdGetLoveGameWaitersDesc>());
				partner.Next<CmdGetLoveGameWaitersAnswerDesc>();
				// Each choice from 1 to 4 taps the button at index choice - 1, then Next moves to
				// the following screen.
				int[] mine = { 1, 2, 3, 4, 1 };
				foreach (int choice in mine)
				{
					Tap(preference, new[] { "m_firstChoiceButton", "m_secondChoiceButton", "m_thirdChoiceButton", "m_fourthChoiceButton" }[choice - 1]);
					Tap(preference, "m_nextButton");
				}
				// The partner receives this dog's choices exactly as tapped.
				Assert.Equal(mine, partner.Next<CmdChooseLovePreferencesAnswerDesc>().OtherPreferences);

				// Two of five match: not enough; the present bought here reaches the partner, the partner's present wins.
				var result = Get<LoveGameResultScreen>(screen, "m_result");
				Until(() => result.gameObject.activeSelf);
				Func<(string, string)> shown = () => (Get<Text>(result, "m_conjuctionCountText").text, Get<Text>(result, "m_warningText").text);
				// Comparing partner {1,2,1,1,2} with mine {1,2,3,4,1}: only positions one and two
				// agree, hence "2/5".
				Assert.Equal(("2/5", "Not enough"), shown());
				// The buy button opens the shop, whose one row holds the one item set up in
				// LoveGameScene.
				Tap(result, "m_buyButton");
				var shop = Get<LoveGamePresentShopScreen>(screen, "m_shop");
				EngineHost.Frame();
				var item = Get<List<LoveGameShopItem>>(Get<List<LoveGameShopItemsRow>>(shop, "m_rows")[0], "m_items")[0];
				Tap(item, "m_button");
				// The partner is told of the present bought here, and this dog's own present
				// raises the count to 3/5.
				partner.Next<CmdLoveGamePresentBoughtAnswerDesc>();
				Assert.Equal(("3/5", "Not enough"), shown());
				// The partner's present is the one that turns the warning text into
				// "Congratulations!".
				partner.Send(CommandsCacher.GetDesc<CmdLoveGamePresentBoughtDesc>());
				Until(() => shown().Item2 == "Congratulations!");

				// Dismissing the result opens the share screen; Keep leads back to the main scene.
				Tap(result, "m_backgroundButton");
				Tap(Get<SharePuppiesScreen>(screen, "m_share"), "m_keepButton");
				Until(() => InMain);
				Assert.Empty(EngineHost.Exceptions);
			}
		}

		[Fact]
		public void BlackJackTableWithTheServersSeatIsPlayedByTheRulesToAWinnerThenLeavingReturnsToMain()
		{
			// Reuses an existing connection, and registers a new account only when none is saved.
			if (!Multiplayer.IsConnectedToHost)
				Launch(newAccount: Profile.Instance.AccountSettings.AccountName == "");
			BlackJackGameScreen game = null;
			BlackJackRules rules = null;
			int answers = 0, outOfTurn = 0;
			// Counts every dice answer. Because it runs before the screen applies the answer, a
			// seat other than the one whose turn the rules show counts as out of turn.
			Action<CmdThrowBlackJackDicesAnswerDesc> onThrow = answer =>
			{
				// Heard before the screen applies it to the seat whose turn it counts.
				if (answer.PlayerIndex != rules.PlayerTurn)
					outOfTurn++;
				answers++;
			};
			// A static event, so the handler is removed in finally to keep it from firing in other
			// tests.
			CmdThrowBlackJackDicesAnswer.EventExecute += onThrow;
			try
			{
				LoadManager.Load(SceneNames.BlackJackGame);
				EngineHost.Frame();
				// The game screen is built inactive with one dice thrower, one animal and two
				// stats panels, each pointing back at the screen. BlackJackView is left to
				// activate it, which the next Until waits for.
				View<BlackJackView>("BlackJackView", v => MiniScene.Set(v, "m_blackJackGameScreen", game = View<BlackJackGameScreen>("GameScreen", g =>
				{
					MiniScene.Set(g, "m_diceThrower", View<BlackJackPlayerDiceThrower>("Dice", null, g.transform));
					MiniScene.Set(g, "m_animals", new[] { View<BlackJackAnimalDiceThrower>("Dog", null, g.transform) });
					MiniScene.Set(g, "m_playersStats", new[] { 0, 1 }.Select(i =>
						View<BlackJackPlayerStats>("Stats" + i, s => MiniScene.Set(s, "m_gameScreen", g), g.transform)).ToArray());
				}, v.transform, active: false)));
				Until(() => game.gameObject.activeSelf);
				rules = Get<BlackJackRules>(game, "m_rules");
				// The tap on the screen is what ends the sitting state that the next Until waits
				// out.
				TapScreen();
				Until(() => !Get<bool>(game, "m_isSitting"));

				int me = Get<int>(game, "m_thisPlayerIndex");
				BlackJackPlayerInfo mine = Get<List<BlackJackPlayerInfo>>(game, "m_players")[me];
				Button throwDice = Get<Button>(game, "m_throwDiceButton"), skip = Get<Button>(game, "m_skipThrowDiceButton");
				GameObject winner = Get<Text>(game, "m_playerWinText").gameObject;
				bool skipped = false;
				// Each pass waits until either a winner is shown or it is this seat's turn to
				// throw.
				while (true)
				{
					Until(() => winner.activeSelf || throwDice.interactable);
					if (winner.activeSelf)
						break;
					// Skipping is only allowed outside the first round and outside an extra round.
					Assert.Equal(!rules.IsFirstRound && !rules.IsExtraRound, skip.interactable);
					int before = answers;
					// The test skips at a sum of 15 or more whenever it may. For example, a sum of
					// 17 in the second round skips, while a sum of 12 throws.
					if (skip.interactable && mine.CurrentDiceSum >= 15)
					{
						UiTests.Tap(skip);
						skipped = true;
					}
					else
						UiTests.Tap(throwDice);
					// Waits for at least one new dice answer before looking at the buttons again.
					Until(() => answers > before);
				}
				Assert.True(skipped);
				Assert.Equal(0, outOfTurn);
				Assert.Equal(BlackJackRules.MatchWinsForGame, rules.GameWinner.WinCount);
				// The winner's name is taken from the stats panel at the winner's index in
				// m_players.
				string name = Get<BlackJackPlayerStats[]>(game, "m_playersStats")[Get<List<BlackJackPlayerInfo>>(game, "m_players").IndexOf(rules.GameWinner)].Name;
				Assert.Equal("Player " + name + " wins", winner.GetComponent<Text>().text);

				TapScreen();
				Until(() => InMain);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				CmdThrowBlackJackDicesAnswer.EventExecute -= onThrow;
			}
		}

		[Fact]
		public void VersionCheckerSavesTheServersVersionAndPromptsOnTheNextLaunchOnlyWhenItIsNewer()
		{
			ApplicationSettings settings = Profile.Instance.ApplicationSettings;
			string saved = settings.ServerVersion;
			// Resetting this private static makes each VersionChecker act as if the game had just
			// launched.
			FieldInfo checkedThisLaunch = typeof(VersionChecker).GetField("s_alreadyChecked", BindingFlags.NonPublic | BindingFlags.Static);
			var checkers = new List<VersionChecker>();
			Func<VersionChecker> launch = () =>
			{
				checkedThisLaunch.SetValue(null, false);
				checkers.Add(GameWorld.Build<VersionChecker>());
				return checkers.Last();
			};
			try
			{
				// The game's own version saved: no prompt; the server's 1.0.9 is saved for the next launch.
				settings.ServerVersion = MultiplayerManager.BuildVersion.ToString(3);
				// BuildVersion.ToString(3) keeps major.minor.build, the same form as "1.0.9", so
				// the saved version equals the game's and no prompt appears.
				launch();
				Until(() => settings.ServerVersion == "1.0.9");
				Assert.False(Boards.IsShowing);

				// This launch reads the saved 1.0.9, which is newer than the game's, and the board
				// is already up without waiting any frames.
				launch();
				Assert.Equal(MessageBoardType.VersionOutOfDate, Boards.CurrentMsgType);
				Assert.True(Boards.IsShowing);
				// Ok must open exactly one URL and close the board.
				int opened = Application.OpenedUrls.Count;
				UiTests.Tap(UiTests.BoardButton("Ok"));
				Assert.Equal(opened + 1, Application.OpenedUrls.Count);
				Assert.False(Boards.IsShowing);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				settings.ServerVersion = saved;
				// Destroys every checker built here so none lingers into other tests.
				checkers.ForEach(c => Object.Destroy(c.gameObject));
				Boards.TryCloseMessage();
			}
		}

		[Fact]
		public void ALevelUpIsPublishedOnceLoggedInToFacebookAndFriendsLevelsAreReadBack()
		{
			AnimalInfo animal = MainManager.Instance.AnimalInfo;
			FacebookController facebook = MainManager.Instance.FacebookController;
			// Level, experience and max level are saved as one tuple and restored together in
			// finally.
			var before = (animal.AnimalLevel, animal.AnimalExperience, animal.MaxAnimalLevel);
			try
			{
				// A fresh main scene: no window left by another test opens the level map on this level-up.
				LoadManager.Load(LoadManager.MainSceneName);
				EngineHost.Frame();
				FB.TestUserId = "3003";
				facebook.Login();
				EngineHost.Frame(); // the SDK answers on a later frame
				Assert.True(facebook.IsLoggedIn);
				// Completing level 3 from zero experience moves the dog to level 4.
				animal.AnimalLevel = 3;
				animal.AnimalExperience = 0;
				ExperienceManager.Instance.OpenCompleteCurrentLevel();
				Assert.Equal(4, animal.AnimalLevel);
				// Waits until the new level has been sent.
				Until(() => !animal.NeedSendAnimalLevel);

				Dictionary<string, int> levels = null;
				bool answered = false;
				// Asks for this user and one the server has no level for; the unknown user comes
				// back as -1.
				ExperienceManager.Instance.RetrieveFacebookUserLevel(new[] { "3003", "4004" }, l => { levels = l; answered = true; }, out _);
				Until(() => answered);
				Assert.Equal(new Dictionary<string, int> { { "3003", 4 }, { "4004", -1 } }, levels);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				FB.TestUserId = null;
				// Logs out and clears the test user id, so later tests start logged out.
				facebook.Logout();
				(animal.AnimalLevel, animal.AnimalExperience, animal.MaxAnimalLevel) = before;
				ExperienceManager.Instance.LevelChangedFlag = false;
				Boards.TryCloseMessage();
			}
		}

		[Fact]
		public void RoomBundleMissingOnTheServerReportsAnErrorRetryResumesTheDownloadAndTheBundleLoads()
		{
			RoomSettings room = Profile.Instance.RoomSettings;
			AnimalBehaviourSettings behaviour = Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings;
			AnimalAge age = behaviour.AnimalAge;
			string name = ResourceManager.GetAssetBundleName(AssetBundleType.Room);
			string local = Path.Combine(ResourceManager.AssetBundleDownloadFolderPath, name);
			// 300000 random bytes from a fixed seed of 9, so every run gets the same bundle
			// contents.
			var bundle = new byte[300000];
			new System.Random(9).NextBytes(bundle);
			try
			{
				// A puppy with the download flag set makes the first level open the downloader
				// scene.
				behaviour.AnimalAge = AnimalAge.Puppy;
				room.IsNeedDownloadRoomProps = true;
				LoadManager.LoadFirstLevel();
				EngineHost.Frame();
				Assert.Equal(SceneNames.AssetBundleDownloader.ToString(), SceneManager.GetActiveScene().name);
				View<AssetBundleDownloadView>("AssetBundleDownloadView");
				// The fixture's assetbundles folder is still empty, so the download fails and
				// shows the internet-error board.
				Until(() => Boards.IsShowing);
				Assert.Equal(MessageBoardType.AssetBundleInternetError, Boards.CurrentMsgType);

				// The server gets the bundle; an interrupted download left its first 100000 bytes (zeros here).
				File.WriteAllBytes(Path.Combine(server.Data, "assetbundles", "room.unity3d"), bundle);
				// A 100000-byte temp file of zeros in place of the start of the real bundle. The
				// expected result, those zeros followed by the bundle from byte 100000 on, shows
				// that the retry continued from the temp file's length instead of starting over.
				File.WriteAllBytes(local + ".temp", new byte[100000]);
				UiTests.Tap(UiTests.BoardButton("Ok"));
				Until(() => InMain);
				Assert.Equal(new byte[100000].Concat(bundle.Skip(100000)), File.ReadAllBytes(local));
				// The temp file is gone once the finished bundle is in place.
				Assert.False(File.Exists(local + ".temp"));

				// The next start finds the bundle on disk, and the game loads it from there.
				room.IsNeedDownloadRoomProps = true;
				// With the bundle on disk, the main scene loads at once, with no download scene.
				LoadManager.LoadFirstLevel();
				Assert.Equal(LoadManager.MainSceneName, LoadManager.CurrentScene);
				AssetBundle loaded = null, again = null;
				ResourceManager.Instance.LoadAssetBundle(AssetBundleType.Room, b => loaded = b);
				// A second request before the first is done gets the same bundle.
				ResourceManager.Instance.LoadAssetBundle(AssetBundleType.Room, b => again = b);
				// Waits until the bundle is loaded and the second callback has also fired.
				Until(() => ResourceManager.Instance.IsAssetBundleLoaded(AssetBundleType.Room) && again != null);
				Assert.Equal(name, loaded?.name);
				Assert.Same(loaded, again);
				Until(() => InMain);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// Unloads the bundle so later loads start from scratch, then deletes the
				// downloaded file.
				if (ResourceManager.Instance.IsAssetBundleLoaded(AssetBundleType.Room))
					ResourceManager.Instance.UnloadAssetBundle(AssetBundleType.Room);
				File.Delete(local);
				room.IsNeedDownloadRoomProps = false;
				behaviour.AnimalAge = age;
				Boards.TryCloseMessage();
			}
		}
		[Fact]
		public void TheElbiPanelOpenedFromACoinPackShowsTheDogAndPhotoTheServerHas()
		{
			// Clearing this private static forces the panel to fetch the dog info from the server
			// again.
			FieldInfo fetched = typeof(ShopElbi).GetField("s_dogInfo", BindingFlags.NonPublic | BindingFlags.Static);
			string folder = Directory.CreateDirectory(Path.Combine(server.Data, "elbi")).FullName;
			// The image written as dog.png. The test later compares it with the shown texture
			// re-encoded as PNG, so the bytes must survive a decode and re-encode unchanged.
			byte[] photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGNocFCAIAY4CwA21AVBYVAZNAAAAABJRU5ErkJggg==");
			File.WriteAllBytes(Path.Combine(folder, "dog.png"), photo);
			// The image URL is built from the GAME_SERVER_ADDRESS environment variable. Sex 0 is
			// shown as Male, and only the years of the age appear in the text.
			File.WriteAllText(Path.Combine(folder, "dog_info.json"), "{\"image\": \"http://" + Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS") +
				"/elbi/dog.png\", \"name\": \"Rex\", \"sex\": 0, \"age\": {\"year\": 2, \"month\": 7}, \"location\": \"Riga\"}");
			try
			{
				// Not fetched yet in this launch.
				fetched.SetValue(null, null);
				ShopPanel panel = ShopTests.OpenShop(p => p.OpenCoinShopOnStart());
				var view = ShopTests.Get<ShopCoinView>(panel, "m_coinView");
				var elbi = ShopTests.Get<ShopElbi>(view, "m_elbiView");
				// Clicking the first coin pack opens the elbi panel inside the coin view.
				ShopTests.Click(ShopTests.Get<List<CoinsShopItem>>(view, "m_coinsList")[0]);
				EngineHost.Frame();
				// The text group appears once the info has arrived, and the clocks stay hidden.
				Until(() => Get<GameObject>(elbi, "m_textGroup").activeSelf);
				Assert.False(Get<GameObject>(elbi, "m_clocks").activeSelf);
				Assert.Equal(("Rex, " + "Male".Translate(), "Age".Translate() + " (" + "Years".Translate() + "): 2", "Riga"),
					(Get<Text>(elbi, "m_nameSexText").text, Get<Text>(elbi, "m_ageText").text, Get<Text>(elbi, "m_locationText").text));
				Assert.Equal(photo, ((Texture2D)Get<RawImage>(elbi, "m_image").texture).EncodeToPNG());
				UiTests.Tap(Get<Button[]>(elbi, "m_closeButtons")[0]);
				Assert.False(elbi.gameObject.activeSelf);
				ShopTests.Close(panel);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				fetched.SetValue(null, null);
				// Unity defers Destroy to the end of the frame, so the frame that follows makes
				// the window's removal take effect.
				if (WindowController.runtime) Object.Destroy(WindowController.runtime.gameObject);
				EngineHost.Frame();
			}
		}
	}
}
