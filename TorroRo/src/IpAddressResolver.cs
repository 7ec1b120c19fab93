/*
 * Turns a host string into one IPAddress and delivers it through a callback. A literal address is
 * reported at once. Otherwise a DNS lookup runs, and when it returns several addresses outside
 * fast mode, each address is pinged PingCheckCount times in turn and the lowest average wins. A
 * fresh token per request lets late DNS completions be ignored, and m_stopSync guards state shared
 * with async completions. Only one resolution may run at a time.
 */
using System.Linq;

namespace TorroRo {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Net;
	using WelmeTix;

	public class IpAddressResolver {
		const int PingCheckCount = 3;
		const int PingTimeout = 5000;

		struct PingInfo {
			public IPAddress IPAddress {get;set;}
			public List<long> PingValues {get;set;}
		}

		object m_stopSync = new object();
		bool m_isStoped = false;
		bool m_isWorking = false;
		Action<IPAddress> m_callback;
		/// <summary>
		/// Passed as the DNS async state; a completion carrying a different object belongs to a
		/// superseded request.
		/// </summary>
		object m_resolveToken = null;

		bool m_isFastMode = false;
		Ping m_ping = null;
		List<PingInfo> m_pingInfos = null;
		int m_pingInfoIndex = 0;

		public void ResolveIPAddress(string address, Action<IPAddress> callback) {
			ResolveIPAddress(address, callback, false);
		}

		public void ResolveIPAddress(string address, Action<IPAddress> callback, bool isFast) {
			Assert.TestStrong(m_isWorking == false, "Resolver already working");
			m_isWorking = true;
			m_isStoped = false;

			Reset();
			Assert.TestStrong(callback != null, "Try resolve ip address but callback is null");
			m_callback = callback;

			m_isFastMode = isFast;
			m_resolveToken = new object();

			IPAddress ipAddress;
			// A literal address skips DNS and invokes the callback synchronously, before this
			// method returns.
			if (IPAddress.TryParse(address, out ipAddress)) {
				OnIpAddressReady(ipAddress);
			} else {
				Dns.BeginGetHostEntry(address, OnDNSResolved, m_resolveToken);
			}
		}

		public void Stop() {
			lock(m_stopSync) {
				m_isStoped = true;
				m_isWorking = false;
				Reset();
			}
		}

		[System.Diagnostics.Conditional("DEBUG_IP_ADDRESS_RESOLVER")]
		[DebuggerStepThrough]
		void Log(string msg) {
			Logger.Log("IpAddressResolver: " + msg);
		}

		void Reset() {
			m_callback = null;
			if(m_ping != null) {
				m_ping.EventCompleted -= OnPingCompleted;
				m_ping.Dispose();
			}
			m_ping = null;
			m_pingInfos = null;
			m_pingInfoIndex = 0;
		}

		void OnDNSResolved(IAsyncResult asyncResult) {
			try {
				IPAddress ipAddress = null;
				lock(m_stopSync) {
					// EndGetHostEntry runs before the stop and token checks so a discarded lookup
					// is still completed; its exceptions land in the catch below.
					IPHostEntry hostEntry = Dns.EndGetHostEntry(asyncResult);
					if(m_isStoped || asyncResult.AsyncState != m_resolveToken)
						return;
					Assert.TestStrong(hostEntry.AddressList.Length != 0, "No addresses found for host '" + hostEntry.HostName + "'");
					if(hostEntry.AddressList.Length == 1 || m_isFastMode) {
						ipAddress = hostEntry.AddressList[0];
					} else {
						m_pingInfos = new List<PingInfo>(hostEntry.AddressList.Length);
						for(int pi = 0; pi < hostEntry.AddressList.Length; pi++) {
							var ip = hostEntry.AddressList[pi];
							var pingInfo = new PingInfo {IPAddress = ip, PingValues = new List<long>(PingCheckCount)};
							m_pingInfos.Add(pingInfo);
						}	
						
						m_ping = new Ping();
						m_ping.EventCompleted += OnPingCompleted;
						// Pings go one at a time starting at index 0; OnPingCompleted sends each
						// following one.
						m_ping.SendAsync(m_pingInfos[m_pingInfoIndex].IPAddress, PingTimeout);
					}
				}
				if(ipAddress != null)
					OnIpAddressReady(ipAddress);
			} catch (Exception e) {
				Logger.LogWarning("Unable to resolve ip address. Error '" + e + "'");
				lock(m_stopSync) {
					// A failed lookup is only logged and ends with no callback; state is cleared
					// only if this lookup is still the current request.
					if(m_isStoped == false && asyncResult.AsyncState == m_resolveToken) {
						m_isWorking = false;
						Reset();
					}
				}
			}
		}

		void OnPingCompleted(PingResult pingResult) {
			IPAddress resolvedAddress = null;
			lock(m_stopSync) {
				if(m_isStoped)
					return;
				var pingInfo = m_pingInfos[m_pingInfoIndex];
				if (string.IsNullOrEmpty(pingResult.Error) == false) {
					pingInfo.PingValues.Add(PingTimeout);
				} else {
					pingInfo.PingValues.Add(pingResult.PingValue);
				}
				m_pingInfos[m_pingInfoIndex] = pingInfo;

				// Each address collects PingCheckCount samples before the index moves on, so two
				// addresses take six pings; a failed ping counts as 5000 ms.
				if(pingInfo.PingValues.Count == PingCheckCount) {
					m_pingInfoIndex++;
				}

				if(m_pingInfoIndex != m_pingInfos.Count) {
					m_ping.SendAsync(m_pingInfos[m_pingInfoIndex].IPAddress, PingTimeout);
					return;
				}

				//time out = 5000 * PingCheckCount;
				long minPing = m_pingInfos.Min(t => t.PingValues.Sum() / t.PingValues.Count);
				// Both averages use integer division, e.g. samples 20, 21 and 5000 give 1680; on a
				// tie First returns the earliest address in DNS order.
				resolvedAddress = m_pingInfos.First(t => ((t.PingValues.Sum() / t.PingValues.Count) == minPing)).IPAddress;
			}
			
			OnIpAddressReady(resolvedAddress);
		}

		void OnIpAddressReady(IPAddress ipAddress) {
			Assert.TestStrong(ipAddress != null, "Ready ip addres is null");
			// m_isWorking is cleared before the callback runs, so the callback may start another
			// resolution.
			var callback = m_callback;
			m_isWorking = false;
			if (callback != null)
				callback(ipAddress);
		}
	}
}
