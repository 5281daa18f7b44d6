/*
 * Plays the game's music and sound effects through static calls that reach the scene's
 * SoundManager via self. The music and effects toggles are read from PrefsManager into cached
 * flags. The effect calls return early when effects are off, while music is muted by zeroing
 * source volumes instead of stopping them. Named SoundSets are looked up in a dictionary built on
 * enable, so the set-based calls need OnEnable to have run and the name to exist.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundSet
{
    public string name = "SoundSet";
    public AudioClip[] clips;
    private int currentClipIndex;

    /// <summary>
    /// Cycles through the clips in order and wraps around: with three clips, successive calls
    /// return indices 0, 1, 2, 0.
    /// </summary>
    public AudioClip GetNextClip()
    {
        AudioClip clip = clips[currentClipIndex];
        currentClipIndex = (currentClipIndex + 1) % clips.Length;
        return clip;
    }

    public AudioClip GetRandomClip()
    {
        // Integer Random.Range excludes the upper bound, so the result is always a valid index.
        return clips[UnityEngine.Random.Range(0, clips.Length)];
    }
}

public class SoundManager : Singleton<SoundManager>
{
    [Header("References")]
    public AudioSource positionalSoundPrefab;
    public AudioSource planeEngineSource;
    public AudioSource levelFinishedSource;

    public AudioSource musicSourceMenu;
    public AudioSource musicSourceGameplay;
    public AudioSource musicCityPreview;

    public AudioSource incomeReadySource;

    [Header("Clips")]
    public AudioClip starCollectedClip;
    public AudioClip planeExplosionClip;
    public AudioClip engineClip;

    [Header("Sets")]
    public AudioSource setsSource;
    public SoundSet[] soundSets;

    Dictionary<string, SoundSet> soundSetsCache;

    // cache options in memory
    private bool musicEnabled = true;
    private bool sfxEnabled = true;

    /// <summary>
    /// Dictionary.Add throws if two sets share a name, so set names in the inspector must be
    /// unique.
    /// </summary>
    void InitializeSoundSetsCache()
    {
        soundSetsCache = new Dictionary<string, SoundSet>();
        foreach (SoundSet set in soundSets)
        {
            soundSetsCache.Add(set.name, set);
        }
    }

    void OnEnable()
    {
        // The cache is built only once, because OnEnable runs again each time the object is
        // disabled and re-enabled.
        if (soundSetsCache == null)
            InitializeSoundSetsCache();

        UpdateMusicState();
        UpdateSFXState();
    }

    public static void PlayStarCollected(Vector3 position)
    {
        if (!self.sfxEnabled)
            return;

        AudioSource.PlayClipAtPoint(self.starCollectedClip, position, 0.5f);
    }

    public static void PlayPlaneExplosion(Vector3 position)
    {
        if (!self.sfxEnabled)
            return;

        // The explosion gets its own instantiated source so it can sit at the given position, and
        // that source is destroyed 0.05 seconds after the clip ends.
        AudioSource source = GameObject.Instantiate<AudioSource>(self.positionalSoundPrefab);
        source.clip = self.planeExplosionClip;
        source.transform.position = position;
        source.Play();

        GameObject.Destroy(source.gameObject, source.clip.length + 0.05f);
    }

    public static void PlayLevelFinished()
    {
        if (!self.sfxEnabled)
            return;

        self.levelFinishedSource.Play();
    }

    public static void SetEnginePitch(float value)
    {
        self.planeEngineSource.pitch = value;
    }

    public static void PlayCityPreviewMusic()
    {
        StopMenuMusic();
        StopGameplayMusic();

        self.musicCityPreview.Play();
    }

    public static void StopCityPreviewMusic()
    {
        self.musicCityPreview.Stop();
    }

    public static void PlayMenuMusic()
    {
        StopGameplayMusic();
        StopCityPreviewMusic();
        
        self.musicSourceMenu.Play();
    }

    public static void StopMenuMusic()
    {
        self.musicSourceMenu.Stop();
    }

    public static void PlayGameplayMusic()
    {
        // Gameplay music continues rather than restarting when it is already playing.
        if(!self.musicSourceGameplay.isPlaying)
            self.musicSourceGameplay.Play();

        StopMenuMusic();
        StopCityPreviewMusic();
    }

    public static void StopGameplayMusic()
    {
        self.musicSourceGameplay.Stop();
    }

    public static void PlayWaveFinished()
    {
        if (!self.sfxEnabled)
            return;

        self.setsSource.PlayOneShot(self.soundSetsCache["WaveFinished"].GetRandomClip());
    }

    public static void PlaySoundRandomVariation(string setName)
    {
        if (!self.sfxEnabled)
            return;

        self.setsSource.PlayOneShot(self.soundSetsCache[setName].GetRandomClip());
    }

    public static void PlayNextSoundFromSet(string setName)
    {
        if (!self.sfxEnabled)
            return;

        self.setsSource.PlayOneShot(self.soundSetsCache[setName].GetNextClip());
    }

    public static void PlayIncomeReady()
    {
        if (!self.sfxEnabled)
            return;

        self.incomeReadySource.Play();
    }

    /// <summary>
    /// Swaps in a new engine source and applies the same 0.5 or 0 volume that UpdateSFXState uses;
    /// in the main scene it also starts the source and sets a small minimum distance.
    /// </summary>
    public void SetEngineAudioSource(AudioSource source, bool mainScene = false)
    {
        self.planeEngineSource = source;

        if (sfxEnabled)
            source.volume = .5f;
        else
            source.volume = 0;

        if(mainScene)
        {
            source.Play();
            source.minDistance = 0.05f;
        }
    }

    /// <summary>
    /// Re-reads the effects preference and applies it to the engine source at once, since engine
    /// sound is not gated by the early returns in the play methods.
    /// </summary>
    public static void UpdateSFXState()
    {
        self.sfxEnabled = PrefsManager.sfxEnabled;

        // immediately stop / apply volume to sound that might be playing now
        if(!self.sfxEnabled)
        {
            if(self.planeEngineSource != null)
                self.planeEngineSource.volume = 0;
        }
        else
        {
            if (self.planeEngineSource != null)
                self.planeEngineSource.volume = .5f;
        }
    }

    /// <summary>
    /// Mutes all three music sources or restores them to 0.2 volume without stopping them, so
    /// playback keeps its position.
    /// </summary>
    public static void UpdateMusicState()
    {
        self.musicEnabled = PrefsManager.musicEnabled;

        if (!self.musicEnabled)
        {
            self.musicSourceMenu.volume = 0;
            self.musicSourceGameplay.volume = 0;
            self.musicCityPreview.volume = 0;
        }
        else
        {
            self.musicCityPreview.volume = .2f;
            self.musicSourceMenu.volume = .2f;
            self.musicSourceGameplay.volume = .2f;
        }
    }
}
