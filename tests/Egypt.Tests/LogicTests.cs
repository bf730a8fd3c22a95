/*
 * Checks SlotMatrix and PayLines directly, without the game: each test draws a matrix from fixed
 * strips, evaluates it at a stake and asserts counts, totals and flags. Draw uses base strips only
 * with no reel kept, as the zeros in new int[5] show next to the respin test.
 */
using System.Linq;
using Egypt.Logic;
using Xunit;

namespace Egypt.Tests
{
	public class LogicTests
	{
		// A matrix drawn from one strip per reel; a strip of one symbol fills its reel.
		private static SlotMatrix Draw( params int[][] strips )
		{
			SlotMatrix matrix = new SlotMatrix();
			matrix.Generate( new PARS { BaseStrips = strips }, false, new int[5], false );
			return matrix;
		}

		[Fact]
		public void WildStandsForTheLineSymbolAndWinsScaleWithTheStake()
		{
			// The 8 on reel 0 and the 2s on reels 1 to 3 give 10 winning lines of 3 each at stake
			// 1; at stake 10 the total is 300 and WinAlert is set.
			SlotMatrix matrix = Draw( new[] { 8 }, new[] { 2 }, new[] { 2 }, new[] { 2 }, new[] { 5 } );
			PayLines payLines = new PayLines { Einsatz = 1 };

			Assert.True( payLines.CheckWin( matrix ) );
			Assert.Equal( 10, payLines.WinCount );
			Assert.Equal( 10 * 3, payLines.CalcTotalWin() );

			payLines.Einsatz = 10;
			payLines.CalculateWinning( matrix );
			Assert.Equal( 10 * 3 * 10, payLines.CalcTotalWin() );
			Assert.True( payLines.WinAlert );
		}

		[Fact]
		public void ThreeScattersAnywherePayAndBreakTheLines()
		{
			// Three 9s give ScatterCount 3 and a single win, a scatter win of 20 at stake 10,
			// without WinAlert.
			SlotMatrix matrix = Draw( new[] { 9, 1, 2 }, new[] { 3, 4, 5 }, new[] { 9, 6, 7 }, new[] { 3, 4, 5 }, new[] { 9, 0, 1 } );
			PayLines payLines = new PayLines { Einsatz = 10 };
			payLines.CalculateWinning( matrix );

			Assert.Equal( 3, matrix.ScatterCount );
			Assert.Equal( 2, matrix.ScatterCountToLine( 2 ) );
			Assert.Equal( 1, payLines.WinCount );
			Assert.True( payLines.ScatterWin );
			Assert.Equal( 20, payLines.CalcTotalWin() );
			Assert.False( payLines.WinAlert );
		}

		[Fact]
		public void LosingMatrixPaysNothing()
		{
			// No two neighbouring reels share a symbol in this draw, so nothing pays.
			SlotMatrix matrix = Draw( new[] { 0, 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 0 }, new[] { 1, 2, 3 }, new[] { 4, 5, 6 } );
			PayLines payLines = new PayLines { Einsatz = 10 };

			Assert.False( payLines.CheckWin( matrix ) );
			Assert.Equal( 0, payLines.CalcTotalWin() );
			Assert.False( payLines.WinAlert );
		}

		[Fact]
		public void RespinKeepsLockedReelsAndScattersTurnWild()
		{
			int[][] ones = { new[] { 1 }, new[] { 1 }, new[] { 1 }, new[] { 1 }, new[] { 1 } };
			int[][] scatters = { new[] { 9 }, new[] { 9 }, new[] { 9 }, new[] { 9 }, new[] { 9 } };
			PARS pars = new PARS { BaseStrips = ones, FeatureStrips = scatters };
			SlotMatrix matrix = new SlotMatrix();

			matrix.Generate( pars, false, new int[5], false );
			// A respin with feature strips: reels marked 1 keep their base 1s, the others draw 9s,
			// so reel 4 has no scatter.
			matrix.Generate( pars, true, new[] { 1, 0, 0, 0, 1 }, true );
			Assert.Equal( new[] { 1, 9, 9, 9, 1 }, new[] { 0, 1, 2, 3, 4 }.Select( reel => matrix.GetValues( reel, 2 ) ) );
			Assert.False( matrix.HasScatter( 4 ) );

			// Turns the 9s into Wild, leaving no scatter.
			matrix.WildTransform();
			Assert.Equal( 0, matrix.ScatterCount );
			Assert.Equal( PayLines.Wild, matrix.GetValues( 2, 1 ) );
		}
	}
}
