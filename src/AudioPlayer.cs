/*
 * Plays clips through a small pool of AudioSources that it adds to its own GameObject, choosing a
 * clip by exact name, at random, or at random among names containing a key. Init creates the
 * sources, routes them to the mixer group named MixerLayer and sorts clips by name into idle,
 * rage, shot and death lists. Each public play call runs Init first when no source exists yet.
 * Every play ends in PlayCurrentClip, which rotates through the sources so a new sound does not
 * cut off the one started just before it.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Linq;

[UsedImplicitly]
public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// With two sources, consecutive plays alternate, and the third play reuses the first source.
    /// </summary>
    private const int Layers = 2;
    public string MixerLayer = "ZombieSound";
    #region Editor
    public List<AudioClip> Clips;
    public AudioSpread Spread = AudioSpread._3D;
    #endregion Editor

    #region Inner

    /// <summary>
    /// The next source to use; PlayCurrentClip wraps it to 0 before use.
    /// </summary>
    private int currentplay;
    /// <summary>
    /// This is a buffer that GetRandomClip clears and refills on each call.
    /// </summary>
    private List<AudioClip> FilteredClips = new List<AudioClip>();
    private List<AudioSource> Sources = new List<AudioSource>();
    private AudioSource CurrentSource;
    private AudioClip CurrentClip;

    [System.Serializable]
    public class AudioClipNamed
    {
        public AudioClip clip;
        public string name;

        public AudioClipNamed(string name, AudioClip clip)
        {
            this.clip = clip;
            this.name = name;
        }
    }
    public List<AudioClipNamed> ClipNamed = new List<AudioClipNamed>();
    #endregion Inner

    #region Selected

    private List<AudioClipNamed> IdleClips;
    private int IdleClipsLastIndex;
    private List<AudioClipNamed> RageClips;
    private int RageClipsLastIndex;
    private List<AudioClipNamed> ShotClips;
    private int ShotClipsLastIndex;
    private List<AudioClipNamed> DeathClips;
    private int DeathClipsLastIndex;

    #endregion

    /// <summary>
    /// Adds the sources and a name index; a sound call runs it lazily when it has not run yet.
    /// </summary>
    public void Init()
    {
        var groups = new List<AudioMixerGroup>();
        groups.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        for (var i = 0; i < Layers; i++)
        {
            var source = gameObject.AddComponent<AudioSource>();
            if (Spread == AudioSpread._2D) source.spatialBlend = 0f;
            if (Spread == AudioSpread._3D) source.spatialBlend = 1f;
            // When no group has this name, Find yields null and the source gets no mixer group.
            source.outputAudioMixerGroup = groups.Find(query => query.name == MixerLayer);
            source.playOnAwake = false;
            source.loop = false;
            Sources.Add(source);
        }

        // Calling Init again directly adds two more sources and appends every clip to ClipNamed a
        // second time.
        for (var i = 0; i < Clips.Count; i++)
        {
            ClipNamed.Add(new AudioClipNamed(Clips[i].name, Clips[i]));
        }

        // Contains is case-sensitive, so "Idle_01" does not match "idle". A name holding several
        // keys lands in several lists.
        IdleClips = ClipNamed.FindAll(query => query.name.Contains("idle"));
        // -1 when no clip matches.
        IdleClipsLastIndex = IdleClips.Count - 1;
        RageClips = ClipNamed.FindAll(query => query.name.Contains("rage"));
        RageClipsLastIndex = RageClips.Count - 1;
        ShotClips = ClipNamed.FindAll(query => query.name.Contains("shot"));
        ShotClipsLastIndex = ShotClips.Count - 1;
        DeathClips = ClipNamed.FindAll(query => query.name.Contains("death"));
        DeathClipsLastIndex = DeathClips.Count - 1;
    }

    public void PlaySound(string clipname)
    {
        if (Sources.Count == 0)
            Init();
        // With no clips there is nothing to play.
        if (ClipNamed.Count == 0) return;

        // Names must match exactly, and the first match wins; an unknown name yields null.
        CurrentClip = GetClip(clipname);

        if (CurrentClip == null) return;

        PlayCurrentClip();
    }

    public void PlaySoundRandom()
    {
        if (Sources.Count == 0)
            Init();
        if (ClipNamed.Count == 0) return;

        // Count - 1 as the upper bound, since Utils.RandomRange includes it.
        CurrentClip = ClipNamed[Utils.RandomRange(0, ClipNamed.Count - 1)].clip;

        PlayCurrentClip();
    }

    public void PlaySoundRandomFiltered(string key)
    {
        if (Sources.Count == 0)
            Init();

        // There is no empty-list check here; with no match, GetRandomClip logs a warning and
        // returns null, and PlayCurrentClip then returns early.
        CurrentClip = GetRandomClip(key);

        PlayCurrentClip();
    }

    private void PlayCurrentClip()
    {
        if (Sources.Count <= 0) return;
        if (CurrentClip == null) return;

        if (currentplay >= Sources.Count) currentplay = 0;
        CurrentSource = Sources[currentplay];
        CurrentSource.clip = CurrentClip;

        // A disabled source still gets the clip assigned and the index still advances, but nothing
        // plays.
        if (CurrentSource.isActiveAndEnabled)
            CurrentSource.Play();

        currentplay++;
    }

    private AudioClip GetClip(string clipname)
    {
        for (var i = 0; i < ClipNamed.Count; i++)
        {
            if (ClipNamed[i].name == clipname)
            {
                return ClipNamed[i].clip;
            }
        }
        return null;
    }

    AudioClip GetRandomClip(string key)
    {
        FilteredClips.Clear();
        for (var i = 0; i < ClipNamed.Count; i++)
        {
            if (ClipNamed[i].name.Contains(key))
            {
                FilteredClips.Add(ClipNamed[i].clip);
            }
        }

        if (FilteredClips.Count == 0)
        {
            Debug.LogWarning("Cannot play " + key, this);
            return null;
        }

        // For example, with three matches RandomRange(0, 2) picks index 0, 1 or 2.
        return FilteredClips[Utils.RandomRange(0, FilteredClips.Count - 1)];
    }
    
    //zombie flesh sounds
    public void PlayRandomIdle()
    {
        if (Sources.Count == 0)
            Init();
        if (IdleClipsLastIndex < 0) return;
        // The guard above skips this when no idle clip exists (last index -1).
        CurrentClip = IdleClips[Utils.RandomRange(0, IdleClipsLastIndex)].clip;
        PlayCurrentClip();
    }

    public void PlayRandomRage()
    {
        if (Sources.Count == 0)
            Init();
        if (RageClipsLastIndex < 0) return;
        CurrentClip = RageClips[Utils.RandomRange(0, RageClipsLastIndex)].clip;
        PlayCurrentClip();
    }

    public void PlayRandomShot()
    {
        if (Sources.Count == 0)
            Init();
        if (ShotClipsLastIndex < 0) return;
        CurrentClip = ShotClips[Utils.RandomRange(0, ShotClipsLastIndex)].clip;
        PlayCurrentClip();
    }

    public void PlayRandomDeath()
    {
        if (Sources.Count == 0)
            Init();
        if (DeathClipsLastIndex < 0) return;
        CurrentClip = DeathClips[Utils.RandomRange(0, DeathClipsLastIndex)].clip;
        PlayCurrentClip();
    }

    /// <summary>
    /// _2D sets spatialBlend to 0, giving no positional panning or attenuation; _3D sets it to 1.
    /// </summary>
    public enum AudioSpread
    {
        _2D,
        _3D
    }
}
