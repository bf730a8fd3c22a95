/*
 * Throws sparks in bursts that share one random centre and colour; at 80 sparks a second, a burst
 * of about 40 lasts about half a second. Each spark flies out at a random angle and speed, sags
 * under light gravity and fades over 1.2 seconds.
 */
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;

namespace Egypt.Core.Particles
{
	/// <summary>
	/// Bursts of sparks, each at a random place in a random colour
	/// </summary>
	public class ParticleFireWorks : ParticleSystem
	{
		private const int BurstSize = 40;

		private static readonly Color[] colors = { Color.Red, Color.Lime, Color.Cyan, Color.Magenta, Color.Yellow };

		private int burstLeft;
		private Vector2 burstCenter;
		private Color burstColor;

		public ParticleFireWorks( IWidgetManager manager, IWidget parent ) : base( manager, parent )
		{
			emitRate = 80;
			gravity = new Vector2( 0, 120 );
		}

		public void StartWin()
		{
			Start();
		}

		protected override Particle Emit()
		{
			// The check reads burstLeft before the decrement, so a spark that finds it at zero
			// opens a new burst.
			if ( burstLeft-- <= 0 )
			{
				burstLeft = BurstSize;
				burstCenter = new Vector2( CasinoRNG.GetNumberRange( 150, 1130 ), CasinoRNG.GetNumberRange( 100, 400 ) );
				burstColor = colors[CasinoRNG.GetNumberRange( 0, colors.Length - 1 )];
			}

			float angle = MathHelper.ToRadians( CasinoRNG.GetNumberRange( 0, 359 ) );
			return new Particle
			{
				Position = burstCenter,
				Velocity = new Vector2( (float)System.Math.Cos( angle ), (float)System.Math.Sin( angle ) ) * CasinoRNG.GetNumberRange( 80, 220 ),
				Color = burstColor,
				Size = 6,
				Life = 1.2f
			};
		}
	}
}
