using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Egypt.Reels;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Egypt.Tests
{
	/// <summary>
	/// One real game for all tests, since MonoGame runs one game per process. Between tests it plays
	/// on to Ready in base play and takes fresh reel strips; then it calls the test's step after each
	/// update until the step returns true.
	/// </summary>
	public class TestGame : EgyptGame
	{
		private static BlockingCollection<( Func<TestGame, bool>, TaskCompletionSource )> tests = new BlockingCollection<( Func<TestGame, bool>, TaskCompletionSource )>();

		private Func<TestGame, bool> step;
		private TaskCompletionSource played;
		private TimeSpan deadline;

		static TestGame()
		{
			new Thread( () => new TestGame().Run() ) { IsBackground = true }.Start();
		}

		public static void Play( Func<TestGame, bool> step )
		{
			TaskCompletionSource played = new TaskCompletionSource();
			tests.Add( ( step, played ) );
			played.Task.GetAwaiter().GetResult();
		}

		protected override void Update( GameTime gameTime )
		{
			base.Update( gameTime );

			if ( played == null )
			{
				if ( Slotmachine.SlotState != SlotMachineState.Ready || Slotmachine.Feature )
				{
					Press();
					return;
				}
				if ( !tests.TryTake( out ( Func<TestGame, bool>, TaskCompletionSource ) test ) )
					return;

				( step, played ) = test;
				Slotmachine.PARSheet.Initialize( 5, 3 );
				deadline = gameTime.TotalGameTime + TimeSpan.FromMinutes( 2 );
			}

			try
			{
				Assert.True( gameTime.TotalGameTime < deadline, "the game did not get there in time" );
				if ( !step( this ) )
					return;
				played.SetResult();
			}
			catch ( Exception e )
			{
				played.SetException( e );
			}
			played = null;
		}
	}
}
