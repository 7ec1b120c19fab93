// Stand-in for the game's servers: accounts and login on the master server, sessions on the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using GalveDor;
using TorroRo;
using WelmeTix;

namespace GameServer
{
	public class Account
	{
		public int Id { get; set; }
		public string Name { get; set; }
		// hex(SHA-256(UTF-8 password)), the value the client sends as PassHash.
		public string PassHash { get; set; }
	}

	public static class Accounts
	{
		const string FileName = "accounts.json";
		static List<Account> s_accounts;
		// Tokens issued by the last successful login of each player; the host checks them.
		static readonly Dictionary<int, long> s_tokens = new Dictionary<int, long>();

		public static void Load()
		{
			s_accounts = Program.ReadJson<List<Account>>(FileName);
		}

		public static Account Register(out string password)
		{
			string name;
			do
			{
				name = "player_" + RandomUtils.GetRandomString(8);
			} while (Find(name) != null);
			password = RandomUtils.GetRandomString(16);
			var account = new Account
			{
				Id = s_accounts.Count == 0 ? 1 : s_accounts.Max(t => t.Id) + 1,
				Name = name,
				PassHash = Crypter.GetHash(Encoding.UTF8.GetBytes(password)).ToHexString(),
			};
			s_accounts.Add(account);
			Program.WriteJson(FileName, s_accounts);
			return account;
		}

		public static Account Find(string name)
		{
			return s_accounts.Find(t => t.Name == name);
		}

		public static Account Find(int id)
		{
			return s_accounts.Find(t => t.Id == id);
		}

		public static long IssueToken(int playerId)
		{
			long token = RandomUtils.GetRange(1L, long.MaxValue);
			s_tokens[playerId] = token;
			return token;
		}

		public static bool CheckToken(int playerId, long token)
		{
			long issued;
			return s_tokens.TryGetValue(playerId, out issued) && issued == token;
		}

		// Players alternate: odd ids are male, even ids female.
		public static DogSex SexOf(int playerId)
		{
			return playerId % 2 == 1 ? DogSex.Male : DogSex.Female;
		}
	}

	public class Player
	{
		public int ClientId;
		public Account Account;
		public DogSex Sex;
		public LoveState Love;
		public Seat Seat;
	}

	public static class Players
	{
		static readonly Dictionary<int, Player> s_players = new Dictionary<int, Player>();

		public static Player Get(int clientId)
		{
			Player player;
			s_players.TryGetValue(clientId, out player);
			return player;
		}

		public static void Add(Player player)
		{
			s_players[player.ClientId] = player;
		}

		public static void OnDisconnected(int clientId)
		{
			lock (Program.Sync)
			{
				Player player = Get(clientId);
				if (player == null)
					return;
				s_players.Remove(clientId);
				LoveGame.Leave(player);
				BlackJack.Leave(player);
			}
		}

		public static void Send(Player player, CmdDesc desc)
		{
			Program.Server.Send(player.ClientId, desc);
		}

		public static void Refuse(int clientId, DisconnectReason reason)
		{
			Logger.LogWarning("GameServer: client " + clientId + " refused: " + reason);
			var desc = CommandsCacher.GetDesc<CmdDisconnectDesc>();
			desc.Reason = reason;
			Program.Server.Send(clientId, desc);
		}
	}

	/// <summary>
	/// A host request from a player who connected to the host; other clients are refused.
	/// </summary>
	public abstract class PlayerHandler<T> : CmdHandler<T> where T : CmdDesc
	{
		public sealed override void Execute()
		{
			int clientId = ClientId;
			lock (Program.Sync)
			{
				Player player = Players.Get(clientId);
				if (player == null)
					Players.Refuse(clientId, DisconnectReason.NoSessionForClient);
				else
					Run(player);
			}
		}

		protected abstract void Run(Player player);
	}

	[CmdHandler(typeof(CmdRegisterAccountDesc))]
	public class RegisterAccountHandler : CmdHandler<CmdRegisterAccountDesc>
	{
		public override void Execute()
		{
			var answer = CommandsCacher.GetDesc<CmdRegisterAccountAnswerDesc>();
			lock (Program.Sync)
			{
				string password;
				answer.UserName = Accounts.Register(out password).Name;
				answer.Password = password;
			}
			SendBack(answer);
		}
	}

	[CmdHandler(typeof(CmdAuthAccountDesc))]
	public class AuthAccountHandler : CmdHandler<CmdAuthAccountDesc>
	{
		public override void Execute()
		{
			// Pooled descs keep their last values, so every field is set.
			var answer = CommandsCacher.GetDesc<CmdAuthAccountAnswerDesc>();
			answer.PlayerId = 0;
			answer.AuthToken = 0;
			answer.HostAddress = IPAddress.None;
			answer.HostPort = 0;
			lock (Program.Sync)
			{
				Account account = Accounts.Find(Desc.UserName);
				if (account != null && string.Equals(account.PassHash, Desc.PassHash, StringComparison.OrdinalIgnoreCase))
				{
					answer.PlayerId = account.Id;
					answer.AuthToken = Accounts.IssueToken(account.Id);
					answer.HostAddress = Program.Address;
					answer.HostPort = Program.HostPort;
				}
			}
			SendBack(answer);
		}
	}

	[CmdHandler(typeof(CmdConnectClientToHostDesc))]
	public class ConnectClientToHostHandler : CmdHandler<CmdConnectClientToHostDesc>
	{
		public override void Execute()
		{
			int clientId = ClientId;
			lock (Program.Sync)
			{
				var answer = CommandsCacher.GetDesc<CmdConnectClientToHostAnswerDesc>();
				Account account = Accounts.Find(Desc.PlayerId);
				answer.CanConnect = account != null && Accounts.CheckToken(Desc.PlayerId, Desc.ClientToken);
				answer.Sex = answer.CanConnect ? Accounts.SexOf(account.Id) : DogSex.Male;
				if (answer.CanConnect)
				{
					if (Players.Get(clientId) == null)
						Players.Add(new Player { ClientId = clientId, Account = account, Sex = answer.Sex });
				}
				Program.Server.Send(clientId, answer);
				if (!answer.CanConnect)
					Players.Refuse(clientId, DisconnectReason.Forbidden);
			}
		}
	}
}
