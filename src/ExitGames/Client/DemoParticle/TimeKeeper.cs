/*
 * Gates periodic work: ShouldExecute is true while enabled when forced through the setter or when
 * more than Interval ticks of Environment.TickCount have passed since the last Reset.
 */
using System;

namespace ExitGames.Client.DemoParticle
{
	public class TimeKeeper
	{
		public int Interval { get; set; }

		public bool IsEnabled { get; set; }

		public bool ShouldExecute
		{
			get
			{
				// Strictly greater, e.g. Interval 100 needs 101 elapsed ms.
				return this.IsEnabled && (this.shouldExecute || Environment.TickCount - this.lastExecutionTime > this.Interval);
			}
			set
			{
				this.shouldExecute = value;
			}
		}

		private bool shouldExecute;

		private int lastExecutionTime = Environment.TickCount;

		public TimeKeeper(int interval)
		{
			this.IsEnabled = true;
			this.Interval = interval;
		}

		public void Reset()
		{
			this.shouldExecute = false;
			this.lastExecutionTime = Environment.TickCount;
		}
	}
}
