/*
 * Runs the game's TCP networking end to end on the loopback address. It covers a server and client
 * pair, a mixed server in front of two TCP servers, the server's ping cycle and the address
 * resolver. The four handler classes answer the two test request types: the attribute ties each
 * handler to its desc, so a received desc runs its handler, and SendBack replies to the peer that
 * sent it. The answer handlers store what arrives in static concurrent queues that outlive a
 * single test. Each test therefore empties its queue before connecting, and polls it with
 * Libraries.WaitFor before asserting.
 */
using System.Collections.Concurrent;
using System.Linq;
using GalveDor;
using TorroRo;
using Xunit;

namespace Game.Tests
{
	// A server-side handler and a client-side handler of a request the game itself never handles.
	[CmdHandler(typeof(CmdCanClientConnectDesc))]
	public class TestCanClientConnectHandler : CmdHandler<CmdCanClientConnectDesc>
	{
		public override void Execute()
		{
			// A fresh answer desc comes from CommandsCacher and echoes the client's token. The
			// request is allowed only when the player id is above zero, so id 0 gives CanConnect
			// false.
			var answer = CommandsCacher.GetDesc<CmdCanClientConnectAnswerDesc>();
			answer.AuthToken = Desc.ClientToken;
			answer.CanConnect = Desc.PlayerId > 0;
			SendBack(answer);
		}
	}

	[CmdHandler(typeof(CmdCanClientConnectAnswerDesc))]
	public class TestCanClientConnectAnswerHandler : CmdHandler<CmdCanClientConnectAnswerDesc>
	{
		/// <summary>
		/// Static and concurrent because answers are enqueued on network threads while the test
		/// thread reads them, and the queue persists from one test to the next.
		/// </summary>
		public static readonly ConcurrentQueue<long> Tokens = new ConcurrentQueue<long>();

		public override void Execute()
		{
			// A refused request is stored with its token negated, so one queue keeps both order
			// and outcome; for example, token 5 with CanConnect false is stored as -5.
			Tokens.Enqueue(Desc.CanConnect ? Desc.AuthToken : -Desc.AuthToken);
		}
	}

	// Settings asked for and answered: each answer, with its three encrypted fields, runs to about 800 bytes.
	[CmdHandler(typeof(CmdGetSettingsDesc))]
	public class TestGetSettingsHandler : CmdHandler<CmdGetSettingsDesc>
	{
		public override void Execute()
		{
			var answer = CommandsCacher.GetDesc<CmdGetSettingsAnswerDesc>();
			// The request's port number comes back as the address text, so the answer to request i
			// is recorded as "i settings".
			answer.DatabaseAddress = Desc.Port.ToString();
			answer.DatabaseUser = answer.DatabasePassword = answer.DatabaseName = "settings";
			SendBack(answer);
		}
	}

	[CmdHandler(typeof(CmdGetSettingsAnswerDesc))]
	public class TestGetSettingsAnswerHandler : CmdHandler<CmdGetSettingsAnswerDesc>
	{
		public static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();

		public override void Execute()
		{
			Answers.Enqueue(Desc.DatabaseAddress + " " + Desc.DatabaseName);
		}
	}

	public class NetworkTests
	{
		public NetworkTests()
		{
			Libraries.Init();
		}

		static CmdCanClientConnectDesc Request(int playerId, long token)
		{
			var desc = CommandsCacher.GetDesc<CmdCanClientConnectDesc>();
			desc.PlayerId = playerId;
			desc.ClientToken = token;
			return desc;
		}

