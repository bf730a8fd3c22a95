using Egypt.Reels;
using RENNONEX.Objects;

namespace Egypt.Objects
{
	/// <summary>
	/// The player at the slot machine
	/// </summary>
	public class Player
	{
		private Slotmachine slotmachine;

		public PlayerLogic Logic = new PlayerLogic();

		/// <summary>
		/// The free games the player is shown
		/// </summary>
		public int Freispiele;

		public Player( Slotmachine slotmachine )
		{
			this.slotmachine = slotmachine;
		}

		/// <summary>
		/// Brings the free games shown up to date with the slot machine
		/// </summary>
		public void ActionUpdateFreispiele()
		{
			Freispiele = slotmachine.FreeGames;
		}
	}
}
