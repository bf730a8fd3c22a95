using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;

namespace Egypt.Core.Particles
{
	/// <summary>
	/// A soft glow drifting out of the middle of the reels
	/// </summary>
	public class GlowParticles : ParticleSystem
	{
		public GlowParticles( IWidgetManager manager, IWidget parent ) : base( manager, parent )
		{
			emitRate = 30;
		}

		protected override Particle Emit()
		{
			return new Particle
			{
				Position = new Vector2( 640, 330 ),
				Velocity = new Vector2( CasinoRNG.GetNumberRange( -150, 150 ), CasinoRNG.GetNumberRange( -100, 100 ) ),
				Color = Color.LightYellow * 0.3f,
				Size = 48,
				Life = 2
			};
		}
	}
}
