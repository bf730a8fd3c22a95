using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace Egypt.Reels
{
	/// <summary>
	/// The layer over the reels; SlotAnimations.DrawOverlay draws it
	/// </summary>
	public class SlotAnimationsOverlay : Widget
	{
		public SlotAnimationsOverlay( IWidgetManager manager, IWidget parent, SlotAnimations slotAnimations ) : base( manager, parent )
		{
		}
	}
}
