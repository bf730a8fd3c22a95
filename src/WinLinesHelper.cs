/*
 * Supports drawing win lines. A struct pairs a line-segment sprite with its draw position and line
 * number. Helpers give the duration of one round of wins, map segment kinds to sprite-sheet
 * rectangles, and pick a segment for each reel-to-reel step of a payline.
 */
using Egypt.Logic;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace Egypt.Reels
{
	internal struct WinLineElementInfo
	{
		public WinLineElement Element;
		public Vector2 DrawPosition;
		public int Line;

		public WinLineElementInfo( WinLineElement element, Vector2 drawPosition, int line )
		{
			Element = element;
			DrawPosition = drawPosition;
			Line = line;
		}
	}

	class WinLinesHelper
	{
		/// <summary>
		/// Milliseconds each win is shown
		/// </summary>
		public const int LineDuration = 1000;

		/// <summary>
		/// Milliseconds of one round of win lines
		/// </summary>
		public static double WinAnimationDuration( PayLines payLines )
		{
			// One second per win: 3 wins give 3000 ms.
			return payLines.WinCount * LineDuration;
		}

		public static Rectangle WinLineElementRect( SpriteSheet sheet, WinLineElement element )
		{
			// The segment enum value is used directly as the sprite index.
			return sheet.SourceRectangle( (int)element );
		}

		public static void CalcDrawPositions( Slotmachine slotmachine, PayLine payline, ref WinLineElementInfo[] infos )
		{
			// Scatter wins have no line, so infos is left untouched.
			if ( payline.Scatter )
				return;

			Vector2[] indexMap = new Vector2[5];
			payline.ToIndexMap( ref indexMap );

			for ( int i = indexMap.GetLowerBound( 0 ); i <= indexMap.GetUpperBound( 0 ); i++ )
			{
				Vector2 index = indexMap[i];
				// Segments start just right of the reel, at its scaled width plus 9, and at the
				// row's y.
				Vector2 position = new Vector2( slotmachine.SlotLines[(int)index.X].SlotX + ReelInfo.ScaledWidth + 9, slotmachine.SlotLines[(int)index.X].SlotY( (int)index.Y ) );

				// The last reel has no following step, so only entries 0 to 3 are written.
				if ( i + 1 > indexMap.GetUpperBound( 0 ) )
				{
					break;
				}
				Vector2 nextIndex = indexMap[i + 1];

				// If the row rises by 1 the segment is wleLeftShort, by 2 wleLeftLong. If it falls
				// by 1 it is wleRightShort, by 2 wleRightLong, and an equal row gives wleNormal.
				// Each is offset in y by the height its shape needs.
				if ( nextIndex.Y != index.Y )
				{
					if ( nextIndex.Y > index.Y )
					{
						if ( nextIndex.Y - index.Y > 1 )
						{
							infos[i] = new WinLineElementInfo( WinLineElement.wleLeftLong, new Vector2( position.X, position.Y + ReelInfo.ScaledHeight + ( ReelInfo.ScaledHeight / 2 ) ), payline.Line );
						}
						else
						{
							infos[i] = new WinLineElementInfo( WinLineElement.wleLeftShort, new Vector2( position.X, position.Y + ReelInfo.ScaledHeight ), payline.Line );
						}
					}
					else
					{
						if ( index.Y - nextIndex.Y > 1 )
						{
							infos[i] = new WinLineElementInfo( WinLineElement.wleRightLong, new Vector2( position.X, position.Y - ( ReelInfo.ScaledHeight / 2 ) ), payline.Line );
						}
						else
						{
							infos[i] = new WinLineElementInfo( WinLineElement.wleRightShort, position, payline.Line );
						}
					}
				}
				else
					infos[i] = new WinLineElementInfo( WinLineElement.wleNormal, new Vector2( position.X, position.Y + ( ReelInfo.ScaledHeight / 2 ) ), payline.Line );
			}
		}
	}
}
