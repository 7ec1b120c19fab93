/*
 * Checks conditions at run time: the TestStrong overloads throw an AssertException when the
 * condition is false, while Test only logs the failure.
 */
using System;

namespace WelmeTix
{
	public class AssertException : Exception
	{
		public AssertException(string message) : base(message)
		{
		}
	}

	public static class Assert
	{
		public static void TestStrong(bool condition, string message)
		{
			if (!condition)
				Throw(message);
		}

		public static void TestStrong(Func<bool> condition, string message)
		{
			if (!condition())
				Throw(message);
		}

		/// <summary>
		/// The message delegate runs only when the check fails, so a costly message is built only
		/// then.
		/// </summary>
		public static void TestStrong(bool condition, Func<string> message)
		{
			if (!condition)
				Throw(message());
		}

		/// <summary>
		/// A soft check: the failure is logged and the caller goes on.
		/// </summary>
		public static void Test(bool condition, string message)
		{
			// With no Logger instance, a failed soft check passes silently.
			if (!condition && Logger.Instance != null)
				Logger.LogError("Assert: " + message);
		}

		public static void Throw(string message)
		{
			throw new AssertException(message);
		}
	}
}
