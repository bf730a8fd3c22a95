// Stand-in for the maker's RENNONEX framework (not available): a widget that shows one texture.
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Core.Widgets
{
	/// <summary>
	/// Draws the texture TextureName at its position
	/// </summary>
	public class TextureWidget : Widget
	{
		private Texture2D texture;

		public string TextureName;

		/// <summary>
		/// True when the owner loads the texture with ManualLoadContent
		/// </summary>
		public bool ManualLoading;

		public TextureWidget( IWidgetManager manager, IWidget parent ) : base( manager, parent )
		{
		}

		public override void LoadContent( ContentManager content )
		{
			if ( !ManualLoading )
				ManualLoadContent( content );
		}

		public void ManualLoadContent( ContentManager content )
		{
			texture = content.Load<Texture2D>( TextureName );
		}

		public override void UnLoadContent()
		{
			texture = null;
		}

		public override void Draw( SpriteBatch spriteBatch )
		{
			if ( texture == null )
				return;

			SpriteBatchExtension.Begin( spriteBatch );
			spriteBatch.Draw( texture, Position, FadeColor );
			spriteBatch.End();
		}
	}
}
