using System;
using RENNONEX.Core.RNG;

namespace Egypt.Logic
{
	/// <summary>
	/// The stop symbols of the five reels, three rows each
	/// </summary>
	public class SlotMatrix
	{
		private int[,] values = new int[5, 3];

		/// <summary>
		/// Draws a stop on each reel's strip; a respin keeps each locked reel
		/// </summary>
		public void Generate( PARS pars, bool feature, int[] locked, bool respin )
		{
			int[][] strips = feature ? pars.FeatureStrips : pars.BaseStrips;

			for ( int reel = 0; reel < 5; reel++ )
			{
				if ( respin && locked[reel] > 0 )
					continue;

				int[] strip = strips[reel];
				int stop = CasinoRNG.GetNumberRange( 0, strip.Length - 1 );
				for ( int row = 0; row < 3; row++ )
					values[reel, row] = strip[( stop + row ) % strip.Length];
			}
		}

		public void CopyTo( SlotMatrix matrix )
		{
			Array.Copy( values, matrix.values, values.Length );
		}

		/// <summary>
		/// Turns every scatter into a wild
		/// </summary>
		public void WildTransform()
		{
			for ( int reel = 0; reel < 5; reel++ )
				for ( int row = 0; row < 3; row++ )
					if ( values[reel, row] == PayLines.Scatter )
						values[reel, row] = PayLines.Wild;
		}

		public int ScatterCount { get { return CountScatters( 0, 4 ); } }

		/// <summary>
		/// The scatters on the reels 0 to reel
		/// </summary>
		public int ScatterCountToLine( int reel )
		{
			return CountScatters( 0, reel );
		}

		public bool HasScatter( int reel )
		{
			return CountScatters( reel, reel ) > 0;
		}

		public int GetValues( int reel, int row )
		{
			return values[reel, row];
		}

		private int CountScatters( int firstReel, int lastReel )
		{
			int count = 0;
			for ( int reel = firstReel; reel <= lastReel; reel++ )
				for ( int row = 0; row < 3; row++ )
					if ( values[reel, row] == PayLines.Scatter )
						count++;
			return count;
		}
	}
}
