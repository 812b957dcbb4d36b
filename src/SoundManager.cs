/*
 * Plays BGM through one looping source, SE and voice through two channels per type, and each
 * looped SE path through its own extra source. Volume and on/off are stored per type under a tag
 * plus the type name; ApplyVolume pushes them onto the sources whenever a volume, enable flag or
 * BGM fade changes. BGM fades run as a single coroutine held in fadeCoroutine, which every BGM
 * call stops first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BGM・SE・ボイスの再生。音量とオンオフは種類ごとに保存する。
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	static readonly string VolumeTag = "SoundVolume"; // + SoundType
	static readonly string EnabledTag = "SoundEnabled"; // + SoundType
	// チャンネル0は重ねて鳴らし、それ以外は前の音を止めて鳴らす
	const int ChannelCount = 2;

	AudioSource bgmSource;
	string bgmPath;
	/// <summary>
	/// bgmVolume is the per-track level and bgmFade the fade factor; the BGM source plays at their
	/// product times the type volume, e.g. 0.8 × 0.5 × 0.5 = 0.2.
	/// </summary>
	float bgmVolume = 1f;
	float bgmFade = 1f;
	Coroutine fadeCoroutine;
	readonly Dictionary<SoundType, AudioSource[]> channelDictionary = new Dictionary<SoundType, AudioSource[]>();
	readonly Dictionary<string, AudioSource> seLoopDictionary = new Dictionary<string, AudioSource>();
	readonly Dictionary<SoundType, float> volumeDictionary = new Dictionary<SoundType, float>();
	readonly Dictionary<SoundType, bool> enabledDictionary = new Dictionary<SoundType, bool>();

	void Awake()
	{
		// A duplicate instance is destroyed by CheckInstance and must not add sources.
		if (CheckInstance())
		{
			return;
		}
		bgmSource = gameObject.AddComponent<AudioSource>();
		bgmSource.loop = true;
		foreach (SoundType type in new[] { SoundType.BGM, SoundType.SE, SoundType.Voice })
		{
			// Keys are the tag plus the enum name, e.g. SoundVolumeBGM; a missing key means full
			// volume and enabled.
			volumeDictionary[type] = DataManager.LoadOrDefault(VolumeTag + type, 1f);
			enabledDictionary[type] = DataManager.LoadOrDefault(EnabledTag + type, true);
			var sources = new AudioSource[ChannelCount];
			for (int i = 0; i < ChannelCount; i++)
			{
				sources[i] = gameObject.AddComponent<AudioSource>();
			}
			channelDictionary[type] = sources;
		}
		ApplyVolume();
	}

	//| BGM

	public void PlayBGM(string path)
	{
		this.SafeStopCoroutine(fadeCoroutine);
		bgmPath = path;
		bgmVolume = 1f;
		bgmFade = 1f;
		ApplyVolume();
		bgmSource.clip = Resources.Load<AudioClip>(path);
		bgmSource.loop = true;
		bgmSource.Play();
	}

	/// <summary>
	/// 今のBGMを前半でフェードアウトし、後半で新しいBGMをフェードインする。同じBGMなら何もしない。
	/// </summary>
	public void ChangeFadeBGM(string path, float duration, float volume, bool isLoop)
	{
		// Requesting the current path does nothing, so repeated calls don't restart the track.
		if (path == bgmPath)
		{
			return;
		}
		bgmPath = path;
		this.SafeStopCoroutine(fadeCoroutine);
		// Starting from the current fade lets a change that interrupts another fade continue from
		// the level it had reached instead of jumping.
		var fromFade = bgmFade;
		fadeCoroutine = this.CallLerpRealtime(duration * 0.5f, t => SetFade(fromFade * (1f - t)), () =>
		{
			bgmVolume = volume;
			bgmSource.clip = Resources.Load<AudioClip>(path);
			bgmSource.loop = isLoop;
			bgmSource.Play();
			// The second half passes t straight to SetFade, raising the new track from silence.
			fadeCoroutine = this.CallLerpRealtime(duration * 0.5f, SetFade);
		});
	}

	/// <summary>
	/// BGMとループSEをフェードアウトして止める。
	/// </summary>
	public void StopAllFade(float duration)
	{
		this.SafeStopCoroutine(fadeCoroutine);
		var fromFade = bgmFade;
		fadeCoroutine = this.CallLerpRealtime(duration, t => SetFade(fromFade * (1f - t)), () =>
		{
			bgmSource.Stop();
			bgmPath = null;
			// Keys are copied because StopSELoop removes entries, which would break enumeration of
			// the dictionary itself.
			foreach (var path in new List<string>(seLoopDictionary.Keys))
			{
				StopSELoop(path);
			}
		});
	}

	public void PauseBGM()
	{
		bgmSource.Pause();
	}

	public void ReplayBGM()
	{
		bgmSource.UnPause();
	}

	void SetFade(float fade)
	{
		bgmFade = fade;
		ApplyVolume();
	}

	//| SE・ボイス

	public void PlaySE(string path, int channel = 0, float volume = 1f, float pitch = 1f)
	{
		Play(SoundType.SE, path, channel, volume, pitch);
	}

	public void PlayVoice(string path, int channel = 0, float volume = 1f, float pitch = 1f)
	{
		Play(SoundType.Voice, path, channel, volume, pitch);
	}

	void Play(SoundType type, string path, int channel, float volume, float pitch)
	{
		if (!IsEnabled(type))
		{
			return;
		}
		var source = channelDictionary[type][channel];
		// channel indexes the two-source array, so only 0 and 1 are valid.
		if (channel > 0)
		{
			source.Stop();
		}
		source.pitch = pitch;
		source.PlayOneShot(Resources.Load<AudioClip>(path), volume);
	}

	public void PlaySELoop(string path, float volume)
	{
		// Stopping first keeps at most one looping source per path.
		StopSELoop(path);
		var source = gameObject.AddComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>(path);
		source.loop = true;
		// The loop's level is the SE volume times the given factor, or zero while SE is disabled.
		source.volume = GetEffectiveVolume(SoundType.SE) * volume;
		source.Play();
		seLoopDictionary[path] = source;
	}

	public void StopSELoop(string path)
	{
		AudioSource source;
		if (seLoopDictionary.TryGetValue(path, out source))
		{
			source.Stop();
			// The source component is destroyed, not reused, so each PlaySELoop adds a fresh one.
			Destroy(source);
			seLoopDictionary.Remove(path);
		}
	}

	public void StopSE()
	{
		foreach (var source in channelDictionary[SoundType.SE])
		{
			source.Stop();
		}
		foreach (var path in new List<string>(seLoopDictionary.Keys))
		{
			StopSELoop(path);
		}
	}

	//| 音量

	public float GetVolume(SoundType type)
	{
		return volumeDictionary[type];
	}

	public bool IsEnabled(SoundType type)
	{
		return enabledDictionary[type];
	}

	/// <summary>
	/// すぐに反映する。保存は SaveVolume* で行う。
	/// </summary>
	public void ChangeVolume(SoundType type, float volume)
	{
		volumeDictionary[type] = volume;
		ApplyVolume();
	}

	public void EnabledSound(SoundType type, bool enabled)
	{
		enabledDictionary[type] = enabled;
		// Unlike volume, the on/off flag is saved immediately.
		DataManager.Save(EnabledTag + type, enabled);
		ApplyVolume();
	}

	public void SaveVolumeBGM()
	{
		DataManager.Save(VolumeTag + SoundType.BGM, volumeDictionary[SoundType.BGM]);
	}

	public void SaveVolumeSE()
	{
		DataManager.Save(VolumeTag + SoundType.SE, volumeDictionary[SoundType.SE]);
	}

	public void SaveVolumeVoice()
	{
		DataManager.Save(VolumeTag + SoundType.Voice, volumeDictionary[SoundType.Voice]);
	}

	float GetEffectiveVolume(SoundType type)
	{
		// A disabled type plays at zero rather than losing its stored level, so enabling it again
		// restores that level.
		return IsEnabled(type) ? volumeDictionary[type] : 0f;
	}

	void ApplyVolume()
	{
		bgmSource.volume = bgmVolume * bgmFade * GetEffectiveVolume(SoundType.BGM);
		foreach (var pair in channelDictionary)
		{
			foreach (var source in pair.Value)
			{
				source.volume = GetEffectiveVolume(pair.Key);
			}
		}
	}
}
