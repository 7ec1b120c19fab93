/*
 * Connects CrashReporter to the .NET runtime: on an unhandled exception in the app domain it logs
 * the exception as an error, stops collecting, writes the log to a "_crash_report_" file and exits
 * with code 1.
 */
using System;

namespace WelmeTix
{
	public class NetCrashReporter : CrashReporter
	{
		public NetCrashReporter(Logger logger)
		{
			Assert.TestStrong(logger != null, "Logger is null");
		}

		protected override void Init()
		{
			base.Init();

			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		protected override void DeInit()
		{
			base.DeInit();

			AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
		}

		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			using (DdMonitor.Lock(m_sync))
			{
				if (!m_needQuit)
				{
					var message = "AppDomain.CurrentDomain.UnhandledException ---> " + e.ExceptionObject +
					              Environment.NewLine + "   --- End of UnhandledException stack trace ---";

					Logger.LogError(message);

					// Set before the file write, so errors logged during the write are not added
					// to the log being saved.
					m_needQuit = true;

					WriteLogToFile("_crash_report_");

					Environment.Exit(1);
				}
			}
		}
	}
}
