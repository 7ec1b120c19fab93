/*
 * Static front end that forwards timestamped messages to the single Logger instance, whose
 * subclass decides where output goes. Warnings and errors also raise EventLogWarning or
 * EventLogError with the message without its timestamp, which is how CrashReporter collects them.
 * Each public Log method carries Conditional("DEBUG_LOG_ENABLE"), so calls to them are removed at
 * compile time unless the calling code defines that symbol.
 */
using System;
using System.Diagnostics;

namespace WelmeTix
{
	public abstract class Logger : SingletonManual<Logger>
	{
		public Action<string> EventLogError;
		public Action<string> EventLogWarning;

		/// <summary>
		/// The static accessors read and write Instance, so subscribing before the Logger instance
		/// exists does not work.
		/// </summary>
		public static Action<string> EventError
		{
			get { return Instance.EventLogError; }
			set { Instance.EventLogError = value; }
		}

		public static Action<string> EventWarning
		{
			get { return Instance.EventLogWarning; }
			set { Instance.EventLogWarning = value; }
		}

		[DebuggerStepThrough]
		[Conditional("DEBUG_LOG_ENABLE")]
		public static void Log(string msg)
		{
			var strTime = DateTime.UtcNow.ToString("o");

			Instance.LogMsg(strTime + " " + msg);
		}

		[DebuggerStepThrough]
		[Conditional("DEBUG_LOG_ENABLE")]
		public static void Log(string format, params object[] pars)
		{
			// string.Format throws FormatException when the format names more arguments than pars
			// holds.
			Log(string.Format(format, pars));
		}

		[DebuggerStepThrough]
		[Conditional("DEBUG_LOG_ENABLE")]
		public static void LogWarning(string msg)
		{
			var strTime = DateTime.UtcNow.ToString("o");

			Instance.LogWarningMsg(strTime + " " + msg);

			// Raised after the message is written, so subscribers run after the output.
			Instance.EventLogWarning?.Invoke(msg);
		}

		[DebuggerStepThrough]
		[Conditional("DEBUG_LOG_ENABLE")]
		public static void LogWarning(string format, params object[] pars)
		{
			LogWarning(string.Format(format, pars));
		}

		[DebuggerStepThrough]
		[Conditional("DEBUG_LOG_ENABLE")]
		public static void LogError(string msg)
		{
			var strTime = DateTime.UtcNow.ToString("o");

			Instance.LogErrorMsg(strTime + " " + msg);

			Instance.EventLogError?.Invoke(msg);
		}

		[DebuggerStepThrough]
		[Conditional("DEBUG_LOG_ENABLE")]
		public static void LogError(string format, params object[] pars)
		{
			LogError(string.Format(format, pars));
		}

		protected abstract void LogMsg(string message);

		protected abstract void LogWarningMsg(string message);

		protected abstract void LogErrorMsg(string message);
	}
}
