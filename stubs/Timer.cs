// Stand-in for the maker's RENNONEX framework (not available): named timers driven by game time.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core
{
	/// <summary>
	/// Named timers that run on game time
	/// </summary>
	public class Timer
	{
		private TimeSpan now;
		private Dictionary<string, TimeSpan> ends = new Dictionary<string, TimeSpan>();

		public void AddTimer( string name, TimeSpan span )
		{
			StartTimer( name, span );
		}

		/// <summary>
		/// (Re)starts the timer with this span
		/// </summary>
		public void StartTimer( string name, TimeSpan span )
		{
			ends[name] = now + span;
		}

		/// <summary>
		/// True once the started span has passed
		/// </summary>
		public bool CheckTimerState( string name )
		{
			return now >= ends[name];
		}

		public void Update( GameTime gameTime )
		{
			now += gameTime.ElapsedGameTime;
		}
	}
}
