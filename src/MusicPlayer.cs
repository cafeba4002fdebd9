/*
 * Plays background music gaplessly by alternating between two AudioSources. Each clip's successor
 * is scheduled on the DSP clock to start exactly when the current clip ends. Start sets the mixer
 * volumes, creates Layers sources routed to groups named Layer1, Layer2 and so on, and expands
 * Roll into Playlist. After an optional intro, playback loops over the rest of the playlist.
 * Update pauses the music while time scale is near zero and reschedules it on resume.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

public class MusicPlayer : MonoBehaviour
{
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
    public int IntroLenth;
    /// <summary>
    /// Each entry adds its sample RepeatCount times. For example, {A×2, B×1} gives the playlist A,
    /// A, B.
    /// </summary>
    public Sequencer[] Roll;
    //---------------------------
    List<AudioSource> Sources = new List<AudioSource>();

    AudioSource CurrentSource, NextSource;

    void Start()
    {
        // Loading the Audio folder makes its mixer groups findable through FindObjectsOfTypeAll.
        Resources.LoadAll("Audio");

        var list = new List<AudioMixerGroup>();
        list.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        var mixer = list.Find(query => query.name == "Master").audioMixer;

        mixer.SetFloat("Sounds", PlayerDataManager.SoundLevel);
        mixer.SetFloat("Music", PlayerDataManager.MusicLevel);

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

        CurrentSource = Sources[0];
        // Needs Layers of at least 2; the playback loop alternates only between the first two
        // sources.
        NextSource = Sources[1];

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
        CurrentSource.clip = Playlist[index];

        if (index == 0 && firsttime)
        {
            CurrentSource.Play();
            firsttime = false;
        }
        while (true)
        {
            NextSource.clip = Playlist[GetIndex(index + 1)];
            // Starts the next clip on the audio clock at the moment the current clip finishes,
            // which avoids a gap that a frame-based start would leave.
            NextSource.PlayScheduled(AudioSettings.dspTime + CurrentSource.clip.length - CurrentSource.time);

            yield return new WaitForSeconds(CurrentSource.clip.length);
            // Swaps the roles of the two sources after each clip.
            CurrentSource = CurrentSource == Sources[0] ? Sources[1] : Sources[0];
            NextSource = CurrentSource == Sources[0] ? Sources[1] : Sources[0];
            index++;
            index = GetIndex(index);
        }
    }

    bool firsttime = true;

    /// <summary>
    /// Past the end of the playlist, playback wraps to IntroLenth when hasIntro is set, so intro
    /// entries play only once. For example, with five entries and IntroLenth 2, index 5 becomes 2.
    /// </summary>
    int GetIndex(int index)
    {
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
            if (Time.timeScale < 0.1f)
            if(CurrentSource != null && NextSource != null)
            {
                CurrentSource.Pause();
                NextSource.Stop();
                paused = true;
            }
        }

        if (paused)
        {
            if (Time.timeScale > 0.1f)
            if (CurrentSource != null && NextSource != null)
            if(CurrentSource.clip != null)
            {
                CurrentSource.UnPause();
                // The scheduled next clip was stopped on pause, so it is rescheduled from the
                // current clip's remaining time.
                NextSource.PlayScheduled(AudioSettings.dspTime + CurrentSource.clip.length - CurrentSource.time);
                paused = false;
            }
        }
    }
}
