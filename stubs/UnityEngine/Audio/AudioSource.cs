// Unity の AudioSource の代役. 音は鳴らさない. ループ再生は Stop まで続き, ループしない再生は長さ 0 のクリップなのですぐ終わる.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		bool playing, paused;

		public bool isPlaying => playing && !paused && loop && clip != null;

		public void Play() { playing = true; paused = false; }
		public void Stop() => playing = false;
		public void Pause() => paused = true;
		public void UnPause() => paused = false;
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}
}
