/*
 * On awake, varies the AudioSource's volume by up to a fifth either way and its pitch between 0.8
 * and 1.2, and moves playback to a random point in its clip.
 */
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class AudioRandomizer : MonoBehaviour 
{
	// Use this for initialization
	void Awake () 
	{
        var audio = gameObject.GetComponent<AudioSource>();
        audio.volume = UnityEngine.Random.Range(audio.volume - audio.volume / 5f, audio.volume + audio.volume / 5f);
	    audio.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
	    audio.time = UnityEngine.Random.Range(0, audio.clip.length);
	}
}
