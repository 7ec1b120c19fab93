/*
 * Maps ISO currency codes to display symbols through a fixed table that is matched
 * case-sensitively.
 */
using System.Collections.Generic;

namespace WelmeTix
{
	public static class CurrencyUtils
	{
		private static readonly Dictionary<string, string> s_symbols = new Dictionary<string, string>
		{
			{ "USD", "$" }, { "EUR", "€" }, { "GBP", "£" }, { "JPY", "¥" }, { "CNY", "¥" },
			{ "RUB", "₽" }, { "KRW", "₩" }, { "INR", "₹" }, { "BRL", "R$" }, { "UAH", "₴" },
		};

		/// <summary>
		/// An unknown code is returned as it is.
		/// </summary>
		public static string GetCurrencySymbol(string isoCode)
		{
			string symbol;
			// A null code comes back as null, and a lowercase code such as "usd" is not found, so
			// it is returned unchanged.
			return isoCode != null && s_symbols.TryGetValue(isoCode, out symbol) ? symbol : isoCode;
		}
	}
}
