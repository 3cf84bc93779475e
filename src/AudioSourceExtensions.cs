/*
 * Extends AudioSource to swap in a clip and play it, optionally picking one at random from an
 * array.
 */
using UnityEngine;

public static class AudioSourceExtensions{
	public static void PlayClip(this AudioSource audioSource, AudioClip clip){
		audioSource.clip = clip;
		audioSource.Play();
	}
	
	public static void PlayRandomClip(this AudioSource audioSource, AudioClip[] clips){
		int randomIndex = Random.Range(0, clips.Length);
		audioSource.PlayClip(clips[randomIndex]);
	}

}
