/*
 * Raises the Ticker event from its own thread roughly every millisecond, looping forever from Init
 * on.
 */
using System.Threading;

namespace WelmeTix
{
	public class NetTicker : Ticker
	{
		private Thread m_thread = null;

		protected override void Init()
		{
			base.Init();

			m_thread = new Thread(Tick);
			m_thread.Start();
		}

		protected void Tick()
		{
			while (true)
			{
				Thread.Sleep(1);
				TickInternal();
			}
		}
	}
}
