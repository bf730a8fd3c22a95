using Microsoft.Xna.Framework;

namespace Egypt.Reels
{
	/// <summary>
	/// The size of one symbol on a reel: three fill the 222 × 564 reel window
	/// </summary>
	public static class ReelInfo
	{
		public const int Width = 222;
		public const int Height = 188;
		public const int ScaledWidth = Width;
		public const int ScaledHeight = Height;

		public static readonly Vector2 ReelOffset = Vector2.Zero;
	}
}
