// Stand-in for the maker's RENNONEX framework (not available): the casino's random numbers.
using System;

namespace RENNONEX.Core.RNG
{
	public static class CasinoRNG
	{
		/// <summary>
		/// A random number from min to max, both included
		/// </summary>
		public static int GetNumberRange( int min, int max )
		{
			return Random.Shared.Next( min, max + 1 );
		}
	}
}
