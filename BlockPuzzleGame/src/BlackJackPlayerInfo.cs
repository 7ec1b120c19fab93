using System;

/// <summary>
/// Score of one seat in the dice twenty-one: the running dice sum of the current match and the
/// number of matches won.
/// </summary>
public class BlackJackPlayerInfo
{
	public event Action<int> EventDiceThrew;
	public event Action<int, int> EventDicesThrew;
	public event Action<int> EventWinCountChanged;

	public int CurrentDiceSum { get; private set; }

	/// <summary>
	/// Out of the current match: stood (skipped), reached BlackJackRules.MaxDiceSum or went over it.
	/// </summary>
	public bool IsFinished { get; private set; }

	public int WinCount { get; private set; }

	public bool IsBusted
	{
		get { return CurrentDiceSum > BlackJackRules.MaxDiceSum; }
	}

	public void AddDiceValue(int value)
	{
		AddToSum(value);
		EventDiceThrew.SafeInvoke(value);
	}

	public void AddDicesValue(int firstValue, int secondValue)
	{
		AddToSum(firstValue + secondValue);
		EventDicesThrew.SafeInvoke(firstValue, secondValue);
	}

	public void SkipDiceValue()
	{
		IsFinished = true;
	}

	/// <summary>
	/// New match: the sum is cleared, the win count stays.
	/// </summary>
	public void ResetGame()
	{
		CurrentDiceSum = 0;
		IsFinished = false;
	}

	public void AddWin()
	{
		WinCount++;
		EventWinCountChanged.SafeInvoke(WinCount);
	}

	private void AddToSum(int value)
	{
		CurrentDiceSum += value;
		if (CurrentDiceSum >= BlackJackRules.MaxDiceSum)
		{
			IsFinished = true;
		}
	}
}
