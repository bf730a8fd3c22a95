using System;
using Egypt.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;

namespace Egypt.Reels
{
	/// <summary>
	/// One reel: spins, stops on its column of the stop symbols and shows the wild transform
	/// </summary>
	public class SlotLine : Widget
	{
		private const float SpinSpeed = 3f;			// pixels per millisecond
		private const int StopDelay = 300;			// milliseconds before the first step
		private const int StepTime = 80;			// milliseconds of one stop step
		private const int TransformTime = 600;		// milliseconds the changed symbols flash

		private Slotmachine slotmachine;
		private int line;
		private bool stopped = true;
		private TimeSpan stopIn;
		private TimeSpan transformIn;
		private float scroll;
		private int[] running = new int[4];			// the symbols running past while spinning, one above the window
		private bool[] animated = new bool[3];
		private bool[] light = { true, true, true };
		private Texture2D transformTexture;

		/// <summary>
		/// The symbols the reel shows, top to bottom
		/// </summary>
		public readonly int[] Symbols = new int[3];

		public event EventHandler OnStop;

		public SlotLine( IWidgetManager manager, Slotmachine slotmachine, int line ) : base( manager, slotmachine )
		{
			this.slotmachine = slotmachine;
			this.line = line;
			for ( int row = 0; row < 3; row++ )
				Symbols[row] = CasinoRNG.GetNumberRange( 0, PayLines.Wild - 1 );
		}

		public bool Stopped { get { return stopped; } }

		public bool Transforming { get { return transformIn > TimeSpan.Zero; } }

		public int SlotX { get { return (int)Position.X; } }

		public int SlotY( int row )
		{
			return (int)Position.Y + row * ReelInfo.Height;
		}

		/// <summary>
		/// Spins and stops by itself on its column of matrix, stopSteps steps later
		/// </summary>
		public void Spin( SlotMatrix matrix, int stopSteps )
		{
			Array.Copy( Symbols, 0, running, 1, Symbols.Length );
			for ( int row = 0; row < 3; row++ )
				Symbols[row] = matrix.GetValues( line, row );

			stopIn = TimeSpan.FromMilliseconds( StopDelay + StepTime * stopSteps );
			stopped = false;
		}

		public void Stop()
		{
			stopped = true;
			if ( OnStop != null )
				OnStop( this, EventArgs.Empty );
		}

		/// <summary>
		/// Shows the changed symbols of the wild-transformed stop values for a moment, then takes them
		/// </summary>
		public void StartTransform()
		{
			transformIn = TimeSpan.FromMilliseconds( TransformTime );
		}

		public void SetAnimation( int row, bool on )
		{
			animated[row] = on;
		}

		public void SwitchLight( int row, bool on )
		{
			light[row] = on;
		}

		public void LoadFeatureContent( ContentManager content )
		{
			transformTexture = content.Load<Texture2D>( "Core/Textures/blank" );
		}

		public void UnloadFeatureContent()
		{
			transformTexture = null;
		}

		public override void Update( GameTime gameTime )
		{
			if ( !stopped )
			{
				scroll += SpinSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				for ( ; scroll >= ReelInfo.Height; scroll -= ReelInfo.Height )
				{
					Array.Copy( running, 0, running, 1, running.Length - 1 );
					running[0] = CasinoRNG.GetNumberRange( 0, PayLines.Scatter );
				}

				stopIn -= gameTime.ElapsedGameTime;
				if ( stopIn <= TimeSpan.Zero )
					Stop();
			}

			if ( Transforming )
			{
				transformIn -= gameTime.ElapsedGameTime;
				if ( !Transforming )
					for ( int row = 0; row < 3; row++ )
						Symbols[row] = slotmachine.StopValues.GetValues( line, row );
			}

			base.Update( gameTime );
		}

		/// <summary>
		/// Draws into the slot machine's batch: the running strip, or the symbols, darkened where the light is off
		/// </summary>
		public override void Draw( SpriteBatch spriteBatch )
		{
			SpriteSheet sheet = slotmachine.SheetSymbols;
			Vector2 offset = Position + ( slotmachine.Shaking ? slotmachine.ShakingValue : Vector2.Zero );

			if ( !stopped )
			{
				for ( int i = 0; i < running.Length; i++ )
					spriteBatch.Draw( sheet.Texture, offset + new Vector2( 0, ( i - 1 ) * ReelInfo.Height + scroll ), sheet.SourceRectangle( running[i] ), FadeColor );
				return;
			}

			for ( int row = 0; row < 3; row++ )
			{
				if ( animated[row] )
					continue;

				Vector2 position = offset + new Vector2( 0, row * ReelInfo.Height );
				spriteBatch.Draw( sheet.Texture, position, sheet.SourceRectangle( Symbols[row] ), light[row] ? FadeColor : Color.DimGray * ( FadeColor.A / 255f ) );

				if ( Transforming && Symbols[row] != slotmachine.StopValues.GetValues( line, row ) )
					spriteBatch.Draw( transformTexture, new Rectangle( (int)position.X, (int)position.Y, ReelInfo.Width, ReelInfo.Height ), Color.White * 0.6f );
			}
		}
	}
}
