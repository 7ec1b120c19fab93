// Stand-in for the game's servers: the love game on the host (pairing, preferences, presents).
using System;
using System.Collections.Generic;
using System.Linq;
using GalveDor;
using TorroRo;
using WelmeTix;

namespace GameServer
{
	public class LoveState
	{
		public Player Player;
		public List<int> Screens;
		public DateTime WaitEnd;
		public bool IsMatched;
		// Null once matched means the server plays the partner.
		public LoveState Partner;
		public List<int> Preferences;
		public bool IsAnswered;
	}

	public static class LoveGame
	{
		// Players who entered and have no partner yet.
		static readonly List<LoveState> s_waiting = new List<LoveState>();

		public static void Update()
		{
			foreach (LoveState state in s_waiting.Where(t => DateTime.UtcNow >= t.WaitEnd).ToArray())
			{
				s_waiting.Remove(state);
				Match(state, null);
			}
		}

		public static void Enter(Player player, List<int> screens)
		{
			var state = new LoveState { Player = player, Screens = screens.ToList() };
			player.Love = state;
			LoveState partner = s_waiting.Find(t => t.Player.Sex != player.Sex);
			if (partner != null)
			{
				s_waiting.Remove(partner);
				Match(partner, state);
				return;
			}
			state.WaitEnd = DateTime.UtcNow.AddSeconds(Program.WaitSeconds);
			s_waiting.Add(state);
		}

		public static int Waiters(DogSex sex)
		{
			return s_waiting.Count(t => t.Player.Sex == sex);
		}

		public static void Choose(LoveState state, List<int> preferences)
		{
			state.Preferences = preferences.ToList();
			if (state.Partner == null)
				AnswerFromServer(state);
			else if (state.Partner.Preferences != null)
			{
				Answer(state, state.Partner.Preferences);
				Answer(state.Partner, state.Preferences);
			}
		}

		public static void PresentBought(LoveState state)
		{
			if (state.Partner != null)
				Players.Send(state.Partner.Player, CommandsCacher.GetDesc<CmdLoveGamePresentBoughtAnswerDesc>());
		}

		public static void Leave(Player player)
		{
			LoveState state = player.Love;
			if (state == null)
				return;
			player.Love = null;
			s_waiting.Remove(state);
			LoveState partner = state.Partner;
			if (partner == null)
				return;
			// The server plays the one who left; a partner already waiting for choices gets them now.
			partner.Partner = null;
			if (partner.Preferences != null && !partner.IsAnswered)
				AnswerFromServer(partner);
		}

		// Both play the screens of the one who entered first.
		static void Match(LoveState first, LoveState second)
		{
			first.IsMatched = true;
			first.Partner = second;
			SendScreens(first, first.Screens);
			if (second == null)
				return;
			second.IsMatched = true;
			second.Partner = first;
			SendScreens(second, first.Screens);
		}

		static void SendScreens(LoveState state, List<int> screens)
		{
			var answer = CommandsCacher.GetDesc<CmdEnterLoveGameAnswerDesc>();
			answer.PlayingScreens.AddRange(screens);
			Players.Send(state.Player, answer);
		}

		// Choices are 1 to 4, one per screen (PreferenceScreen).
		static void AnswerFromServer(LoveState state)
		{
			Answer(state, state.Preferences.Select(t => RandomUtils.GetRange(1, 4)).ToList());
		}

		static void Answer(LoveState state, List<int> otherPreferences)
		{
			state.IsAnswered = true;
			var answer = CommandsCacher.GetDesc<CmdChooseLovePreferencesAnswerDesc>();
			answer.OtherPreferences.AddRange(otherPreferences);
			Players.Send(state.Player, answer);
		}
	}

	[CmdHandler(typeof(CmdEnterLoveGameDesc))]
	public class EnterLoveGameHandler : PlayerHandler<CmdEnterLoveGameDesc>
	{
		protected override void Run(Player player)
		{
			if (player.Love != null)
				Players.Refuse(player.ClientId, DisconnectReason.AlreadyPlayingThisGame);
			else if (player.Seat != null)
				Players.Refuse(player.ClientId, DisconnectReason.AlreadyPlayingOtherGame);
			else
				LoveGame.Enter(player, Desc.RandomScreens);
		}
	}

	[CmdHandler(typeof(CmdGetLoveGameWaitersDesc))]
	public class GetLoveGameWaitersHandler : PlayerHandler<CmdGetLoveGameWaitersDesc>
	{
		protected override void Run(Player player)
		{
			var answer = CommandsCacher.GetDesc<CmdGetLoveGameWaitersAnswerDesc>();
			answer.Count = LoveGame.Waiters(Desc.Sex);
			Players.Send(player, answer);
		}
	}

	[CmdHandler(typeof(CmdChooseLovePreferencesDesc))]
	public class ChooseLovePreferencesHandler : PlayerHandler<CmdChooseLovePreferencesDesc>
	{
		protected override void Run(Player player)
		{
			if (player.Love == null)
				Players.Refuse(player.ClientId, DisconnectReason.NotPlayingThisGame);
			else if (!player.Love.IsMatched || player.Love.Preferences != null)
				Players.Refuse(player.ClientId, DisconnectReason.OutOfSyncWithServer);
			else
				LoveGame.Choose(player.Love, Desc.Preferences);
		}
	}

	[CmdHandler(typeof(CmdLoveGamePresentBoughtDesc))]
	public class LoveGamePresentBoughtHandler : PlayerHandler<CmdLoveGamePresentBoughtDesc>
	{
		protected override void Run(Player player)
		{
			if (player.Love == null)
				Players.Refuse(player.ClientId, DisconnectReason.NotPlayingThisGame);
			else if (!player.Love.IsMatched)
				Players.Refuse(player.ClientId, DisconnectReason.OutOfSyncWithServer);
			else
				LoveGame.PresentBought(player.Love);
		}
	}

	[CmdHandler(typeof(CmdLeaveLoveGameDesc))]
	public class LeaveLoveGameHandler : PlayerHandler<CmdLeaveLoveGameDesc>
	{
		protected override void Run(Player player)
		{
			if (player.Love == null)
				Players.Refuse(player.ClientId, DisconnectReason.NotPlayingThisGame);
			else
				LoveGame.Leave(player);
		}
	}
}
