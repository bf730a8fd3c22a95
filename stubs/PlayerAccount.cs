// Stand-in for the casino account's payout check (not available): wins are allowed unless a test says otherwise.
namespace RENNONEX.Core.Logic
{
	public static class PlayerAccount
	{
		/// <summary>
		/// True while the account allows wins
		/// </summary>
		public static bool CheckRTP = true;
	}
}
