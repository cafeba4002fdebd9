using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

public class MusicPlayer : MonoBehaviour
{
    /// <summary>
    /// A clip and how many times in a row it is queued in the playlist.
    /// </summary>
    [Serializable]
    public struct Sequencer
    {
        public AudioClip Sample;
        public int RepeatCount;
    }

    [HideInInspector]
    public List<AudioClip> Playlist = new List<AudioClip>();
    public int Layers = 2;
    //---------------------------
    public bool hasIntro;
    /// <summary>
    /// The playlist index to loop back to when hasIntro is set.
    /// </summary>
    public int IntroLenth;
    public Sequencer[] Roll;
    //---------------------------
    List<AudioSource> Sources = new List<AudioSource>();

    AudioSource Audio1, Audio2;

    void Start()
    {
        Resources.LoadAll("Audio");

        var list = new List<AudioMixerGroup>();
        list.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        // Assumes a group named "Master" exists, otherwise this throws.
        var ambientpack = list.Find(query => query.name == "Master").audioMixer;

        ambientpack.SetFloat("Sounds", PlayerDataManager.SoundLevel);
        ambientpack.SetFloat("Music", PlayerDataManager.MusicLevel);

        for (int i = 0; i < Layers; i++)
        {

            AudioSource src = gameObject.AddComponent<AudioSource>();
            src.spatialBlend = 0;
            // Source i goes to group "Layer{i+1}".
            src.outputAudioMixerGroup = list.Find(query => query.name == "Layer" + (i + 1));
            src.playOnAwake = false;
            src.loop = false;
            Sources.Add(src);
        }

        // Needs Layers >= 2.
        Audio1 = Sources[0];
        Audio2 = Sources[1];

        Playlist.Clear();
        foreach (var seq in Roll)
        {
            for (int j = 0; j < seq.RepeatCount; j++)
            {
                Playlist.Add(seq.Sample);
            }
        }

        StartCoroutine(SequencePlayer());
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    IEnumerator SequencePlayer()
    {
        yield return new WaitForSeconds(0.5f);
        int index = 0;
        Audio1.clip = Playlist[index];

        if (index == 0 && firsttime)
        {
            Audio1.Play();
            firsttime = false;
        }
        while (true)
        {
            Audio2.clip = Playlist[GetIndex(index + 1)];
            // Schedules the next clip sample-accurately at the end of the current one, for gapless
            // playback.
            Audio2.PlayScheduled(AudioSettings.dspTime + Audio1.clip.length - Audio1.time);

            yield return new WaitForSeconds(Audio1.clip.length);
            // Swaps the two sources, so the one just scheduled becomes current.
            Audio1 = Audio1 == Sources[0] ? Sources[1] : Sources[0];
            Audio2 = Audio1 == Sources[0] ? Sources[1] : Sources[0];
            index++;
            // The post-increment passes the already advanced index. The net step is +1, with a
            // wrap.
            index = GetIndex(index++);
        }
    }

    bool firsttime = true;

    int GetIndex(int index)
    {
        // Past the end it wraps to 0, or to IntroLenth so the intro plays only once.
        if (index > Playlist.Count - 1)
        {
            if (hasIntro)
                return IntroLenth;
            else
                return 0;
        }
        return index;
    }


    bool paused = false;
    void Update()
    {
        if (!paused)
        {
            // A timeScale under 0.1 counts as paused.
            if (Time.timeScale < 0.1f)
            if(Audio1 != null && Audio2 != null)
            {
                Audio1.Pause();
                Audio2.Stop();
                paused = true;
            }
        }

        if (paused)
        {
            if (Time.timeScale > 0.1f)
            if (Audio1 != null && Audio2 != null)
            if(Audio1.clip != null)
            {
                Audio1.UnPause();
                // Reschedules the following clip from the remaining time of the paused one.
                Audio2.PlayScheduled(AudioSettings.dspTime + Audio1.clip.length - Audio1.time);
                paused = false;
            }
        }
    }
}
