// Stand-in for the studio framework's AudioManager: plays nothing, but keeps what would be playing (sound effects until their clip length has passed, named loops, music, voice-over) and calls completion callbacks when a sound would end.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : ManagerSingleton<AudioManager>
{
    // Sound effects playing, with the time (Time.time) each ends.
    private readonly Dictionary<AudioClip, float> m_PlayingSFX = new Dictionary<AudioClip, float>();
    // Named looping sounds: registered (key present) and playing (value true).
    private readonly Dictionary<string, bool> m_LoopingSFX = new Dictionary<string, bool>();

    private string m_MusicName;
    private bool m_IsMusicLooping = true;

    private string m_VOPath;
    private float m_VOEndTime;
    private Action m_VOCompleted;

    private Action m_RandomSFXCompleted;
    private float m_RandomSFXEndTime;

    // The music playing (its clip or path name), null when none.
    public string MusicName
    {
        get { return m_MusicName; }
    }

    public bool IsVOEnabled
    {
        get { return SaveManager.Instance.IsVOSFXOn; }
    }

    // Voice-over is never paused on its own here.
    public bool IsVOSFXPaused
    {
        get { return false; }
    }

    // ---- Sound effects

    public void PlaySFX(AudioClip clip, float delay = 0f)
    {
        if (clip != null)
        {
            m_PlayingSFX[clip] = Time.time + delay + clip.length;
        }
    }

    public void PlaySFX(AudioClip clip, bool isLooping, float delay)
    {
        PlaySFX(clip, delay);
    }

    public void PlaySFX(string path, bool isLooping = false, float delay = 0f)
    {
        PlaySFX(Resources.Load<AudioClip>(path), delay);
    }

    public void PlaySFXatVolume(AudioClip clip, float volume)
    {
        PlaySFX(clip);
    }

    public bool IsSFXPlaying(AudioClip clip)
    {
        float endTime;
        return clip != null && m_PlayingSFX.TryGetValue(clip, out endTime) && Time.time < endTime;
    }

    public void StopSFX(AudioClip clip)
    {
        if (clip != null)
        {
            m_PlayingSFX.Remove(clip);
        }
    }

    // Plays one of the clips, picked at random; onCompleted is called when it ends.
    public void PlayRandomSFX(AudioClip[] clips, Action onCompleted)
    {
        AudioClip clip = clips != null && clips.Length > 0 ? clips[UnityEngine.Random.Range(0, clips.Length)] : null;
        PlaySFX(clip);
        m_RandomSFXEndTime = Time.time + (clip != null ? clip.length : 0f);
        m_RandomSFXCompleted = onCompleted;
    }

    public void StopRandomSFX()
    {
        m_RandomSFXCompleted = null;
    }

    // The payoff jingle: no clip for it in this build.
    public void PlayPayoffSFX(bool isLooping)
    {
    }

    // ---- Named looping sounds

    public void PlayLoopingSFX(string key, AudioClip loop, float volume = 1f, bool fadeIn = false)
    {
        m_LoopingSFX[key] = true;
    }

    public void PlayLoopingSFX(string key, AudioClip start, AudioClip loop, AudioClip end, float volume = 1f, bool fadeIn = false)
    {
        PlaySFX(start);
        m_LoopingSFX[key] = true;
    }

    public void PlayLoopingSFX(string key, string path)
    {
        m_LoopingSFX[key] = true;
    }

    public bool IsLoopingSFXPlaying(string key)
    {
        bool playing;
        return key != null && m_LoopingSFX.TryGetValue(key, out playing) && playing;
    }

    // Stops the loop and keeps it registered.
    public void StopLoopingSFX(string key, bool fadeOut = true)
    {
        if (key != null && m_LoopingSFX.ContainsKey(key))
        {
            m_LoopingSFX[key] = false;
        }
    }

    public void RemoveLoopingSFX(string key)
    {
        if (key != null)
        {
            m_LoopingSFX.Remove(key);
        }
    }

    public void StopAllLoopingSFX()
    {
        foreach (string key in new List<string>(m_LoopingSFX.Keys))
        {
            m_LoopingSFX[key] = false;
        }
    }

    // ---- Music

    public void PlayMusic(string path)
    {
        m_MusicName = path;
    }

    public void PlayMusic(AudioClip clip, bool fadeIn = true)
    {
        m_MusicName = clip != null ? clip.name : null;
    }

    public void PlayBackgroundTheme(string path, bool isLooping)
    {
        m_IsMusicLooping = isLooping;
        PlayMusic(path);
    }

    public void SetMusicAsLooping(bool isLooping)
    {
        m_IsMusicLooping = isLooping;
    }

    public void StopMusic(bool fadeOut)
    {
        m_MusicName = null;
    }

    // ---- Voice-over

    public void PlayVOSFX(string path)
    {
        PlayBakingVOSFX(path, null);
    }

    // Plays a voice-over line; onCompleted is called when it ends.
    public void PlayBakingVOSFX(string path, Action onCompleted)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        m_VOPath = path;
        m_VOEndTime = Time.time + (clip != null ? clip.length : 0f);
        m_VOCompleted = onCompleted;
    }

    public bool IsVOSFXPlaying()
    {
        return m_VOPath != null;
    }

    public void StopVOSFX()
    {
        m_VOPath = null;
        m_VOCompleted = null;
    }

    // Ends the sounds whose time is over (a sound lasts at least until the next frame).
    protected void Update()
    {
        float now = Time.time;
        if (m_VOPath != null && now >= m_VOEndTime)
        {
            Action completed = m_VOCompleted;
            m_VOPath = null;
            m_VOCompleted = null;
            if (completed != null)
            {
                completed();
            }
        }
        if (m_RandomSFXCompleted != null && now >= m_RandomSFXEndTime)
        {
            Action completed = m_RandomSFXCompleted;
            m_RandomSFXCompleted = null;
            completed();
        }
    }
}
