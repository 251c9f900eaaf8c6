// Stand-in for the SoundManager audio library (sound effects, music connections), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public enum SoundDuckingSetting
{
    DoNotDuck
}

public class SoundConnection
{
    public string level;
    public AudioClip[] soundsToPlay;

    public SoundConnection(string level, AudioClip[] clips)
    {
        this.level = level;
        soundsToPlay = clips;
    }
}

public static class SoundManager
{
    class Sfx
    {
        public AudioSource source;
        public float delay;
        public System.Action onFinished;
    }

    static readonly List<Sfx> effects = new List<Sfx>();
    static float sfxVolume = 1, musicVolume = 1, crossDuration, fadeLength, fadePassed;
    static AudioSource music, fadingMusic;

    public static AudioClip CurrentMusic
    {
        get { return music == null ? null : music.clip; }
    }

    public static float MusicSourceVolume
    {
        get { return music == null ? 0 : music.volume; }
    }

    public static float GetVolumeSFX()
    {
        return sfxVolume;
    }

    public static void SetVolumeSFX(float volume)
    {
        sfxVolume = volume;
    }

    public static float GetVolumeMusic()
    {
        return musicVolume;
    }

    public static void SetVolumeMusic(float volume)
    {
        musicVolume = volume;
        ApplyMusicVolumes();
    }

    public static AudioSource PlaySFX(AudioClip clip, bool important, float delay, float volume, float pitch, Vector3 position)
    {
        return PlaySFX(clip, important, delay, volume, pitch, position, null, SoundDuckingSetting.DoNotDuck, 0, 1);
    }

    public static AudioSource PlaySFX(AudioClip clip, bool important, float delay, float volume, float pitch, Vector3 position,
        System.Action onFinished, SoundDuckingSetting duckingSetting, float duckVolume, float unduckDuration)
    {
        GameObject go = new GameObject("SFX");
        go.transform.position = position;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        if (delay <= 0)
        {
            source.Play();
        }
        effects.Add(new Sfx { source = source, delay = delay, onFinished = onFinished });
        return source;
    }

    public static SoundConnection CreateSoundConnection(string level, params AudioClip[] clips)
    {
        return new SoundConnection(level, clips);
    }

    public static void SetCrossDuration(float seconds)
    {
        crossDuration = seconds;
    }

    public static void PlayConnection(SoundConnection connection, bool keepTime, int clipIndex)
    {
        Remove(fadingMusic);
        fadingMusic = music;
        GameObject go = new GameObject("Music");
        Object.DontDestroyOnLoad(go);
        music = go.AddComponent<AudioSource>();
        music.clip = connection.soundsToPlay[clipIndex];
        music.loop = true;
        music.Play();
        fadeLength = crossDuration;
        fadePassed = 0;
        ApplyMusicVolumes();
    }

    public static void StopMusic()
    {
        Remove(music);
        Remove(fadingMusic);
        music = fadingMusic = null;
    }

    static void Remove(AudioSource source)
    {
        if (source != null)
        {
            source.Stop();
            Object.Destroy(source.gameObject);
        }
    }

    static void ApplyMusicVolumes()
    {
        float f = fadingMusic == null || fadePassed >= fadeLength ? 1 : fadePassed / fadeLength;
        if (music != null)
        {
            music.volume = musicVolume * f;
        }
        if (fadingMusic != null)
        {
            fadingMusic.volume = musicVolume * (1 - f);
        }
    }

    internal static void HostTick()
    {
        if (fadingMusic != null && (fadePassed += Time.deltaTime) >= fadeLength)
        {
            Remove(fadingMusic);
            fadingMusic = null;
        }
        ApplyMusicVolumes();
        foreach (Sfx sfx in effects.ToArray())
        {
            if (sfx.source == null)
            {
                effects.Remove(sfx);
            }
            else if (sfx.delay > 0)
            {
                if ((sfx.delay -= Time.deltaTime) <= 0)
                {
                    sfx.source.Play();
                }
            }
            else if (sfx.source.clip == null || !sfx.source.isPlaying)
            {
                effects.Remove(sfx);
                Object.Destroy(sfx.source.gameObject);
                sfx.onFinished?.Invoke();
            }
        }
    }

    internal static void HostReset()
    {
        effects.Clear();
        sfxVolume = musicVolume = 1;
        crossDuration = fadeLength = fadePassed = 0;
        music = fadingMusic = null;
    }
}
