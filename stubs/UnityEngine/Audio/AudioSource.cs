// Unity の AudioSource の代役. 設定を持つだけで, 音は鳴らさない.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;

		/// <summary>
		/// These calls keep no playback state, whereas Unity's start, stop and pause real playback.
		/// </summary>
		public void Play() { }
		public void Stop() { }
		public void Pause() { }
		public void UnPause() { }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}
}
