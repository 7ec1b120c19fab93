/*
 * Writes each message to the console, coloring warnings dark yellow and errors dark red, then
 * restoring the default color.
 */
using System;

namespace WelmeTix
{
	public class ConsoleLogger : Logger
	{
		protected override void LogMsg(string message)
		{
			Console.WriteLine(message);
		}

		protected override void LogWarningMsg(string message)
		{
			Console.ForegroundColor = ConsoleColor.DarkYellow;
			Console.WriteLine(message);
			Console.ResetColor();
		}

		protected override void LogErrorMsg(string message)
		{
			Console.ForegroundColor = ConsoleColor.DarkRed;
			Console.WriteLine(message);
			Console.ResetColor();
		}
	}
}
