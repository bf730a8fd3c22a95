// Stand-in for the maker's RENNONEX framework and the audio device (not available): plays nothing,
// keeps what would play so it can be read.
namespace RENNONEX.Core
{
	/// <summary>
	/// Keeps the music that plays and the last sound played
	/// </summary>
	public class SoundManager
	{
		public string Music;
		public string Sound;

		public void PlaySound( string name, bool loop )
		{
			Sound = name;
		}

		public void PlayMusic( string name, bool loop )
		{
			Music = name;
		}

		public void StopMusic( string name )
		{
			if ( Music == name )
				Music = null;
		}
	}
}
