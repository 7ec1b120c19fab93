using System;
using System.Collections.Generic;

namespace WelmeTix
{
	public class EquiprobableRandom
	{
		private readonly Random m_random = new Random();

		/// <summary>
		/// Picks an index with weight 1 / (count + 1): smaller counts are more likely, equal counts
		/// are equally likely.
		/// </summary>
		public int PickEquiprobableReverseRandom(List<int> counts)
		{
			double total = 0;
			foreach (var count in counts)
			{
				total += Weight(count);
			}

			double pick = m_random.NextDouble() * total;
			for (int i = 0; i < counts.Count; i++)
			{
				pick -= Weight(counts[i]);
				if (pick < 0)
				{
					return i;
				}
			}

			return counts.Count - 1;
		}

		private static double Weight(int count)
		{
			return 1.0 / (Math.Max(count, 0) + 1);
		}
	}
}
