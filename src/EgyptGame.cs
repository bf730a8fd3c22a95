using System;
using Egypt.Objects;
using Egypt.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RENNONEX.Core;

namespace Egypt
{
	/// <summary>
	/// The game: the slot machine on a 1280 × 720 window, played with Space, Enter or a click
	/// </summary>
	public class EgyptGame : Game
	{
		private const int Einsatz = 10;
		private const int FreeGames = 10;

		private GraphicsDeviceManager graphics;
		private SpriteBatch spriteBatch;
		private WidgetManager widgetManager;
		private KeyboardState oldKeyboard;
		private MouseState oldMouse;
		private bool finished;

		public Slotmachine Slotmachine;

		public EgyptGame()
		{
			graphics = new GraphicsDeviceManager( this )
			{
				PreferredBackBufferWidth = 1280,
				PreferredBackBufferHeight = 720,
				PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8
			};
			Content.RootDirectory = "Content";
			IsMouseVisible = true;
		}

		protected override void Initialize()
		{
			widgetManager = new WidgetManager( this );
			Slotmachine = new Slotmachine( widgetManager, null );
			Slotmachine.Player = new Player( Slotmachine );
			Slotmachine.Player.Logic.Einsatz = Einsatz;
			Slotmachine.OnFinished += DoOnFinished;
			Slotmachine.Initialize();

			base.Initialize();
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch( GraphicsDevice );
			Slotmachine.LoadContent( Content );
			Slotmachine.FadeInTransition( TimeSpan.FromMilliseconds( 500 ) );
		}

		/// <summary>
		/// Space, Enter or a click: starts a game, stops the reels, or aborts the win animation
		/// </summary>
		public void Press()
		{
			if ( Slotmachine.SlotState == SlotMachineState.Ready )
				StartGame();
			else if ( Slotmachine.SlotState == SlotMachineState.Spinning )
				Slotmachine.Stop();
			else if ( Slotmachine.SlotState == SlotMachineState.Animation && Slotmachine.CanStop )
				Slotmachine.AbortWinAnimation( Slotmachine.AutoStart );
		}

		protected override void Update( GameTime gameTime )
		{
			KeyboardState keyboard = Keyboard.GetState();
			MouseState mouse = Mouse.GetState();

			// A win animation loading on the worker thread needs the graphics device until it is done.
			if ( keyboard.IsKeyDown( Keys.Escape ) && !widgetManager.InGameLoading )
				Exit();
			if ( Pressed( keyboard, Keys.Space ) || Pressed( keyboard, Keys.Enter ) || ( mouse.LeftButton == ButtonState.Pressed && oldMouse.LeftButton == ButtonState.Released ) )
				Press();
			if ( Pressed( keyboard, Keys.A ) )
				Slotmachine.AutoStart = !Slotmachine.AutoStart;
			if ( Pressed( keyboard, Keys.R ) )
				Slotmachine.Rewin();
			oldKeyboard = keyboard;
			oldMouse = mouse;

			widgetManager.Update( gameTime );
			Slotmachine.Update( gameTime );

			if ( Slotmachine.SlotState == SlotMachineState.Ready && ( finished || Slotmachine.AutoStart ) )
			{
				finished = false;
				NextGame();
			}

			Slotmachine.Coins.Update( gameTime );
			Slotmachine.Glows.Update( gameTime );
			Slotmachine.Fireworks.Update( gameTime );

			base.Update( gameTime );
		}

		protected override void Draw( GameTime gameTime )
		{
			GraphicsDevice.Clear( Color.Black );

			Slotmachine.Draw( spriteBatch );
			Slotmachine.Coins.Draw( spriteBatch );
			Slotmachine.Glows.Draw( spriteBatch );
			Slotmachine.Fireworks.Draw( spriteBatch );

			base.Draw( gameTime );
		}

		private bool Pressed( KeyboardState keyboard, Keys key )
		{
			return keyboard.IsKeyDown( key ) && oldKeyboard.IsKeyUp( key );
		}

		/// <summary>
		/// After a game: enters or leaves the free games, and starts the next game by itself in
		/// free games or with AutoStart
		/// </summary>
		private void NextGame()
		{
			if ( !Slotmachine.Feature && Slotmachine.ScatterCount >= 3 )
			{
				Slotmachine.FreeGames = FreeGames;
				Slotmachine.LoadFeatureContent( Content );
				Slotmachine.ShowFeatureBackground( true );
				Slotmachine.Feature = true;
			}
			else if ( Slotmachine.Feature && Slotmachine.FreeGames == 0 && !Slotmachine.Respin )
			{
				Slotmachine.Feature = false;
				Slotmachine.ShowFeatureBackground( false );
				Slotmachine.UnloadFeatureContent();
			}

			if ( Slotmachine.AutoStart || Slotmachine.Feature )
				StartGame();
		}

		private void StartGame()
		{
			Slotmachine.StopWinAnimation();
			Slotmachine.Player.Logic.PunkteGewinn = Slotmachine.Feature ? Slotmachine.TotalWin : 0;
			Slotmachine.Start();
		}

		/// <summary>
		/// Prints the game: the stop symbols row by row, its win, the total win and the free games left
		/// </summary>
		private void DoOnFinished( object sender, EventArgs args )
		{
			finished = true;

			string symbols = "";
			for ( int row = 0; row < 3; row++ )
			{
				for ( int reel = 0; reel < 5; reel++ )
					symbols += Slotmachine.StopValues.GetValues( reel, row );
				symbols += row < 2 ? "/" : "";
			}

			Console.WriteLine( "stop {0} win {1} total {2} free games {3}", symbols, Slotmachine.PayLines.CalcTotalWin(), Slotmachine.TotalWin, Slotmachine.Player.Freispiele );
		}
	}
}
