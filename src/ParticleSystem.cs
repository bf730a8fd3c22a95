/*
 * Keeps the particles of a widget whose subclass makes each one in Emit. While Visible, Update
 * turns emitRate into whole particles, moves each by gravity and velocity, ages it and removes it
 * once Age reaches Life. Draw opens its own additive batch with the texture from
 * ManualLoadContent. Stop hides the system and drops its particles.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace Egypt.Core.Particles
{
	/// <summary>
	/// The base of the big-win particles: emits while started, moves, fades and draws them additively
	/// </summary>
	public abstract class ParticleSystem : Widget
	{
		protected class Particle
		{
			public Vector2 Position;
			public Vector2 Velocity;
			public Color Color;
			public float Size;
			public float Age;
			public float Life;
		}

		private List<Particle> particles = new List<Particle>();
		private Texture2D texture;
		private float toEmit;

		protected float emitRate;			// particles per second
		protected Vector2 gravity;			// pixels per second²

		protected ParticleSystem( IWidgetManager manager, IWidget parent ) : base( manager, parent )
		{
		}

		public void ManualLoadContent( ContentManager content )
		{
			texture = content.Load<Texture2D>( "Core/Textures/blank" );
		}

		public override void UnLoadContent()
		{
			texture = null;
		}

		public void Start()
		{
			Visible = true;
		}

		public void Stop()
		{
			Visible = false;
			particles.Clear();
		}

		protected abstract Particle Emit();

		public override void Update( GameTime gameTime )
		{
			if ( !Visible )
				return;

			float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
			// The fraction left over carries to the next frame: at 40 a second and 16 ms frames,
			// 0.64 is kept, then 1.28 gives one particle and keeps 0.28.
			for ( toEmit += emitRate * seconds; toEmit >= 1; toEmit-- )
				particles.Add( Emit() );

			foreach ( Particle particle in particles )
			{
				particle.Velocity += gravity * seconds;
				particle.Position += particle.Velocity * seconds;
				particle.Age += seconds;
			}
			particles.RemoveAll( particle => particle.Age >= particle.Life );
		}

		public override void Draw( SpriteBatch spriteBatch )
		{
			if ( !Visible )
				return;

			SpriteBatchExtension.Begin( spriteBatch, SpriteSortMode.Deferred, BlendState.Additive, null, null, null );
			// The colour is scaled by 1 − Age/Life, so a particle halfway through its life draws
			// at half strength.
			foreach ( Particle particle in particles )
				spriteBatch.Draw( texture, particle.Position, null, particle.Color * ( 1 - particle.Age / particle.Life ), 0, new Vector2( 0.5f ), particle.Size, SpriteEffects.None, 0 );
			spriteBatch.End();
		}
	}
}
