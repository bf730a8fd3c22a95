// Stand-in for the maker's RENNONEX framework (not available): the base of every widget.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Widgets
{
	/// <summary>
	/// A widget with content, a fade and its own update and draw; children are updated and drawn by their owner
	/// </summary>
	public class Widget : IWidget
	{
		protected IWidgetManager manager;

		private float fade;
		private float fadeSpeed;

		public bool Visible;
		public bool Enabled = true;
		public Vector2 Position;

		public Widget( IWidgetManager manager, IWidget parent )
		{
			this.manager = manager;
		}

		/// <summary>
		/// White times the fade
		/// </summary>
		public Color FadeColor { get { return Color.White * fade; } }

		public virtual void Initialize()
		{
			DoInitWidget();
		}

		protected virtual void DoInitWidget()
		{
		}

		public virtual void LoadContent( ContentManager content )
		{
		}

		public virtual void UnLoadContent()
		{
		}

		/// <summary>
		/// Advances the fade; a finished fade-out hides the widget
		/// </summary>
		public virtual void Update( GameTime gameTime )
		{
			fade = MathHelper.Clamp( fade + fadeSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds, 0, 1 );
			if ( fade == 0 && fadeSpeed < 0 )
				Visible = false;
		}

		public virtual void Draw( SpriteBatch spriteBatch )
		{
		}

		public virtual void HandleInput( TouchCollection touchState, List<GestureSample> gestures )
		{
		}

		public virtual void FadeInTransition( TimeSpan time )
		{
			Visible = true;
			fadeSpeed = 1 / (float)time.TotalMilliseconds;
		}

		public virtual void FadeOutTransition( TimeSpan time )
		{
			fadeSpeed = -1 / (float)time.TotalMilliseconds;
		}
	}
}
