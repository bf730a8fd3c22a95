using Microsoft.Xna.Framework;

namespace Egypt.Logic
{
	/// <summary>
	/// One win: a pay line (Line 1 to 10) or the scatters (Line 0), with its positions and its win
	/// </summary>
	public class PayLine
	{
		private Point[] positions;
		private int count;

		public int Line;
		public int Win;

		/// <summary>
		/// positions are (reel, row); the first count of them make the win
		/// </summary>
		public PayLine( int line, Point[] positions, int count, int win )
		{
			Line = line;
			this.positions = positions;
			this.count = count;
			Win = win;
		}

		public bool Scatter { get { return Line == 0; } }

		/// <summary>
		/// Per reel, X the reel and Y the row of the line
		/// </summary>
		public void ToIndexMap( ref Vector2[] map )
		{
			for ( int i = 0; i < map.Length; i++ )
				map[i] = positions[i].ToVector2();
		}

		/// <summary>
		/// Adds one to each position of the win, or of the whole line when winningOnly is false
		/// </summary>
		public void ToAnimationMap( ref int[,] map, bool winningOnly, bool feature )
		{
			int n = winningOnly ? count : positions.Length;
			for ( int i = 0; i < n; i++ )
				map[positions[i].X, positions[i].Y]++;
		}
	}
}
