using System;
using Egypt.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;

namespace Egypt.Reels
{
	/// <summary>
	/// Shows the wins one after another, round after round: each lights its symbols and draws its connectors
	/// </summary>
	public class WinLines : Widget
	{
		private PayLines payLines;
		private SlotAnimations slotAnimations;
		private Slotmachine slotmachine;
		private SpriteSheet sheet;
		private WinLineElementInfo[] infos;
		/// <summary>
		/// Position in payLines.WinningLines of the line shown now.
		/// </summary>
		private int index;
		/// <summary>
		/// Time the current line has been on screen; ShowLine sets it back to zero.
		/// </summary>
		private TimeSpan shown;
		private bool feature;
		private bool playing;
		/// <summary>
		/// Stays true after the first pass, so OnAnimationFinished fires once per PlayAnimation
		/// however often the lines loop.
		/// </summary>
		private bool finished;

		/// <summary>
		/// True when the running animation was aborted
		/// </summary>
		public bool Aborted;

		public event EventHandler<WinLineEventArgs> OnWinLineAnimation;
		public event EventHandler OnAnimationFinished;
		public event EventHandler OnAnimationStartLoop;

		public WinLines( IWidgetManager manager, IWidget parent, PayLines payLines, SlotAnimations slotAnimations, Slotmachine slotmachine ) : base( manager, parent )
		{
			this.payLines = payLines;
			this.slotAnimations = slotAnimations;
			this.slotmachine = slotmachine;
		}

		public void StartLoading()
		{
			sheet = manager.ContentByName( "winanimation" ).Load<SpriteSheet>( "Games/Egypt/WinLines/winlines" );
		}

		public override void UnLoadContent()
		{
			sheet = null;
		}

		/// <summary>
		/// Starts with the first win; a single win (not multi) animates its own symbols
		/// </summary>
		public void PlayAnimation( bool feature, bool multi )
		{
			this.feature = feature;
			Aborted = false;
			finished = false;
			playing = true;
			Visible = true;
			ShowLine( 0 );

			if ( multi )
				return;

			// One cell per reel and row (5 by 3); ToAnimationMap marks the cells of the first win
			// with a nonzero value.
			int[,] map = new int[5, 3];
			payLines.WinningLines[0].ToAnimationMap( ref map, true, feature );
			for ( int reel = 0; reel < 5; reel++ )
				for ( int row = 0; row < 3; row++ )
					if ( map[reel, row] != 0 )
					{
						slotAnimations.Animate( reel, row, AnimationHelper.WinPatternToType( slotmachine.StopValues.GetValues( reel, row ), true ), true, false );
						slotmachine.SlotLines[reel].SetAnimation( row, true );
					}
		}

		public void StopAnimation()
		{
			playing = false;
			Visible = false;
		}

		/// <summary>
		/// Ends the round at once; with autostart the animation stops too
		/// </summary>
		public void AbortAnimation( bool autostart )
		{
			// Set before NextRound so OnAnimationFinished handlers can already read it.
			Aborted = true;
			if ( autostart )
				StopAnimation();
			NextRound();
		}

		public override void Update( GameTime gameTime )
		{
			if ( !playing )
				return;

			shown += gameTime.ElapsedGameTime;
			if ( shown.TotalMilliseconds < WinLinesHelper.LineDuration )
				return;

			// With WinCount 3 the lines go 0, 1, 2, then NextRound restarts at 0.
			if ( index + 1 < payLines.WinCount )
				ShowLine( index + 1 );
			else
				NextRound();
		}

		public override void Draw( SpriteBatch spriteBatch )
		{
			SpriteBatchExtension.Begin( spriteBatch );
			// An entry whose Line is 0 has no connector and is skipped; each sprite is centred on
			// DrawPosition by using half its rectangle size as origin.
			foreach ( WinLineElementInfo info in infos )
				if ( info.Line != 0 )
				{
					Rectangle rect = WinLinesHelper.WinLineElementRect( sheet, info.Element );
					spriteBatch.Draw( sheet.Texture, info.DrawPosition, rect, Color.White, 0, rect.Size.ToVector2() / 2, 1, SpriteEffects.None, 0 );
				}
			spriteBatch.End();
		}

		private void NextRound()
		{
			if ( !finished )
			{
				finished = true;
				if ( OnAnimationFinished != null )
					OnAnimationFinished( this, EventArgs.Empty );
			}

			// Reached after StopAnimation or an abort with autostart, which ends the loop here.
			if ( !playing )
				return;

			if ( OnAnimationStartLoop != null )
				OnAnimationStartLoop( this, EventArgs.Empty );
			ShowLine( 0 );
		}

		private void ShowLine( int line )
		{
			index = line;
			shown = TimeSpan.Zero;
			// A fresh array for each line, so connectors of the previous line never stay behind.
			infos = new WinLineElementInfo[5];
			WinLinesHelper.CalcDrawPositions( slotmachine, payLines.WinningLines[line], ref infos );
			slotmachine.SwitchLightByLine( payLines.WinningLines[line], feature );

			if ( OnWinLineAnimation != null )
				OnWinLineAnimation( this, new WinLineEventArgs( payLines.WinningLines[line] ) );
		}
	}
}
