using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Egypt.Logic
{
	/// <summary>
	/// The ten pay lines, the pay table and the wins of the last calculated matrix
	/// </summary>
	public class PayLines
	{
		public const int Wild = 8;
		public const int Scatter = 9;

		// The row of each line on the reels 0 to 4.
		private static readonly int[][] lines =
		{
			new int[] { 1, 1, 1, 1, 1 }, new int[] { 0, 0, 0, 0, 0 }, new int[] { 2, 2, 2, 2, 2 },
			new int[] { 0, 1, 2, 1, 0 }, new int[] { 2, 1, 0, 1, 2 }, new int[] { 0, 0, 1, 2, 2 },
			new int[] { 2, 2, 1, 0, 0 }, new int[] { 1, 0, 0, 0, 1 }, new int[] { 1, 2, 2, 2, 1 },
			new int[] { 0, 1, 1, 1, 0 }
		};

		// Stake multipliers for 3, 4 and 5 of a kind of the symbols 0 to 8 (wild), then for 3, 4 and 5 scatters.
		private static readonly int[,] payTable =
		{
			{ 1, 2, 5 }, { 1, 2, 5 }, { 1, 3, 8 }, { 1, 3, 8 }, { 2, 5, 10 },
			{ 2, 5, 15 }, { 3, 8, 20 }, { 5, 10, 50 }, { 10, 25, 100 }, { 2, 10, 50 }
		};

		private List<PayLine> winningLines = new List<PayLine>();

		public int Einsatz;
		public bool Feature;

		public List<PayLine> WinningLines { get { return winningLines; } }

		public int WinCount { get { return winningLines.Count; } }

		/// <summary>
		/// A big win: at least 20 times the stake
		/// </summary>
		public bool WinAlert { get { return WinCount > 0 && CalcTotalWin() >= 20 * Einsatz; } }

		public bool ScatterWin { get { return winningLines.Exists( line => line.Scatter ); } }

		/// <summary>
		/// Calculates the wins of matrix and tells whether there is one
		/// </summary>
		public bool CheckWin( SlotMatrix matrix )
		{
			CalculateWinning( matrix );
			return WinCount > 0;
		}

		/// <summary>
		/// Line wins count from the left, the wild standing for any symbol but the scatter; three
		/// or more scatters anywhere pay too
		/// </summary>
		public void CalculateWinning( SlotMatrix matrix )
		{
			winningLines.Clear();

			for ( int i = 0; i < lines.Length; i++ )
			{
				Point[] positions = new Point[5];
				int symbol = Wild;
				int count = 0;

				for ( int reel = 0; reel < 5; reel++ )
					positions[reel] = new Point( reel, lines[i][reel] );

				for ( ; count < 5; count++ )
				{
					int value = matrix.GetValues( count, lines[i][count] );
					if ( value == Scatter || ( value != Wild && symbol != Wild && value != symbol ) )
						break;
					if ( value != Wild )
						symbol = value;
				}

				if ( count >= 3 )
					winningLines.Add( new PayLine( i + 1, positions, count, Einsatz * payTable[symbol, count - 3] ) );
			}

			List<Point> scatters = new List<Point>();
			for ( int reel = 0; reel < 5; reel++ )
				for ( int row = 0; row < 3; row++ )
					if ( matrix.GetValues( reel, row ) == Scatter )
						scatters.Add( new Point( reel, row ) );

			if ( scatters.Count >= 3 )
				winningLines.Add( new PayLine( 0, scatters.ToArray(), scatters.Count, Einsatz * payTable[Scatter, Math.Min( scatters.Count, 5 ) - 3] ) );
		}

		public int CalcTotalWin()
		{
			int total = 0;
			foreach ( PayLine line in winningLines )
				total += line.Win;
			return total;
		}

		public void ToSlotMap( ref int[,] map, bool feature )
		{
			ToAnimationMap( ref map, feature );
		}

		/// <summary>
		/// Per position, how many wins use it; the scatter win only when scatter is set
		/// </summary>
		public void ToAnimationMap( ref int[,] map, bool scatter )
		{
			map = new int[5, 3];
			foreach ( PayLine line in winningLines )
				if ( scatter || !line.Scatter )
					line.ToAnimationMap( ref map, true, Feature );
		}
	}
}
