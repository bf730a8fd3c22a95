using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;

namespace Egypt.Reels
{
	/// <summary>
	/// Draws the animated symbols of a win at their reel positions
	/// </summary>
	public class SlotAnimations : Widget
	{
		private class Entry
		{
			public SlotAnimationType Type;
			public bool Loop;
			public bool Multi;
			public int StartFrame;
		}

		private AnimationPlayer aniPlayer;
		private List<SlotLine> slotLines;
		private Slotmachine slotmachine;
		private Entry[,] entries = new Entry[5, 3];

		public SlotAnimations( IWidgetManager manager, IWidget parent, AnimationPlayer aniPlayer, List<SlotLine> slotLines, Slotmachine slotmachine ) : base( manager, parent )
		{
			this.aniPlayer = aniPlayer;
			this.slotLines = slotLines;
			this.slotmachine = slotmachine;
		}

		/// <summary>
		/// Animates the symbol at reel, row; without loop the frames run once; multi marks a position of several wins
		/// </summary>
		public void Animate( int reel, int row, SlotAnimationType type, bool loop, bool multi )
		{
			entries[reel, row] = new Entry { Type = type, Loop = loop, Multi = multi, StartFrame = aniPlayer.Frame };
		}

		public void Reset()
		{
			Array.Clear( entries );
		}

		public override void UnLoadContent()
		{
			Reset();
		}

		/// <summary>
		/// Draws into the slot machine's batch: each animated symbol with its frame over it
		/// </summary>
		public override void Draw( SpriteBatch spriteBatch )
		{
			SpriteSheet symbols = slotmachine.SheetSymbols;

			for ( int reel = 0; reel < 5; reel++ )
				for ( int row = 0; row < 3; row++ )
					if ( entries[reel, row] != null )
					{
						Rectangle cell = Cell( reel, row, 0 );
						spriteBatch.Draw( symbols.Texture, cell, symbols.SourceRectangle( slotmachine.StopValues.GetValues( reel, row ) ), Color.White );
						DrawFrame( spriteBatch, entries[reel, row], cell );
					}
		}

		/// <summary>
		/// Draws a frame around each position of several wins, over the reel borders
		/// </summary>
		public void DrawOverlay( SpriteBatch spriteBatch )
		{
			SpriteBatchExtension.Begin( spriteBatch );
			for ( int reel = 0; reel < 5; reel++ )
				for ( int row = 0; row < 3; row++ )
					if ( entries[reel, row] != null && entries[reel, row].Multi )
						DrawFrame( spriteBatch, entries[reel, row], Cell( reel, row, 6 ) );
			spriteBatch.End();
		}

		private Rectangle Cell( int reel, int row, int border )
		{
			Rectangle cell = new Rectangle( slotLines[reel].SlotX, slotLines[reel].SlotY( row ), ReelInfo.Width, ReelInfo.Height );
			cell.Inflate( border, border );
			return cell;
		}

		private void DrawFrame( SpriteBatch spriteBatch, Entry entry, Rectangle cell )
		{
			SpriteSheet sheet = aniPlayer.Animation( entry.Type );
			int frame = aniPlayer.Frame - entry.StartFrame;
			frame = entry.Loop ? frame % sheet.Count : Math.Min( frame, sheet.Count - 1 );
			spriteBatch.Draw( sheet.Texture, cell, sheet.SourceRectangle( frame ), Color.White );
		}
	}
}
