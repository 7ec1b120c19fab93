/*
 * Random helpers that share one Random, locking it on every use because Random is not thread-safe.
 */
using System;
using System.Text;

namespace WelmeTix
{
	public static class RandomUtils
	{
		private const string AllowedStringSymbols = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

		private static readonly Random s_random = new Random();
		private static readonly StringBuilder s_stringBuilder = new StringBuilder();

		/// <summary>
		/// Both bounds are inclusive and may come in either order, e.g. GetRange(5, 2) calls
		/// Next(2, 6) and yields 2 to 5.
		/// </summary>
		public static int GetRange(int firstValue, int secondValue)
		{
			if (firstValue == secondValue)
			{
				return firstValue;
			}

			lock (s_random)
			{
				if (firstValue < secondValue)
				{
					return s_random.Next(firstValue, secondValue + 1);
				}

				return s_random.Next(secondValue, firstValue + 1);
			}
		}

        // [inclusive min, exclusive max)
        public static int GetRangeEx(int minValue, int maxValue)
        {
            lock (s_random)
            {
                return s_random.Next(minValue, maxValue);
            }
        }

		/// <summary>
		/// Takes 64 random bits modulo the distance between the bounds, so the larger bound is
		/// excluded, e.g. GetRange(10L, 13L) yields 10, 11 or 12.
		/// </summary>
		public static long GetRange(long firstValue, long secondValue)
		{
			if (firstValue == secondValue)
			{
				return firstValue;
			}

			var longBuffer = new byte[8];
			lock (s_random)
			{
				s_random.NextBytes(longBuffer);
			}
			var longData = BitConverter.ToUInt64(longBuffer, 0);

			var min = Math.Min(firstValue, secondValue);
			// Unchecked so that even the widest span, long.MinValue to long.MaxValue, fits in a
			// ulong.
			var range = unchecked((ulong) (Math.Max(firstValue, secondValue) - min));

			return unchecked(min + (long) (longData % range));
		}

		public static string GetRandomString(int minValue, int maxValue)
		{
			// The length is drawn with both bounds inclusive.
			var length = GetRange(minValue, maxValue);
			return GetRandomString(length);
		}

		public static string GetRandomString(int length)
		{
			// The builder is shared, so it is locked as well; the builder lock is always taken
			// before the Random lock.
			lock (s_stringBuilder)
			lock (s_random)
			{
				s_stringBuilder.Length = 0;

				for (var i = 0; i < length; ++i)
				{
					s_stringBuilder.Append(AllowedStringSymbols[s_random.Next(AllowedStringSymbols.Length)]);
				}

				return s_stringBuilder.ToString();
			}
		}
	}
}