		[Fact]
		public void RequestsAndAnswersCrossTcpInOrderAndDisconnectIsSeenOnBothSides()
		{
			int port = Libraries.FreePort();
			var server = new TcpServerNetworkConnection();
			server.Init("127.0.0.1", port);
			int serverConnected = 0, serverDisconnected = 0;
			// The event stores the connected client's id, and 0 means no client seen yet; the wait
			// below depends on that.
			server.EventClientConnected += (s, id) => serverConnected = id;
			server.EventClientDisconnected += (s, id) => serverDisconnected = id;
			server.Start();

			var client = new TcpClientNetworkConnection();
			bool clientDisconnected = false;
			client.EventClientDisconnected += c => clientDisconnected = true;
			// Drains tokens left by earlier tests before this client can receive any answer.
			while (TestCanClientConnectAnswerHandler.Tokens.TryDequeue(out _)) { }
			client.Init("127.0.0.1", port);
			Libraries.WaitFor(() => serverConnected != 0);

			// The player id is i % 5, so requests 5, 10, 15 and 20 carry id 0 and are refused.
			for (int i = 1; i <= 20; ++i)
				Assert.True(client.Send(Request(i % 5, i)));
			Libraries.WaitFor(() => TestCanClientConnectAnswerHandler.Tokens.Count == 20);
			// The expected tokens in send order are 1, 2, 3, 4, -5, 6 … -20, so the equality
			// checks both the ordering over TCP and each accept or refuse.
			long[] expected = Enumerable.Range(1, 20).Select(i => i % 5 > 0 ? (long)i : -i).ToArray();
			Assert.Equal(expected, TestCanClientConnectAnswerHandler.Tokens.ToArray());

			// A kick by the id the server reported must reach the client and come back as a
			// disconnect of that same id.
			Assert.True(server.Kick(serverConnected));
			Libraries.WaitFor(() => clientDisconnected);
			Assert.Equal(serverConnected, serverDisconnected);

			client.DeInit();
			server.DeInit();
		}

		[Fact]
		public void AnswersSplitAcrossReadsAllArriveInOrderAndOnlyAMalformedCommandDrops()
		{
			int port = Libraries.FreePort();
			var server = new TcpServerNetworkConnection();
			server.Init("127.0.0.1", port);
			int serverConnected = 0;
			server.EventClientConnected += (s, id) => serverConnected = id;
			server.Start();
			var client = new TcpClientNetworkConnection();
			bool clientDisconnected = false;
			client.EventClientDisconnected += c => clientDisconnected = true;
			while (TestGetSettingsAnswerHandler.Answers.TryDequeue(out _)) { }
			client.Init("127.0.0.1", port);
			Libraries.WaitFor(() => serverConnected != 0);

			// A hundred large answers make a stream long enough for single reads to split
			// commands, which the receiver has to join again in order.
			for (int i = 1; i <= 100; ++i)
			{
				var request = CommandsCacher.GetDesc<CmdGetSettingsDesc>();
				request.Port = i;
				Assert.True(client.Send(request));
			}
			// The wait also ends on a disconnect, so a dropped client fails the assertions below
			// instead of waiting out the timeout.
			Libraries.WaitFor(() => TestGetSettingsAnswerHandler.Answers.Count == 100 || clientDisconnected);
			Assert.Equal(Enumerable.Range(1, 100).Select(i => i + " settings"), TestGetSettingsAnswerHandler.Answers.ToArray());
			Assert.False(clientDisconnected);

			// A command whose index names no command is malformed: its sender is dropped.
			int serverDisconnected = 0;
			// Subscribed only now, so the only disconnect it can record is the raw socket's.
			server.EventClientDisconnected += (s, id) => serverDisconnected = id;
			using (var raw = new System.Net.Sockets.TcpClient("127.0.0.1", port))
			{
				// The bytes go straight to the socket, not through TcpClientNetworkConnection, so
				// they reach the server's parsing unframed.
				raw.GetStream().Write(new byte[] { 255, 1, 2, 3 });
				Libraries.WaitFor(() => serverDisconnected != 0);
			}
			// The well-formed client is still connected, which shows the drop touched only the
			// sender of the bad bytes.
			Assert.False(clientDisconnected);

			client.DeInit();
			server.DeInit();
		}

		[Fact]
		public void ConnectingWhereNothingListensRaisesConnectFailed()
		{
			var client = new TcpClientNetworkConnection();
			bool failed = false;
			client.EventClientConnectFailed += c => failed = true;
			// FreePort gives a port with nothing listening, so the connect attempt raises
			// EventClientConnectFailed.
			client.Init("127.0.0.1", Libraries.FreePort());
			Libraries.WaitFor(() => failed);
			client.DeInit();
		}

