/*
 * Tests of the game's audio. Each test starts from a reset world, and most first build an
 * AudioManager with two music tracks, one ambience track and one-second fades. They then drive it
 * through the static AudioManager calls or trigger messages and advance frames with
 * TestWorld.Step. Results are read back from the child AudioSource named after each track type,
 * checking the playing clip and a volume of master times channel, sampled partway through a fade
 * and after it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Audio: AudioManager music (BGM) and ambience (AFX) with fades, volumes, mute and
/// StopAll; the ambient zones (AmbientAudioTrigger); AudioSourceExtensions.
/// </summary>
public class AudioTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this reset runs before each one.
	/// </summary>
	public AudioTests()
	{
		TestWorld.Reset();
	}

	static AudioClip Clip(string name)
	{
		// Sixty seconds of mono sound: 44100 * 60 samples at 44100 samples per second.
		return AudioClip.Create(name, 44100 * 60, 1, 44100, false);
	}

	/// <summary>The audio object as a scene sets it up: its tracks by key, fades of one second.</summary>
	static void Audio()
	{
		AudioManager audio = new GameObject("Audio").AddComponent<AudioManager>();
		audio.fadeTime = 1f;
		// A track is found by key and type together: "Menu" and "Main" are music and "City" is
		// ambience.
		audio.tracks.Add(new AudioTrack("Menu", Clip("menu"), TRACK_TYPE.BGM));
		audio.tracks.Add(new AudioTrack("Main", Clip("main"), TRACK_TYPE.BGM));
		audio.tracks.Add(new AudioTrack("City", Clip("city"), TRACK_TYPE.AFX));
	}

	static AudioSource Source(TRACK_TYPE type)
	{
		// Expects exactly one child source named after the type, such as "BGM" or "AFX"; Single
		// throws otherwise.
		return AudioManager.instance.GetComponentsInChildren<AudioSource>().Single(s => s.gameObject.name == type.ToString());
	}

	static string Playing(TRACK_TYPE type)
	{
		AudioSource source = Source(type);
		// A stopped or never-started source reads as null, not as the name of its last clip.
		return source.isPlaying ? source.clip.name : null;
	}

	/// <summary>An ambience zone; the physics engine would call its trigger handlers.</summary>
	static GameObject Zone(string key)
	{
		GameObject zone = new GameObject("Zone");
		// The trigger collider stands in for a zone; the tests call its OnTriggerEnter and
		// OnTriggerExit themselves with SendMessage.
		zone.AddComponent<BoxCollider>().isTrigger = true;
		zone.AddComponent<AmbientAudioTrigger>().key = key;
		return zone;
	}

	[Fact]
	public void AmbienceFadesInOnTheFirstZoneEnteredAndOutAfterTheLastLeft()
	{
		Audio();
		GameObject camera = new GameObject("CameraWrapper");
		camera.tag = "CameraWrapper";
		// The zones are handed this collider, on the object tagged "CameraWrapper".
		Collider cameraCollider = camera.AddComponent<BoxCollider>();
		GameObject first = Zone("City");
		GameObject second = Zone("City");

		first.SendMessage("OnTriggerEnter", cameraCollider);
		// 25 steps are expected to land partway through the one-second fade in (volume 0.3 to
		// 0.7); 30 more reach full volume.
		TestWorld.Step(25);
		Assert.Equal("city", Playing(TRACK_TYPE.AFX));
		Assert.InRange(Source(TRACK_TYPE.AFX).volume, 0.3f, 0.7f);
		second.SendMessage("OnTriggerEnter", cameraCollider);
		TestWorld.Step(30);
		Assert.Equal(1f, Source(TRACK_TYPE.AFX).volume, 3);

		// Leaving one of two overlapping zones keeps the ambience.
		first.SendMessage("OnTriggerExit", cameraCollider);
		TestWorld.Step(60);
		Assert.Equal("city", Playing(TRACK_TYPE.AFX));
		Assert.Equal(1f, Source(TRACK_TYPE.AFX).volume, 3);

		// Only the second exit starts the fade out; 55 steps later the ambience has stopped, and
		// the zones never started music.
		second.SendMessage("OnTriggerExit", cameraCollider);
		TestWorld.Step(25);
		Assert.InRange(Source(TRACK_TYPE.AFX).volume, 0.3f, 0.7f);
		TestWorld.Step(30);
		Assert.Null(Playing(TRACK_TYPE.AFX));
		Assert.Null(Playing(TRACK_TYPE.BGM));
	}

	[Fact]
	public void FadeSwitchesMusicThroughSilenceAndInstantSwitchesAtOnceCancellingAFade()
	{
		Audio();
		AudioManager.SetMasterVolume(0.5f);
		AudioManager.SetBGMVolume(0.8f);

		AudioManager.PlayBGM("Menu", TRANSITION.INSTANT);
		Assert.Equal("menu", Playing(TRACK_TYPE.BGM));
		// Master 0.5 times music 0.8 gives 0.4.
		Assert.Equal(0.4f, Source(TRACK_TYPE.BGM).volume, 3);

		AudioManager.PlayBGM("Main", TRANSITION.FADE);
		// The old clip fades out first: after 25 steps menu is at 0.2, half of 0.4. After 26 more,
		// main plays from near zero, and 60 more bring it back up to 0.4.
		TestWorld.Step(25);
		Assert.Equal("menu", Playing(TRACK_TYPE.BGM));
		Assert.Equal(0.2f, Source(TRACK_TYPE.BGM).volume, 2);
		TestWorld.Step(26);
		Assert.Equal("main", Playing(TRACK_TYPE.BGM));
		Assert.InRange(Source(TRACK_TYPE.BGM).volume, 0f, 0.05f);
		TestWorld.Step(60);
		Assert.Equal(0.4f, Source(TRACK_TYPE.BGM).volume, 3);

		// An instant switch in the middle of a fade ends that fade.
		AudioManager.PlayBGM("Menu", TRANSITION.FADE);
		TestWorld.Step(10);
		AudioManager.PlayBGM("Main", TRANSITION.INSTANT);
		// The 100 steps would let a leftover fade move the volume, yet 0.4 is expected.
		TestWorld.Step(100);
		Assert.Equal("main", Playing(TRACK_TYPE.BGM));
		Assert.Equal(0.4f, Source(TRACK_TYPE.BGM).volume, 3);
	}

	[Fact]
	public void VolumeIsMasterTimesChannelLiveAndMuteSilencesWithoutStopping()
	{
		Audio();
		AudioManager.PlayBGM("Menu", TRANSITION.INSTANT);
		AudioManager.PlayAFX("City", TRANSITION.INSTANT);

		AudioManager.SetMasterVolume(0.5f);
		AudioManager.SetBGMVolume(0.6f);
		AudioManager.SetSFXVolume(0.2f);
		// Music is 0.5 * 0.6 = 0.3. The ambience source follows the SFX channel: 0.5 * 0.2 = 0.1.
		// Both change without replaying.
		Assert.Equal(0.3f, Source(TRACK_TYPE.BGM).volume, 3);
		Assert.Equal(0.1f, Source(TRACK_TYPE.AFX).volume, 3);

		AudioManager.SetMute(true);
		Assert.Equal(0f, Source(TRACK_TYPE.BGM).volume);
		Assert.Equal(0f, Source(TRACK_TYPE.AFX).volume);
		Assert.Equal("menu", Playing(TRACK_TYPE.BGM));
		// A fade in while muted stays silent.
		AudioManager.PlayBGM("Main", TRANSITION.FADE);
		TestWorld.Step(120);
		Assert.Equal("main", Playing(TRACK_TYPE.BGM));
		Assert.Equal(0f, Source(TRACK_TYPE.BGM).volume);
		AudioManager.SetMute(false);
		// Unmuting brings back master times channel at once, with no fade.
		Assert.Equal(0.3f, Source(TRACK_TYPE.BGM).volume, 3);
		Assert.Equal(0.1f, Source(TRACK_TYPE.AFX).volume, 3);
	}

	[Fact]
	public void StopAllFadesEverySourceOutOrStopsThemAtOnce()
	{
		Audio();
		AudioManager.PlayBGM("Menu", TRANSITION.INSTANT);
		AudioManager.PlayAFX("City", TRANSITION.INSTANT);

		AudioManager.StopAll(TRANSITION.FADE);
		TestWorld.Step(25);
		Assert.Equal("menu", Playing(TRACK_TYPE.BGM));
		// No volumes are set in this test, so ambience starts at 1 and is about 0.5 halfway
		// through the fade out, while menu still plays.
		Assert.Equal(0.5f, Source(TRACK_TYPE.AFX).volume, 2);
		TestWorld.Step(30);
		Assert.Null(Playing(TRACK_TYPE.BGM));
		Assert.Null(Playing(TRACK_TYPE.AFX));

		AudioManager.PlayBGM("Main", TRANSITION.FADE);
		AudioManager.PlayAFX("City", TRANSITION.INSTANT);
		TestWorld.Step(5);
		// An instant stop during a fade in stops both sources, and the 100 later steps must not
		// start the music again.
		AudioManager.StopAll(TRANSITION.INSTANT);
		Assert.Null(Playing(TRACK_TYPE.BGM));
		Assert.Null(Playing(TRACK_TYPE.AFX));
		TestWorld.Step(100);
		Assert.Null(Playing(TRACK_TYPE.BGM));
	}

	[Fact]
	public void WithoutAnAudioObjectOneIsMadeAndUnknownKeysOnlyWarn()
	{
		AudioManager.SetMasterVolume(0.5f);
		// Audio() is not called here, so the first static call is expected to create an object
		// named "AudioManager"; with no tracks, the play only logs a warning naming the type and
		// key.
		AudioManager.PlayBGM("Menu", TRANSITION.INSTANT);
		Assert.NotNull(GameObject.Find("AudioManager"));
		Assert.Null(Playing(TRACK_TYPE.BGM));
		Assert.Contains(EngineHost.Log, l => l.Contains("No BGM track with key Menu"));

		// A key is looked up with its track type: a music key is not ambience.
		AudioManager.instance.tracks.Add(new AudioTrack("Menu", Clip("menu"), TRACK_TYPE.BGM));
		AudioManager.PlayAFX("Menu", TRANSITION.FADE);
		TestWorld.Step(60);
		Assert.Null(Playing(TRACK_TYPE.AFX));
		Assert.Contains(EngineHost.Log, l => l.Contains("No AFX track with key Menu"));
		AudioManager.PlayBGM("Menu", TRANSITION.INSTANT);
		Assert.Equal("menu", Playing(TRACK_TYPE.BGM));
		// The master 0.5 set before the object existed still applies; the music channel is left
		// where it starts.
		Assert.Equal(0.5f, Source(TRACK_TYPE.BGM).volume, 3);
	}

	[Fact]
	public void PlayRandomClipPlaysEachOfTheClipsAndAnEmptySetThrows()
	{
		AudioSource source = new GameObject("Source").AddComponent<AudioSource>();
		AudioClip[] clips = { Clip("a"), Clip("b"), Clip("c") };

		bool[] played = new bool[clips.Length];
		// If picks are uniform, 60 draws miss a given clip with a chance of (2/3)^60, about 3e-11.
		for (int i = 0; i < 60; i++)
		{
			source.PlayRandomClip(clips);
			Assert.True(source.isPlaying);
			played[Array.IndexOf(clips, source.clip)] = true;
		}
		Assert.All(played, Assert.True);

		// An empty array is expected to throw, not to do nothing.
		Assert.Throws<IndexOutOfRangeException>(() => source.PlayRandomClip(new AudioClip[0]));
	}
}
