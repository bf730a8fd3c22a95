/*
 * Rains gold coins from 20 pixels above the top edge, at random places across the 1280-pixel
 * width; gravity speeds their fall, and each coin fades out over 2.5 seconds.
 */
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;

namespace Egypt.Core.Particles
{
	/// <summary>
	/// Gold coins raining over the screen
	/// </summary>
	public class CoinParticles : ParticleSystem
	{
		public CoinParticles( IWidgetManager manager, IWidget parent ) : base( manager, parent )
		{
			emitRate = 40;
			gravity = new Vector2( 0, 400 );
		}

		protected override Particle Emit()
		{
			return new Particle
			{
				Position = new Vector2( CasinoRNG.GetNumberRange( 0, 1280 ), -20 ),
				Velocity = new Vector2( CasinoRNG.GetNumberRange( -60, 60 ), CasinoRNG.GetNumberRange( 50, 200 ) ),
				Color = Color.Gold,
				Size = 20,
				Life = 2.5f
			};
		}
	}
}
