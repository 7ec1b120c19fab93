// Stand-in for the game's servers: the dice black-jack tables on the host. The turn rules follow the
// client's BlackJackRules/BlackJackPlayerInfo (004), since the client applies every throw answer to
// the seat whose turn it counts itself.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveDor;
using TorroRo;
using WelmeTix;

namespace GameServer
{
	public class Seat
	{
		public Table Table;
		public int Index;
		public string Name;
		// Null: the server plays this seat.
		public Player Player;
		public bool IsSat;
		public int Sum;
		public bool IsFinished;
		public int Wins;
		public bool IsBusted { get { return Sum > BlackJack.MaxDiceSum; } }
	}

	public class Table
	{
		public readonly List<Seat> Seats = new List<Seat>();
		public readonly List<Seat> Contenders = new List<Seat>();
		public bool IsStarted;
		public DateTime WaitEnd;
		public DateTime ServerMoveTime;
		public int Turn;
		public bool IsExtraRound;
		public Seat MatchWinner;

		public int PlayerTurn { get { return Turn % Seats.Count; } }
		public bool IsRoundEnd { get { return Turn > 0 && PlayerTurn == 0; } }
		public bool IsFirstRound { get { return Turn < Seats.Count; } }
		public bool IsGameFinished { get { return Seats.Exists(t => t.Wins >= BlackJack.MatchWinsForGame); } }
		// Standing is not allowed in the first round nor in an extra round.
		public bool CanSkip { get { return !IsFirstRound && !IsExtraRound; } }
		public IEnumerable<Seat> Humans { get { return Seats.Where(t => t.Player != null).ToArray(); } }
	}

	public static class BlackJack
	{
		public const int MaxDiceSum = 21;
		public const int MatchWinsForGame = 2;
		// A table starts when full, or with server-played seats after the wait.
		const int TableSize = 2;
		// The server's seats stand from this sum on.
		const int ServerStandSum = 17;
		// Pause between a throw and the server's next throw, so answers don't arrive in one burst.
		static readonly TimeSpan ServerMoveDelay = TimeSpan.FromSeconds(0.5);

		static readonly List<Table> s_tables = new List<Table>();

		public static void Update()
		{
			DateTime now = DateTime.UtcNow;
			foreach (Table table in s_tables.ToArray())
			{
				if (!table.IsStarted)
				{
					if (now < table.WaitEnd)
						continue;
					while (table.Seats.Count < TableSize)
						AddSeat(table, null, "Bot " + table.Seats.Count);
					Start(table);
				}
				else if (now >= table.ServerMoveTime && !table.IsGameFinished && table.Seats[table.PlayerTurn].Player == null)
				{
					Seat seat = table.Seats[table.PlayerTurn];
					Play(table, table.CanSkip && seat.Sum >= ServerStandSum);
				}
			}
		}

		public static void Enter(Player player)
		{
			Table table = s_tables.Find(t => !t.IsStarted && t.Seats.Count < TableSize);
			if (table == null)
			{
				table = new Table { WaitEnd = DateTime.UtcNow.AddSeconds(Program.WaitSeconds) };
				s_tables.Add(table);
			}
			AddSeat(table, player, player.Account.Name);
			if (table.Seats.Count == TableSize)
				Start(table);
			else
				SendEnter(table);
		}

		public static void SitPlaced(Seat seat)
		{
			seat.IsSat = true;
			// Each player gets one answer per seated player: the earlier ones now, the later ones as
			// they sit.
			foreach (Seat other in seat.Table.Seats.Where(t => t.IsSat))
				SendSit(seat.Player, other);
			foreach (Seat other in seat.Table.Humans.Where(t => t != seat && t.IsSat))
				SendSit(other.Player, seat);
		}

		public static void Play(Table table, bool isSkip)
		{
			Seat seat = table.Seats[table.PlayerTurn];
			int first = -1, second = -1;
			if (isSkip)
				seat.IsFinished = true;
			else
			{
				first = RandomUtils.GetRange(1, 6);
				// Two dice to open the match and in extra rounds, one die after that.
				if (table.IsFirstRound || table.IsExtraRound)
					second = RandomUtils.GetRange(1, 6);
				AddToSum(seat, first + Math.Max(second, 0));
			}
			foreach (Seat human in table.Humans)
			{
				var answer = CommandsCacher.GetDesc<CmdThrowBlackJackDicesAnswerDesc>();
				answer.PlayerIndex = seat.Index;
				answer.FirstResult = first;
				answer.SecondResult = second;
				Players.Send(human.Player, answer);
			}

			// The client's order: next turn, pass over finished seats, then a finished match
			// either ends the game or starts the next match.
			SetTurn(table, table.Turn + 1);
			while (!(table.IsRoundEnd && table.MatchWinner != null) && table.Seats[table.PlayerTurn].IsFinished)
				SetTurn(table, table.Turn + 1);
			if (table.MatchWinner != null && !table.IsGameFinished)
				NewMatch(table);
			table.ServerMoveTime = DateTime.UtcNow + ServerMoveDelay;
		}

		public static void Leave(Player player)
		{
			Seat seat = player.Seat;
			if (seat == null)
				return;
			player.Seat = null;
			Table table = seat.Table;
			if (table.IsStarted)
				seat.Player = null;
			else
			{
				table.Seats.Remove(seat);
				for (int i = 0; i < table.Seats.Count; ++i)
					table.Seats[i].Index = i;
				SendEnter(table);
			}
			if (!table.Humans.Any())
				s_tables.Remove(table);
		}

