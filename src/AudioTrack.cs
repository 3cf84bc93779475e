/*
 * Holds one audio clip with its string key and track type, serializable so Unity can store it.
 */
using UnityEngine;
using System;

[Serializable]
public class AudioTrack
{
	public string key;
	public AudioClip clip;
	public TRACK_TYPE trackType;
	
	public AudioTrack()
	{
	}
	
	public AudioTrack( string name, AudioClip audioclip, TRACK_TYPE type)
	{
		key = name;
		clip = audioclip;
		trackType = type;
	}
}
