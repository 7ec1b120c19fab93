/*
 * Defines the platform hook for pinging. A singleton PingResolver creates IPing objects, and Ping
 * wraps one obtained from PingResolver.Instance, relaying its completion as a PingResult with
 * either a round-trip value or a non-empty error.
 */
namespace TorroRo {
	using System;
	using System.Net;
	using WelmeTix;

	public abstract class PingResolver : WelmeTix.SingletonManual<PingResolver>{

		public abstract IPing CreatePing();
	}

	public struct PingResult {

		public PingResult(long pingResult): this() {
			PingValue = pingResult;
			// Error is empty, not null, on success, so callers tell the cases apart with
			// string.IsNullOrEmpty.
			Error = string.Empty;
		}

		public PingResult(string error): this() {
			Assert.TestStrong(string.IsNullOrEmpty(error) == false, "Try create ping result but no error provided");
			PingValue = 0;
			Error = error;
		}

		public string Error {
			get;
			private set;
		}

		public long PingValue {
			get;
			private set;
		}

	}

	public interface IPing {
		Action<PingResult> EventCompleted {
			get;
			set;
		}
		
		void SendAsync(IPAddress ipAddress);
		void SendAsync(IPAddress ipAddress, int timeout);

		void Dispose();
	}

	public class Ping {
		public Action<PingResult> EventCompleted {
			get;
			set;
		}

		IPing m_ping = null;

		public Ping() {
			// PingResolver.Instance must be set before any Ping is constructed.
			m_ping = PingResolver.Instance.CreatePing();
			m_ping.EventCompleted += OnPingCompleted;
		}

		public void SendAsync(IPAddress ipAddress) {
			m_ping.SendAsync(ipAddress);
		}

		public void SendAsync(IPAddress ipAddress, int timeout) {
			m_ping.SendAsync(ipAddress, timeout);
		}

		public void Dispose() {
			m_ping.Dispose();
		}

		void OnPingCompleted(PingResult pingResult) {
			if(EventCompleted != null)
				EventCompleted(pingResult);
		}
	}
}
