using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the game's music (BGM) and ambience (AFX) by key from the tracks list, each track type on
/// its own AudioSource (a child named after the type). FADE fades out what plays, then fades the
/// new track in, over fadeTime seconds; INSTANT switches at once. A source plays at master volume
/// times its channel volume (BGM: bgm, AFX and SFX: sfx), or silent when muted. An unknown key
/// only logs a warning.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	public List<AudioTrack> tracks = new List<AudioTrack>();
	public float fadeTime = 1f;

	private float m_masterVolume = 1f;
	private float m_bgmVolume = 1f;
	private float m_sfxVolume = 1f;
	private bool m_mute;

	private AudioSource[] m_sources;
	// Raised by every play or stop on a source, so an older fade on it stops.
	private int[] m_fadeVersions;

	protected AudioManager()
	{
	}

	void Awake()
	{
		int count = System.Enum.GetValues(typeof(TRACK_TYPE)).Length;
		m_sources = new AudioSource[count];
		m_fadeVersions = new int[count];
		for (int i = 0; i < count; i++)
		{
			GameObject sourceObject = new GameObject(((TRACK_TYPE)i).ToString());
			sourceObject.transform.parent = transform;
			m_sources[i] = sourceObject.AddComponent<AudioSource>();
			m_sources[i].loop = (TRACK_TYPE)i != TRACK_TYPE.SFX;
			m_sources[i].volume = TargetVolume((TRACK_TYPE)i);
		}
	}

	public static void PlayBGM(string key, TRANSITION transition)
	{
		instance.Play(key, TRACK_TYPE.BGM, transition);
	}

	public static void PlayAFX(string key, TRANSITION transition)
	{
		instance.Play(key, TRACK_TYPE.AFX, transition);
	}

	public static void StopAFX(TRANSITION transition)
	{
		instance.Stop(TRACK_TYPE.AFX, transition);
	}

	public static void StopAll(TRANSITION transition)
	{
		foreach (TRACK_TYPE type in System.Enum.GetValues(typeof(TRACK_TYPE)))
		{
			instance.Stop(type, transition);
		}
	}

	public static void SetMasterVolume(float volume)
	{
		instance.m_masterVolume = volume;
		instance.ApplyVolumes();
	}

	public static void SetBGMVolume(float volume)
	{
		instance.m_bgmVolume = volume;
		instance.ApplyVolumes();
	}

	public static void SetSFXVolume(float volume)
	{
		instance.m_sfxVolume = volume;
		instance.ApplyVolumes();
	}

	public static void SetMute(bool mute)
	{
		instance.m_mute = mute;
		instance.ApplyVolumes();
	}

	private float TargetVolume(TRACK_TYPE type)
	{
		if (m_mute)
		{
			return 0f;
		}
		return m_masterVolume * (type == TRACK_TYPE.BGM ? m_bgmVolume : m_sfxVolume);
	}

	/// <summary>
	/// Sets every source to its volume at once; a running fade takes over again next frame.
	/// </summary>
	private void ApplyVolumes()
	{
		for (int i = 0; i < m_sources.Length; i++)
		{
			m_sources[i].volume = TargetVolume((TRACK_TYPE)i);
		}
	}

	private void Play(string key, TRACK_TYPE type, TRANSITION transition)
	{
		AudioTrack track = tracks.Find(t => t.key == key && t.trackType == type);
		if (track == null)
		{
			Debug.LogWarning("[AudioManager.cs] No " + type + " track with key " + key + ".");
			return;
		}

		int version = ++m_fadeVersions[(int)type];
		AudioSource source = m_sources[(int)type];
		if (transition == TRANSITION.FADE)
		{
			StartCoroutine(FadeToClip(source, type, version, track.clip));
		}
		else
		{
			// The same clip already playing keeps playing from where it is.
			if (!source.isPlaying || source.clip != track.clip)
			{
				source.PlayClip(track.clip);
			}
			source.volume = TargetVolume(type);
		}
	}

	private void Stop(TRACK_TYPE type, TRANSITION transition)
	{
		int version = ++m_fadeVersions[(int)type];
		AudioSource source = m_sources[(int)type];
		if (transition == TRANSITION.FADE && source.isPlaying)
		{
			StartCoroutine(FadeOutAndStop(source, type, version));
		}
		else
		{
			source.Stop();
		}
	}

	/// <summary>
	/// Fades out another clip that is playing, starts clip, and fades it in to its volume.
	/// </summary>
	private IEnumerator FadeToClip(AudioSource source, TRACK_TYPE type, int version, AudioClip clip)
	{
		if (source.isPlaying && source.clip != clip)
		{
			yield return StartCoroutine(FadeVolume(source, type, version, false));
		}
		if (m_fadeVersions[(int)type] != version)
		{
			yield break;
		}
		if (!source.isPlaying || source.clip != clip)
		{
			source.volume = 0f;
			source.PlayClip(clip);
		}
		yield return StartCoroutine(FadeVolume(source, type, version, true));
	}

	private IEnumerator FadeOutAndStop(AudioSource source, TRACK_TYPE type, int version)
	{
		yield return StartCoroutine(FadeVolume(source, type, version, false));
		if (m_fadeVersions[(int)type] == version)
		{
			source.Stop();
		}
	}

	/// <summary>
	/// Moves the volume from where it is to the channel volume (fadeIn) or to 0 over fadeTime,
	/// unless a newer play or stop on the source takes over.
	/// </summary>
	private IEnumerator FadeVolume(AudioSource source, TRACK_TYPE type, int version, bool fadeIn)
	{
		float start = source.volume;
		float elapsed = 0f;
		while (elapsed < fadeTime)
		{
			yield return null;
			if (m_fadeVersions[(int)type] != version)
			{
				yield break;
			}
			elapsed += Time.unscaledDeltaTime;
			float goal = fadeIn ? TargetVolume(type) : 0f;
			source.volume = start + (goal - start) * Mathf.Clamp01(elapsed / fadeTime);
		}
		source.volume = fadeIn ? TargetVolume(type) : 0f;
	}
}
