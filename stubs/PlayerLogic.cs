// Stand-in for the maker's RENNONEX framework (not available): the player's values in a game.
namespace RENNONEX.Objects
{
	public class PlayerLogic
	{
		/// <summary>
		/// The stake of one game
		/// </summary>
		public int Einsatz;

		/// <summary>
		/// The win already shown before this game's win is counted up
		/// </summary>
		public int PunkteGewinn;
	}
}
