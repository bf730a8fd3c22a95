using System;
using System.Collections.Generic;
using RENNONEX.Core.RNG;

namespace Egypt.Logic
{
	/// <summary>
	/// The reel strips of the base game and of the free games
	/// </summary>
	public class PARS
	{
		public int[][] BaseStrips;
		public int[][] FeatureStrips;

		public void Initialize( int reels, int rows )
		{
			BaseStrips = new int[reels][];
			FeatureStrips = new int[reels][];

			for ( int reel = 0; reel < reels; reel++ )
			{
				BaseStrips[reel] = BuildStrip( new int[] { 6, 6, 5, 5, 4, 4, 3, 3, 2 }, 1, rows );
				FeatureStrips[reel] = BuildStrip( new int[] { 5, 5, 4, 4, 3, 3, 3, 2, 3 }, 2, rows );
			}
		}

		/// <summary>
		/// Shuffles counts[symbol] of each symbol, then sets the scatters at least a reel window apart
		/// </summary>
		private static int[] BuildStrip( int[] counts, int scatters, int rows )
		{
			List<int> strip = new List<int>();
			for ( int symbol = 0; symbol < counts.Length; symbol++ )
				for ( int i = 0; i < counts[symbol]; i++ )
					strip.Add( symbol );

			for ( int i = strip.Count - 1; i > 0; i-- )
			{
				int j = CasinoRNG.GetNumberRange( 0, i );
				( strip[i], strip[j] ) = ( strip[j], strip[i] );
			}

			int step = Math.Max( rows, ( strip.Count + scatters ) / scatters );
			for ( int i = 0; i < scatters; i++ )
				strip.Insert( i * step, PayLines.Scatter );

			return strip.ToArray();
		}
	}
}
