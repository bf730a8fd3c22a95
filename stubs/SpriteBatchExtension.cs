// Stand-in for the maker's RENNONEX framework (not available): begins a sprite batch for the 1280×720 window.
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.SpriteBatchExt
{
	public static class SpriteBatchExtension
	{
		public static void Begin( SpriteBatch spriteBatch )
		{
			spriteBatch.Begin();
		}

		public static void Begin( SpriteBatch spriteBatch, SpriteSortMode sort, BlendState blend, SamplerState sampler, DepthStencilState depthStencil, RasterizerState rasterizer )
		{
			spriteBatch.Begin( sort, blend, sampler, depthStencil, rasterizer );
		}
	}
}
