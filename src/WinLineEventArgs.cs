using System;
using Egypt.Logic;

namespace Egypt.Reels
{
	/// <summary>
	/// The win the win line animation shows now
	/// </summary>
	public class WinLineEventArgs : EventArgs
	{
		public PayLine PayLine;

		public WinLineEventArgs( PayLine payLine )
		{
			PayLine = payLine;
		}
	}
}
