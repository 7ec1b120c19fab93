using System;
using System.Collections.Generic;

/// <summary>
/// Dice twenty-one. Seats throw in turn, one or two dice, adding to their sum; a seat is out when
/// it stands (skip, not allowed in the first round), reaches 21 or goes over. When every seat is
/// out the highest sum not over 21 wins the match; seats tied for it (or all seats, if all went
/// over) play extra rounds of one throw each until one throw is highest. The first seat to win
/// MatchWinsForGame matches wins the game.
/// </summary>
public class BlackJackRules
{
	public const int MaxDiceSum = 21;
	public const int MatchWinsForGame = 2;

	private readonly List<BlackJackPlayerInfo> m_players;
	private readonly List<BlackJackPlayerInfo> m_contenders = new List<BlackJackPlayerInfo>();
	private int m_turn;
	private BlackJackPlayerInfo m_matchWinner;

	public BlackJackRules(List<BlackJackPlayerInfo> players)
	{
		m_players = players;
	}

	/// <summary>
	/// Throws (and passed turns) since the match started; a round ends after every seat had a turn.
	/// </summary>
	public int Turn
	{
		get { return m_turn; }
		set
		{
			m_turn = value;
			if (IsRoundEnd && m_matchWinner == null)
			{
				OnRoundEnded();
			}
		}
	}

	public int PlayerTurn
	{
		get { return m_turn % m_players.Count; }
	}

	public bool IsRoundEnd
	{
		get { return m_turn > 0 && PlayerTurn == 0; }
	}

	public bool IsFirstRound
	{
		get { return m_turn < m_players.Count; }
	}

	public bool IsExtraRound { get; private set; }

	public bool IsMatchFinished
	{
		get { return m_matchWinner != null; }
	}

	public bool IsRoundEndAndMatchFinished
	{
		get { return IsRoundEnd && IsMatchFinished; }
	}

	public bool IsGameFinished
	{
		get { return GameWinner != null; }
	}

	public BlackJackPlayerInfo GameWinner
	{
		get { return m_players.Find(t => t.WinCount >= MatchWinsForGame); }
	}

	/// <summary>
	/// New match; the players' sums are reset by the caller.
	/// </summary>
	public void Reset()
	{
		m_turn = 0;
		m_matchWinner = null;
		IsExtraRound = false;
		m_contenders.Clear();
	}

	private void OnRoundEnded()
	{
		if (IsExtraRound)
		{
			// Every contender threw once; the highest throw stays in.
			KeepBest(m_contenders, false);
		}
		else
		{
			if (!m_players.TrueForAll(t => t.IsFinished))
			{
				return;
			}

			m_contenders.Clear();
			m_contenders.AddRange(m_players);
			KeepBest(m_contenders, true);
		}

		if (m_contenders.Count == 1)
		{
			m_matchWinner = m_contenders[0];
			IsExtraRound = false;
			m_matchWinner.AddWin();
			return;
		}

		// Tie: only the contenders throw in the next round, the others stay out.
		IsExtraRound = true;
		m_contenders.ForEach(t => t.ResetGame());
	}

	private static void KeepBest(List<BlackJackPlayerInfo> players, bool isOverSumOut)
	{
		if (isOverSumOut)
		{
			// Seats over 21 are out, unless all are: then all of them play the extra round.
			if (!players.Exists(t => !t.IsBusted))
			{
				return;
			}

			players.RemoveAll(t => t.IsBusted);
		}

		int best = 0;
		players.ForEach(t => best = Math.Max(best, t.CurrentDiceSum));
		players.RemoveAll(t => t.CurrentDiceSum < best);
	}
}
