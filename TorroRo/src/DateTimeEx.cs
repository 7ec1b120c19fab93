/*
 * Gives a UTC clock whose value is the UtcNow captured at type initialization plus a running
 * Stopwatch's elapsed time, so readings advance monotonically.
 */
using System.Diagnostics;

namespace TorroRo {
	using System;

	public static class DateTimeEx {
		private static readonly DateTime m_utcStartTime;
		private static readonly Stopwatch m_stopwatch;
		
		static DateTimeEx() {
			m_utcStartTime = DateTime.UtcNow;
			m_stopwatch = new Stopwatch();
			m_stopwatch.Start();
		}		

		public static DateTime UtcNow {
			get {
				return m_utcStartTime.Add(m_stopwatch.Elapsed);
			}
		}
	}
}
