/*
 * Measures round-trip time for one client connection: on each Ticker tick it sends a ping command
 * once CheckDelay seconds have passed, then times the matching ping answer. The last three samples
 * feed a smoothed value. EventDisconnected fires when the pending ping or the smoothed value
 * reaches its limit. Start and Stop must be paired since they add and remove static event
 * handlers, and the define enables Log output.
 */
#define DEBUG_PING_CONTROLLER

namespace TorroRo {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using WelmeTix;

	/// <summary>
	/// does not thread safe.
	/// </summary>
	internal class PingController {
		public System.Action EventDisconnected;

		internal const int DefaultMaxPing = 10000;
		internal const int DefaultMaxSmoothPing = 1000;
		internal const int DefaultPingCheckDelay = 59;

		readonly ClientNetworkConnection m_clientConnection = null;
		//smooth ping
		readonly List<int> m_pingValues = new List<int>(4);

		bool m_isWorking = false;
		bool m_isChecking = false;
		DateTime m_checkTime = DateTime.MinValue;
		DateTime m_sendTime = DateTime.MinValue;

		int m_pingValue = 0;
		int m_checkDelay = DefaultPingCheckDelay;

		DateTime m_lastRecieve = DateTime.MinValue;

		public PingController(ClientNetworkConnection clientConnection) {
			MaxPing = DefaultMaxPing;
			MaxSmoothPing = DefaultMaxSmoothPing;

			m_clientConnection = clientConnection;
		}

		public int PingValue {
			get {
				if(m_isChecking) {
					// While a ping is outstanding, the time waited so far counts if it exceeds the
					// last sample, so a silent peer makes PingValue climb toward MaxPing.
					int val = (int)(DateTimeEx.UtcNow - m_sendTime).TotalMilliseconds;
					return (val < m_pingValue) ?  m_pingValue: val;
				} else
					return m_pingValue;
			}
			private set {
				m_pingValue = value;
				m_pingValues.Add(m_pingValue);
				if(m_pingValues.Count > 3)
					m_pingValues.RemoveAt(0);
				
				UpdateSmoothPingValue();
			}
		}

		public int SmoothPingValue {
			get;
			private set;
		}

		public int MaxPing {
			get;
			set;
		}

		public int MaxSmoothPing {
			get;
			set;
		}

		public int CheckDelay {
			get {
				return m_checkDelay;
			}
			set {
				m_checkDelay = value;
				// A shorter delay pulls the pending check earlier; a longer one leaves it in place
				// until the next reschedule.
				if (m_checkTime > DateTimeEx.UtcNow.AddSeconds(value))
					m_checkTime = DateTimeEx.UtcNow.AddSeconds(value);

				m_clientConnection.CheckPeriod = NetworkConnectionChecker.DefaultCheckPeriod + value;//server period check + checkTime
			}
		}

		[Conditional("DEBUG_PING_CONTROLLER")]
		[DebuggerStepThrough]
		public static void Log(string msg) {
			Logger.Log("Ping controller: " + msg);
		}

		public void Start() {
			Assert.TestStrong(m_isWorking == false, "Already started");
			m_checkTime = DateTimeEx.UtcNow.AddSeconds(CheckDelay);
			m_isWorking = true;

			m_pingValues.Clear();
			// Seeds the window with three zeros; a first sample of 40 gives 0, 0, 40 and a
			// smoothed value of 0.
			m_pingValues.AddRange(new int[3]);
			CmdPingAnswerHandle.EventExecute += OnPingAnswer;
			Ticker.EventTick += OnTick;
		}

		public void Stop() {
			Assert.Test(m_isWorking == true, "Not started");
			CmdPingAnswerHandle.EventExecute -= OnPingAnswer;
			Ticker.EventTick -= OnTick;
			m_isWorking = false;
		}

		/// <summary>
		/// Finds the lowest, a middle and the highest sample, averages them and caps the result at
		/// twice the sum of the two lower ones. Example: 30, 40, 400 gives (470)/3 = 156, capped to
		/// (30+40)*2 = 140, so one spike is damped.
		/// </summary>
		void UpdateSmoothPingValue() {
			int t = int.MaxValue;
			int m = int.MinValue;
			int betwin = 0;
			foreach(var v in m_pingValues) {
				if(v < t) {
					betwin = t;
					t = v;
				} else if(v == t)
					betwin = t;
				if(v > m) {
					betwin = m;
					m = v;
				} else if(v == m)
					betwin = m;
				
				if ((v > t) && (v < m))
					betwin = v;
			}

			int centerVal = (t + betwin + m) / 3;
			int exceedingVal = (t + betwin) * 2;
			SmoothPingValue = (centerVal > exceedingVal) ? exceedingVal: centerVal;
		}

		void OnTick() {
			try {
				if (m_isChecking) {
					// Keep waiting while both the live and the smoothed ping stay under their
					// limits.
					if(PingValue < MaxPing && SmoothPingValue < MaxSmoothPing)
						return;

					Log("OnTick disconnect UtcNow " + DateTimeEx.UtcNow.ToString("o") + " m_pingValue " + m_pingValue + 
						" total milli " + (int)(DateTimeEx.UtcNow - m_sendTime).TotalMilliseconds + " PingValue" + PingValue +
						" MaxPing " + MaxPing + " SmoothPingValue " + SmoothPingValue + " MaxSmoothPing " + MaxSmoothPing +
						" sendTime " + m_sendTime.ToString("o") + " lastRecieve " + m_lastRecieve.ToString("o"));
					// The check is cleared and the next one scheduled before the event, so a
					// handler sees a controller ready to resume.
					m_isChecking = false;
					m_checkTime = DateTimeEx.UtcNow.AddSeconds(CheckDelay);
					if(EventDisconnected != null)
						EventDisconnected.Invoke();
				}

				if (DateTimeEx.UtcNow < m_checkTime)
					return;

				m_isChecking = true;
				m_sendTime = DateTimeEx.UtcNow;
				CmdPingDesc desc = CommandsCacher.GetDesc<CmdPingDesc>();
				desc.LastPingValue = PingValue;
				m_clientConnection.Send(desc);
			} catch (System.Exception ex) {
				// Rethrows on the main thread with the original exception as inner, so tick
				// failures surface there instead of in the ticker.
				MainThread.Call(() => { throw new System.Exception(string.Empty, ex); });
			}
		}

		void OnPingAnswer(int clientId, CmdPingAnswerDesc pingAnswer) {
			// The answer event is static and shared by every controller, so answers for other
			// clients are ignored.
			if (m_clientConnection.ClientId != clientId) {
				return;
			}
			if (m_isChecking) {
				m_isChecking = false;
				int newVal = (int)(DateTimeEx.UtcNow - m_sendTime).TotalMilliseconds;
				PingValue =	newVal;
				m_checkTime = DateTimeEx.UtcNow.AddSeconds(CheckDelay);
				m_lastRecieve = DateTimeEx.UtcNow;
			} else {
				Assert.Throw("Ping answer but not checking. Disconnect");
			}
		}
	}
}
