/*
 * Integer power by repeated multiplication, e.g. Pow(3, 4) = 3·3·3·3 = 81, and Pow(x, 0) = 1.
 */
namespace WelmeTix
{
	public static class Mathi
	{
		public static int Pow(int x, int y)
		{
			if (y == 0)
			{
				return 1;
			}

			var result = x;

			for (var i = 1; i < y; ++i)
			{
				result *= x;
			}

			return result;
		}
	}
}
