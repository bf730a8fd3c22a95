/*
 * The kinds of win animation; None means the symbol gets none.
 */
namespace Egypt.Reels
{
	public enum SlotAnimationType
	{
		None,
		Symbol,
		Wild,
		Scatter
	}
}
