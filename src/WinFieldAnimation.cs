/*
 * Counts a big win up on screen. Start sets the range and shows the field, Update moves Value
 * linearly towards from + win over duration, and Abort jumps to the end. Draw centres a dark red
 * panel and builds each digit of Value from gold rectangles, using the blank texture that
 * LoadContent loads. Stop only hides the field.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace Egypt.Reels
{
	/// <summary>
	/// The big-win field: counts the shown win up, drawn as seven-segment digits on a panel
	/// </summary>
	public class WinFieldAnimation : Widget
	{
		private const int DigitWidth = 40;
		private const int DigitHeight = 72;
		private const int Segment = 9;

		// The segments a to g of the digits 0 to 9, one bit each.
		private static readonly int[] digitSegments = { 0x3F, 0x06, 0x5B, 0x4F, 0x66, 0x6D, 0x7D, 0x07, 0x7F, 0x6F };
		private static readonly Rectangle[] segments =
		{
			new Rectangle( 0, 0, DigitWidth, Segment ), new Rectangle( DigitWidth - Segment, 0, Segment, DigitHeight / 2 ),
			new Rectangle( DigitWidth - Segment, DigitHeight / 2, Segment, DigitHeight / 2 ), new Rectangle( 0, DigitHeight - Segment, DigitWidth, Segment ),
			new Rectangle( 0, DigitHeight / 2, Segment, DigitHeight / 2 ), new Rectangle( 0, 0, Segment, DigitHeight / 2 ),
			new Rectangle( 0, ( DigitHeight - Segment ) / 2, DigitWidth, Segment )
		};

		private GraphicsDevice graphicsDevice;
		private Texture2D texture;
		private int from;
		private int win;
		private TimeSpan duration;
		private TimeSpan elapsed;

		public WinFieldAnimation( IWidgetManager manager, IWidget parent, GraphicsDevice graphicsDevice ) : base( manager, parent )
		{
			this.graphicsDevice = graphicsDevice;
		}

		/// <summary>
		/// The win shown now
		/// </summary>
		public int Value { get; private set; }

		public override void LoadContent( ContentManager content )
		{
			texture = content.Load<Texture2D>( "Core/Textures/blank" );
		}

		public override void UnLoadContent()
		{
			texture = null;
		}

		/// <summary>
		/// Counts the shown win from from up to from + win over duration
		/// </summary>
		public void Start( int from, int win, TimeSpan duration )
		{
			this.from = from;
			this.win = win;
			this.duration = duration;
			elapsed = TimeSpan.Zero;
			Value = from;
			Visible = true;
		}

		/// <summary>
		/// Jumps to the end of the count
		/// </summary>
		public void Abort()
		{
			elapsed = duration;
			Value = from + win;
		}

		public void Stop()
		{
			Visible = false;
		}

		public override void Update( GameTime gameTime )
		{
			if ( !Visible )
				return;

			elapsed += gameTime.ElapsedGameTime;
			// elapsed / duration is a TimeSpan ratio, capped at 1 so the count stops at the end.
			// With win 500 over 2 s, after 0.5 s the field shows from + 125.
			Value = from + (int)( win * Math.Min( 1, elapsed / duration ) );
		}

		public override void Draw( SpriteBatch spriteBatch )
		{
			if ( !Visible )
				return;

			string digits = Value.ToString();
			// Each digit takes its own width plus a segment-wide gap, and the panel adds one
			// DigitHeight of margin on each side; for 1250, 4 × 49 + 144 = 340 pixels.
			int width = digits.Length * ( DigitWidth + Segment ) + 2 * DigitHeight;
			// origin is where the first digit starts, one margin inside the centred panel. The
			// panel is drawn DigitHeight/2 above it, so the 72-pixel digits sit in the middle of
			// its 144-pixel height.
			Point origin = new Point( ( graphicsDevice.Viewport.Width - width ) / 2 + DigitHeight, 280 );

			SpriteBatchExtension.Begin( spriteBatch );
			spriteBatch.Draw( texture, new Rectangle( origin.X - DigitHeight, origin.Y - DigitHeight / 2, width, 2 * DigitHeight ), Color.DarkRed * 0.85f );
			foreach ( char digit in digits )
			{
				// Bit i of the digit's mask lights segments[i], and each segment is placed
				// relative to the digit's top-left corner.
				for ( int i = 0; i < segments.Length; i++ )
					if ( ( digitSegments[digit - '0'] & ( 1 << i ) ) != 0 )
						spriteBatch.Draw( texture, new Rectangle( origin + segments[i].Location, segments[i].Size ), Color.Gold );
				origin.X += DigitWidth + Segment;
			}
			spriteBatch.End();
		}
	}
}
