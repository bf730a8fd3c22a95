/*
 * Entry point: runs the game until it exits, then disposes it.
 */
using System;

namespace Egypt
{
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			using ( EgyptGame game = new EgyptGame() )
				game.Run();
		}
	}
}
