// Stand-in for the sprite sheet runtime of an old XNA sample (not available): a texture cut into rectangles.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
	public class SpriteSheet
	{
		private List<Rectangle> rectangles;

		public Texture2D Texture;

		public SpriteSheet( Texture2D texture, List<Rectangle> rectangles )
		{
			Texture = texture;
			this.rectangles = rectangles;
		}

		public int Count { get { return rectangles.Count; } }

		public Rectangle SourceRectangle( int index )
		{
			return rectangles[index];
		}
	}

	/// <summary>
	/// Reads a sprite sheet: the texture object, the count of rectangles, then each as x, y, width, height
	/// </summary>
	public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
	{
		protected override SpriteSheet Read( ContentReader input, SpriteSheet existingInstance )
		{
			Texture2D texture = input.ReadObject<Texture2D>();
			List<Rectangle> rectangles = new List<Rectangle>();
			for ( int count = input.ReadInt32(); count > 0; count-- )
				rectangles.Add( new Rectangle( input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32() ) );
			return new SpriteSheet( texture, rectangles );
		}
	}
}
