/*
 * Gives the opposite dog sex; any value other than Male gives Male.
 */
namespace WelmeTix
{
	public static class DogSexExtentions
	{
		public static DogSex ToOpposite(this DogSex sex)
		{
			return sex == DogSex.Male ? DogSex.Female : DogSex.Male;
		}
	}
}
