// Stand-in for the maker's RENNONEX framework (not available): what a widget gets from its manager.
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.Interfaces
{
	/// <summary>
	/// The services the widgets share: graphics, timers, sound and content
	/// </summary>
	public interface IWidgetManager
	{
		GraphicsDevice GraphicsDevice { get; }
		Timer Timer { get; }
		SoundManager SoundManager { get; }

		/// <summary>
		/// True while content is loaded in the background
		/// </summary>
		bool InGameLoading { get; set; }

		/// <summary>
		/// A content manager of its own for each name, so it can be unloaded as a whole
		/// </summary>
		ContentManager ContentByName( string name );
	}
}
