// Stand-in for the maker's RENNONEX framework (not available): the widget manager of a MonoGame game.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core
{
	/// <summary>
	/// Serves the widgets of one game
	/// </summary>
	public class WidgetManager : IWidgetManager
	{
		private Game game;
		private Dictionary<string, ContentManager> contents = new Dictionary<string, ContentManager>();

		public WidgetManager( Game game )
		{
			this.game = game;
			Timer = new Timer();
			SoundManager = new SoundManager();
		}

		public GraphicsDevice GraphicsDevice { get { return game.GraphicsDevice; } }
		public Timer Timer { get; private set; }
		public SoundManager SoundManager { get; private set; }
		public bool InGameLoading { get; set; }

		public ContentManager ContentByName( string name )
		{
			lock ( contents )
			{
				if ( !contents.ContainsKey( name ) )
					contents[name] = new ContentManager( game.Services, "Content" );
				return contents[name];
			}
		}

		/// <summary>
		/// Advances the timers by the game time
		/// </summary>
		public void Update( GameTime gameTime )
		{
			Timer.Update( gameTime );
		}
	}
}