		[Fact]
		public void MixedServerGivesEachClientItsOwnIdAndRoutesSendAndKick()
		{
			var mixed = new MixedServerNetworkConnection();
			var first = new TcpServerNetworkConnection();
			var second = new TcpServerNetworkConnection();
			int firstPort = Libraries.FreePort(), secondPort = Libraries.FreePort();
			first.Init("127.0.0.1", firstPort);
			second.Init("127.0.0.1", secondPort);
			mixed.AddServerNetworkConnection(first);
			mixed.AddServerNetworkConnection(second);
			var ids = new ConcurrentQueue<int>();
			var gone = new ConcurrentQueue<int>();
			mixed.EventClientConnected += id => ids.Enqueue(id);
			mixed.EventClientDisconnected += id => gone.Enqueue(id);
			mixed.Start();

			var a = new TcpClientNetworkConnection();
			var b = new TcpClientNetworkConnection();
			var aPings = new ConcurrentQueue<int>();
			a.EventCmdRecieved += (c, d) => aPings.Enqueue(((CmdPingDesc)d).LastPingValue);
			bool bDisconnected = false;
			b.EventClientDisconnected += c => bDisconnected = true;
			// Clients connect one at a time, each waiting for its id, so ids[0] belongs to a and
			// ids[1] to b.
			a.Init("127.0.0.1", firstPort);
			Libraries.WaitFor(() => ids.Count == 1);
			b.Init("127.0.0.1", secondPort);
			Libraries.WaitFor(() => ids.Count == 2);
			int[] clientIds = ids.ToArray();
			Assert.NotEqual(clientIds[0], clientIds[1]);

			var ping = CommandsCacher.GetDesc<CmdPingDesc>();
			ping.LastPingValue = 77;
			// A send by id reaches only that client, and a's receipt of the value 77 shows the
			// routing.
			Assert.True(mixed.Send(clientIds[0], ping));
			Libraries.WaitFor(() => aPings.Count == 1);
			Assert.Equal(77, aPings.Single());

			var all = CommandsCacher.GetDesc<CmdPingDesc>();
			all.LastPingValue = 5;
			Assert.True(mixed.SendAll(all));
			Libraries.WaitFor(() => aPings.Count == 2);

			// The kick is routed to the second TCP server's client. Afterwards a send to the
			// kicked id returns false.
			Assert.True(mixed.Kick(clientIds[1]));
			Libraries.WaitFor(() => bDisconnected);
			Libraries.WaitFor(() => gone.Count == 1);
			Assert.Equal(clientIds[1], gone.Single());
			Assert.False(mixed.Send(clientIds[1], CommandsCacher.GetDesc<CmdPingDesc>()));

			a.DeInit();
			b.DeInit();
			mixed.DeInit();
		}

		[Fact]
		public void ServerPingsAndClientAnswers()
		{
			int port = Libraries.FreePort();
			var server = new TcpServerNetworkConnection();
			server.Init("127.0.0.1", port);
			// A short check delay makes pings come fast enough for the wait below.
			server.ClientPingCheckDelay = 1;
			var answers = new ConcurrentQueue<int>();
			server.EventClientCmdRecieved += (s, id, d) => { if (d is CmdPingAnswerDesc) answers.Enqueue(id); };
			server.Start();
			int pings = 0;
			System.Action<CmdPingDesc> onPing = d => ++pings;
			// The handler's event is static, so it is removed at the end of the test.
			CmdPingHandler.EventExecute += onPing;

			var client = new TcpClientNetworkConnection();
			client.Init("127.0.0.1", port);
			// At least two answers show that pings repeat rather than happening once.
			Libraries.WaitFor(() => answers.Count >= 2);
			Assert.True(pings >= 2);

			CmdPingHandler.EventExecute -= onPing;
			client.DeInit();
			server.DeInit();
		}

		[Fact]
		public void ResolverResolvesLiteralsAndHostNames()
		{
			System.Net.IPAddress literal = null, named = null;
			new IpAddressResolver().ResolveIPAddress("127.0.0.1", ip => literal = ip);
			new IpAddressResolver().ResolveIPAddress("localhost", ip => named = ip);
			Libraries.WaitFor(() => literal != null && named != null);
			Assert.Equal(System.Net.IPAddress.Loopback, literal);
			// localhost may resolve to an IPv4 or an IPv6 loopback address, so only IsLoopback is
			// checked.
			Assert.True(System.Net.IPAddress.IsLoopback(named));

			// A name that DNS cannot resolve frees the resolver for the next resolve.
			var resolver = new IpAddressResolver();
			resolver.ResolveIPAddress("nothing.invalid", ip => { });
			System.Net.IPAddress next = null;
			// While busy, the resolver throws AssertException. WaitFor retries until a new resolve
			// is accepted, which shows the failed lookup released the resolver.
			Libraries.WaitFor(() => { try { resolver.ResolveIPAddress("127.0.0.1", ip => next = ip); return true; } catch (WelmeTix.AssertException) { return false; } });
			Assert.Equal(literal, next);
		}
	}
}
