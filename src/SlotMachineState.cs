/*
 * The slot machine's states; a press acts on Ready, Spinning and Animation.
 */
namespace Egypt.Reels
{
	public enum SlotMachineState
	{
		Ready,
		Starting,
		Spinning,
		Finished,
		Animation
	}
}
