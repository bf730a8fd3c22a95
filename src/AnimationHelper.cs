using Egypt.Logic;

namespace Egypt.Reels
{
	public static class AnimationHelper
	{
		/// <summary>
		/// Wilds and scatters have animations of their own; the plain symbols get one only with allSymbols
		/// </summary>
		public static SlotAnimationType WinPatternToType( int symbol, bool allSymbols )
		{
			if ( symbol == PayLines.Wild )
				return SlotAnimationType.Wild;
			if ( symbol == PayLines.Scatter )
				return SlotAnimationType.Scatter;
			return allSymbols ? SlotAnimationType.Symbol : SlotAnimationType.None;
		}
	}
}
