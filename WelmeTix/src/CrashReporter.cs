/*
 * Keeps a running text log of the warnings and errors the Logger reports, so a subclass can save
 * it to a file when the process is about to die. Init subscribes to the Logger's events through
 * Logger.Instance, so that instance must exist first, and DeInit unsubscribes. Each event appends
 * an entry with type, UTC timestamp, message and stack trace while holding m_sync. Once a subclass
 * sets m_needQuit, later events are ignored, so the log stops growing while it is being saved.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace WelmeTix
{
	public abstract class CrashReporter : SingletonManual<CrashReporter>
	{
		/// <summary>
		/// Size cap in characters; before each new entry, whole lines are cut from the front until
		/// the log is within it.
		/// </summary>
		private const int MaximumLengthLog = 2640000;

		protected readonly object m_sync = new object();

		private readonly StringBuilder m_crashLog = new StringBuilder();

		protected bool m_needQuit = false;


		protected override void Init()
		{
			base.Init();

			Logger.EventError += OnEventError;
			Logger.EventWarning += OnEventWarning;
		}

		protected override void DeInit()
		{
			base.DeInit();

			Logger.EventWarning -= OnEventWarning;
			Logger.EventError -= OnEventError;
		}

		protected void ToStringBuilder(StringBuilder sb, LogType type, string message)
		{
			// Skipping one frame leaves this method out of the trace; true asks for file and line
			// information where available.
			var stackTrace = new StackTrace(1, true);

			while (sb.Length > MaximumLengthLog)
			{
				// Removes everything up to and including the first newline, so one whole line goes
				// per pass.
				sb.Remove(0, sb.ToString().IndexOf("\n", StringComparison.Ordinal) + 1);
			}

			sb
				.Append(type)
				.Append(" at ")
				.AppendLine(DateTime.Now.ToUniversalTime().ToString("o"))
				.AppendLine(message)
				.AppendLine("StackTrace:")
				.AppendLine(stackTrace.ToString())
				.AppendLine(
					"------------------------------------------------------------------------------\r\n");
		}

		protected void WriteLogToFile(string crashPrefixName, string folder = null)
		{
			try
			{
				if (folder == null)
				{
					// Without a folder, the first command-line argument, the program path, becomes
					// the prefix of the file name.
					folder = Environment.GetCommandLineArgs()[0];
				}

				// The UTC timestamp uses dots instead of colons, since colons are not allowed in
				// Windows file names.
				var filePath = folder +
				               crashPrefixName +
				               DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH.mm.ss") +
				               ".txt";
				using (var fileStream = File.OpenWrite(filePath))
				{
					using (var sw = new StreamWriter(fileStream))
					{
						sw.Write(m_crashLog.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				// A failed write is only reported, not rethrown, and the report is compiled out
				// unless DEBUG_LOG_ENABLE is defined.
				Logger.LogError("Failed on saving error log: " + ex);
			}
		}

		private void OnEventError(string error)
		{
			using (DdMonitor.Lock(m_sync))
			{
				if (!m_needQuit)
				{
					// A null message is recorded as the text "null".
					var errorText = error ?? "null";

					ToStringBuilder(m_crashLog, LogType.Error, errorText);
				}
			}
		}

		private void OnEventWarning(string warning)
		{
			using (DdMonitor.Lock(m_sync))
			{
				if (!m_needQuit)
				{
					var warningText = warning ?? "null";

					ToStringBuilder(m_crashLog, LogType.Warning, warningText);
				}
			}
		}

	}
}
