/*
 * Plays the shared game frame by frame through TestGame.Play: each test's step runs after every
 * update and returns true when done, and Press acts like the player's button. SetStrips swaps in
 * reel strips so the outcome of a spin is fixed. Tests record events or states over many frames in
 * captured variables and check them once the game reaches the state they wait for. One test reads
 * a private field by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Egypt.Logic;
using Egypt.Reels;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Logic;
using Xunit;

namespace Egypt.Tests
{
	/// <summary>
	/// Plays the real game; Press is what Space does
	/// </summary>
	public class GameTests
	{
		/// <summary>
		/// After the reels stop, every visible symbol must equal the stop value for its reel and
		/// row.
		/// </summary>
		private static void AssertReelsShowStopValues( Slotmachine slot )
		{
			for ( int reel = 0; reel < 5; reel++ )
				for ( int row = 0; row < 3; row++ )
					Assert.Equal( slot.StopValues.GetValues( reel, row ), slot.SlotLines[reel].Symbols[row] );
		}

		/// <summary>
		/// A strip of one symbol makes that reel show the symbol in every row; TestGame
		/// reinitialises the PARSheet before each test's first step.
		/// </summary>
		private static void SetStrips( Slotmachine slot, params int[][] strips )
		{
			slot.PARSheet.BaseStrips = strips;
		}

		[Fact]
		public void SpinStopsTheReelsLeftToRightOnTheStopValuesAndComesBackToReady()
		{
			List<SlotLine> stops = new List<SlotLine>();
			TestGame.Play( game =>
			{
				Slotmachine slot = game.Slotmachine;
				// The first step hooks every reel's OnStop and starts a spin; later steps wait
				// until the machine is Ready again.
				if ( stops.Count == 0 && slot.SlotState == SlotMachineState.Ready )
				{
					slot.SlotLines.ForEach( line => line.OnStop += ( sender, args ) => stops.Add( (SlotLine)sender ) );
					game.Press();
					return false;
				}
				if ( slot.SlotState != SlotMachineState.Ready )
					return false;

				// The first five stops must come in SlotLines order, that is left to right.
				Assert.Equal( slot.SlotLines, stops.Take( 5 ) );
				AssertReelsShowStopValues( slot );
				return true;
			} );
		}

		[Fact]
		public void StopWhileSpinningStopsEveryReelAtOnce()
		{
			TestGame.Play( game =>
			{
				Slotmachine slot = game.Slotmachine;
				if ( slot.SlotState == SlotMachineState.Ready )
					game.Press();
				// One press starts the spin; the checks run on the first frame the state is
				// Spinning.
				if ( slot.SlotState != SlotMachineState.Spinning )
					return false;

				Assert.DoesNotContain( slot.SlotLines, line => line.Stopped );
				// A second press while spinning must stop all five reels before Press returns.
				game.Press();
				Assert.All( slot.SlotLines, line => Assert.True( line.Stopped ) );
				AssertReelsShowStopValues( slot );
				return true;
			} );
		}

		[Fact]
		public void NoGameWinsWhileTheAccountRefusesWins()
		{
			// -1 means OnFinished is not hooked yet; pressing every frame then plays game after
			// game until 15 have finished.
			int games = -1;
			PlayerAccount.CheckRTP = false;
			try
			{
				TestGame.Play( game =>
				{
					if ( games < 0 )
					{
						games = 0;
						game.Slotmachine.OnFinished += ( sender, args ) => games++;
					}
					game.Press();
					Assert.Equal( 0, game.Slotmachine.PayLines.WinCount );
					return games >= 15;
				} );
			}
			finally
			{
				// The flag is static and the game is shared, so it is restored even when an
				// assertion fails.
				PlayerAccount.CheckRTP = true;
			}
		}

		[Fact]
		public void WinningGameRaisesWinThenEachLineThenFinished()
		{
			List<string> events = new List<string>();
			TestGame.Play( game =>
			{
				Slotmachine slot = game.Slotmachine;
				if ( events.Count == 0 )
				{
					// Reels 0 and 1 always show 0, reel 2 draws from 0, 3 and 4, reels 3 and 4
					// always show 5 and 6.
					SetStrips( slot, new[] { 0 }, new[] { 0 }, new[] { 0, 3, 4 }, new[] { 5 }, new[] { 6 } );
					slot.OnWin += ( sender, args ) => events.Add( "win" );
					slot.OnLineWin += ( sender, args ) => events.Add( "line " + args.PayLine.Line );
					slot.OnFinished += ( sender, args ) => events.Add( "finished" );
					events.Add( "start" );
					game.Press();
				}
				return slot.SlotState == SlotMachineState.Ready;
			} );

			// One line event more than the wins: the assertions place start, win, then the
			// distinct wins, then finished, so the extra one comes after finished; with 3 wins the
			// order is start, win, three lines, finished, line.
			int wins = events.Count( e => e.StartsWith( "line" ) ) - 1;
			Assert.InRange( wins, 3, 4 );
			Assert.Equal( "win", events[1] );
			Assert.Equal( wins, events.Skip( 2 ).Take( wins ).Distinct().Count( e => e.StartsWith( "line" ) ) );
			Assert.Equal( "finished", events[2 + wins] );
		}

		[Fact]
		public void ConnectorsFollowTheRowStepsOfALine()
		{
			TestGame.Play( game =>
			{
				// Row steps 1 to 2, 2 to 0, 0 to 2 and 2 to 2 give, reel by reel, wleLeftShort,
				// wleRightLong, wleLeftLong and wleNormal.
				Point[] rows = { new Point( 0, 1 ), new Point( 1, 2 ), new Point( 2, 0 ), new Point( 3, 2 ), new Point( 4, 2 ) };
				WinLineElementInfo[] infos = new WinLineElementInfo[5];
				WinLinesHelper.CalcDrawPositions( game.Slotmachine, new PayLine( 7, rows, 5, 0 ), ref infos );

				Assert.Equal( new[] { WinLineElement.wleLeftShort, WinLineElement.wleRightLong, WinLineElement.wleLeftLong, WinLineElement.wleNormal }, infos.Take( 4 ).Select( info => info.Element ) );
				Assert.Equal( new[] { new Vector2( 280, 420 ), new Vector2( 520, 326 ), new Vector2( 760, 326 ), new Vector2( 1000, 514 ) }, infos.Take( 4 ).Select( info => info.DrawPosition ) );
				// The last reel has nothing to its right, so its entry stays empty and Draw skips
				// it.
				Assert.Equal( 0, infos[4].Line );
				return true;
			} );
		}

		[Fact]
		public void BigWinShakesThenCountsWithParticlesUntilAbortedAndTheNextSpinClearsIt()
		{
			bool shook = false;
			WinFieldAnimation winField = null;
			TestGame.Play( game =>
			{
				Slotmachine slot = game.Slotmachine;
				if ( winField == null )
				{
					winField = (WinFieldAnimation)typeof( Slotmachine ).GetField( "winfieldAnimation", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( slot );
					// All reels fixed on 7 for a win that starts the shake, glows, fireworks and
					// win field.
					SetStrips( slot, new[] { 7 }, new[] { 7 }, new[] { 7 }, new[] { 7 }, new[] { 7 } );
					game.Press();
				}
				// Latched, since the shake may be over before the coins show.
				shook |= slot.Shaking;
				if ( !slot.Coins.Visible )
					return false;

				// The win field counts from the win already shown up to that plus this game's
				// total.
				int end = slot.Player.Logic.PunkteGewinn + slot.PayLines.CalcTotalWin();
				if ( !slot.AnimationAborted )
				{
					Assert.True( shook && slot.Glows.Visible && slot.Fireworks.Visible && winField.Visible );
					Assert.InRange( winField.Value, 0, end - 1 );
					// Pressing when the machine allows a stop aborts the count; until then it must
					// stay below end.
					if ( slot.CanStop )
						game.Press();
					return false;
				}

				// After the abort the field jumps to the final value.
				Assert.Equal( end, winField.Value );
				if ( slot.SlotState != SlotMachineState.Ready )
					return false;
				// A new spin must hide coins, glows, fireworks and the win field.
				game.Press();
				Assert.False( slot.Coins.Visible || slot.Glows.Visible || slot.Fireworks.Visible || winField.Visible );
				return true;
			} );
		}

		[Fact]
		public void FreeGamesCountDownWithoutRespinsAndAddUpTheirWins()
		{
			var games = new List<( bool Feature, int FreeGames, bool Respin, int Win, int TotalWin )>();
			TestGame.Play( game =>
			{
				Slotmachine slot = game.Slotmachine;
				if ( games.Count == 0 && slot.SlotState == SlotMachineState.Ready )
				{
					// Scatter 9s on reels 0, 2 and 4, the matrix that LogicTests shows gives three
					// scatters.
					SetStrips( slot, new[] { 9, 1, 2 }, new[] { 3, 4, 5 }, new[] { 9, 6, 7 }, new[] { 3, 4, 5 }, new[] { 9, 0, 1 } );
					slot.OnFinished += ( sender, args ) => games.Add( ( slot.Feature, slot.FreeGames, slot.Respin, slot.PayLines.CalcTotalWin(), slot.TotalWin ) );
				}
				// Ends once the machine is back at Ready in base play after at least two finished
				// games.
				if ( games.Count > 1 && !slot.Feature && slot.SlotState == SlotMachineState.Ready )
					return true;
				// The first game is started by a press; afterwards presses are made only while the
				// machine is not Ready.
				if ( games.Count == 0 || slot.SlotState != SlotMachineState.Ready )
					game.Press();
				return false;
			} );

			Assert.False( games[0].Feature );
			// Each game after a game without respin counts the free games down by one from 10,
			// ending at 0.
			int freeGames = 10;
			for ( int i = 1; i < games.Count; i++ )
			{
				Assert.True( games[i].Feature );
				if ( !games[i - 1].Respin )
					freeGames--;
				Assert.Equal( freeGames, games[i].FreeGames );
			}
			Assert.Equal( 0, freeGames );
			Assert.True( games[0].Win > 0 );
			// The last game's TotalWin must equal the sum of all feature game wins.
			Assert.Equal( games.Skip( 1 ).Sum( g => g.Win ), games.Last().TotalWin );
		}
	}
}
