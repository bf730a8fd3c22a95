namespace Egypt.Reels
{
	/// <summary>
	/// The connector pieces between two reels, by their index in the win line sheet
	/// </summary>
	public enum WinLineElement
	{
		wleNormal,
		wleLeftLong,
		wleLeftShort,
		wleRightLong,
		wleRightShort
	}
}