		static void AddSeat(Table table, Player player, string name)
		{
			var seat = new Seat { Table = table, Index = table.Seats.Count, Name = name, Player = player, IsSat = player == null };
			table.Seats.Add(seat);
			if (player != null)
				player.Seat = seat;
		}

		static void Start(Table table)
		{
			table.IsStarted = true;
			NewMatch(table);
			table.ServerMoveTime = DateTime.UtcNow + ServerMoveDelay;
			SendEnter(table);
		}

		static void SendEnter(Table table)
		{
			foreach (Seat seat in table.Humans)
			{
				var answer = CommandsCacher.GetDesc<CmdEnterBlackJackGameAnswerDesc>();
				answer.IsStarted = table.IsStarted;
				answer.PlayerIndex = seat.Index;
				answer.Partners.AddRange(table.Seats.Select(t => t.Name));
				Players.Send(seat.Player, answer);
			}
		}

		static void SendSit(Player to, Seat seat)
		{
			var answer = CommandsCacher.GetDesc<CmdBlackJackSitPlacedAnswerDesc>();
			answer.SitPlayerIndex = seat.Index;
			Players.Send(to, answer);
		}

		static void NewMatch(Table table)
		{
			foreach (Seat seat in table.Seats)
			{
				seat.Sum = 0;
				seat.IsFinished = false;
			}
			table.Turn = 0;
			table.MatchWinner = null;
			table.IsExtraRound = false;
			table.Contenders.Clear();
		}

		static void AddToSum(Seat seat, int value)
		{
			seat.Sum += value;
			if (seat.Sum >= MaxDiceSum)
				seat.IsFinished = true;
		}

		static void SetTurn(Table table, int turn)
		{
			table.Turn = turn;
			if (table.IsRoundEnd && table.MatchWinner == null)
				OnRoundEnded(table);
		}

		// When every seat is out, the best sum not over 21 wins (all over: all play an extra round);
		// a tie plays extra rounds of one throw among the tied seats.
		static void OnRoundEnded(Table table)
		{
			List<Seat> contenders = table.Contenders;
			if (!table.IsExtraRound)
			{
				if (!table.Seats.TrueForAll(t => t.IsFinished))
					return;
				contenders.Clear();
				contenders.AddRange(table.Seats);
				if (contenders.Exists(t => !t.IsBusted))
					contenders.RemoveAll(t => t.IsBusted);
			}
			int best = contenders.Exists(t => !t.IsBusted) ? contenders.Max(t => t.Sum) : 0;
			contenders.RemoveAll(t => t.Sum < best);
			if (contenders.Count == 1)
			{
				table.MatchWinner = contenders[0];
				table.IsExtraRound = false;
				table.MatchWinner.Wins++;
				return;
			}
			table.IsExtraRound = true;
			foreach (Seat seat in contenders)
			{
				seat.Sum = 0;
				seat.IsFinished = false;
			}
		}
	}

	[CmdHandler(typeof(CmdEnterBlackJackGameDesc))]
	public class EnterBlackJackGameHandler : PlayerHandler<CmdEnterBlackJackGameDesc>
	{
		protected override void Run(Player player)
		{
			if (player.Seat != null)
				Players.Refuse(player.ClientId, DisconnectReason.AlreadyPlayingThisGame);
			else if (player.Love != null)
				Players.Refuse(player.ClientId, DisconnectReason.AlreadyPlayingOtherGame);
			else
				BlackJack.Enter(player);
		}
	}

	[CmdHandler(typeof(CmdBlackJackSitPlacedDesc))]
	public class BlackJackSitPlacedHandler : PlayerHandler<CmdBlackJackSitPlacedDesc>
	{
		protected override void Run(Player player)
		{
			if (player.Seat == null)
				Players.Refuse(player.ClientId, DisconnectReason.NotPlayingThisGame);
			else if (!player.Seat.Table.IsStarted || player.Seat.IsSat)
				Players.Refuse(player.ClientId, DisconnectReason.OutOfSyncWithServer);
			else
				BlackJack.SitPlaced(player.Seat);
		}
	}

	[CmdHandler(typeof(CmdThrowBlackJackDicesDesc))]
	public class ThrowBlackJackDicesHandler : PlayerHandler<CmdThrowBlackJackDicesDesc>
	{
		protected override void Run(Player player)
		{
			Seat seat = player.Seat;
			if (seat == null)
				Players.Refuse(player.ClientId, DisconnectReason.NotPlayingThisGame);
			else if (!seat.Table.IsStarted || seat.Table.IsGameFinished || seat.Table.PlayerTurn != seat.Index
				|| (Desc.IsSkip && !seat.Table.CanSkip))
				Players.Refuse(player.ClientId, DisconnectReason.OutOfSyncWithServer);
			else
				BlackJack.Play(seat.Table, Desc.IsSkip);
		}
	}

	[CmdHandler(typeof(CmdLeaveBlackJackGameDesc))]
	public class LeaveBlackJackGameHandler : PlayerHandler<CmdLeaveBlackJackGameDesc>
	{
		protected override void Run(Player player)
		{
			if (player.Seat == null)
				Players.Refuse(player.ClientId, DisconnectReason.NotPlayingThisGame);
			else
				BlackJack.Leave(player);
		}
	}
}
