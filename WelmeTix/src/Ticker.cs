/*
 * Holds one tick event that subclasses fire by calling TickInternal; the static EventTick goes
 * through Instance.
 */
using System;

namespace WelmeTix
{
	public class Ticker : SingletonManual<Ticker>
	{
		public Action EventTickerTick;

		public static Action EventTick
		{
			get { return Instance.EventTickerTick; }
			set { Instance.EventTickerTick = value; }
		}

		protected void TickInternal()
		{
			EventTickerTick?.Invoke();
		}
	}
}
