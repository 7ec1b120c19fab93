/*
 * Supplies the PingResolver implementation backed by System.Net.NetworkInformation.Ping. NetPing
 * forwards SendAsync to that object and turns each PingCompleted event into a PingResult holding
 * either a round-trip time or an error text.
 */
using System.Net.NetworkInformation;

namespace TorroRo {
	using System.Net;
	using WelmeTix;

	public class NetPingResolver: PingResolver {
		public override IPing CreatePing() {
			return new NetPing();
		}
		
		public class NetPing: IPing {
			public System.Action<PingResult> EventCompleted {
				get;
				set;
			}

			System.Net.NetworkInformation.Ping m_ping = new System.Net.NetworkInformation.Ping();
			
			public NetPing() {
				m_ping.PingCompleted += OnPingCompleted;
			}

			public void SendAsync(IPAddress ipAddress) {
				m_ping.SendAsync(ipAddress, null);
			}

			public void SendAsync(IPAddress ipAddress, int timeout) {
				m_ping.SendAsync(ipAddress, timeout, null);
			}

			public void Dispose() {
				m_ping.Dispose();
			}

			/// <summary>
			/// An exception, a missing reply or any non-Success status becomes an error result, so
			/// a round-trip value is reported only for a successful reply.
			/// </summary>
			private void OnPingCompleted(object sender, PingCompletedEventArgs args) {
				PingResult pingResult = new PingResult();
				if (args.Error != null) {
					pingResult = new PingResult(args.Error.ToString());
				} else if (args.Reply == null) {
					pingResult = new PingResult("Ping has no result");
				} else if (args.Reply.Status != IPStatus.Success) {
					pingResult = new PingResult("Error while pinging. Status " + args.Reply.Status);
				} else {
					pingResult = new PingResult(args.Reply.RoundtripTime);
				}

				if (EventCompleted != null)
					EventCompleted.Invoke(pingResult);
			}
		}
	}
}
