/*
 * Plays fire-and-forget sounds by creating a temporary GameObject with an AudioSource that
 * destroys itself shortly after the clip ends. Both 2D overloads go through PlayOneshot3D with a
 * spatial blend of zero. The cue overload first shifts volume and pitch by random amounts within
 * plus or minus their variances. Each spawned object survives scene loads, so a sound started just
 * before a scene change finishes playing.
 */
using System;
using UnityEngine;

public static class AudioHelper
{

    [Serializable]
    public class AudioCue2D
    {
        public AudioClip m_Clip;
        [Range(0.0f, 1.0f)]
        public float m_Volume = 1.0f;
        [Range(0.0f, 1.0f)]
        public float m_VolumeVariance;
        [Range(0.0f, 2.0f)]
        public float m_Pitch = 1.0f;
        [Range(0.0f, 1.0f)]
        public float m_PitchVariance;
    }

    public static void PlayOneshot2D(AudioHelper.AudioCue2D settings)
    {
        if (settings.m_Clip == null)
        {
            return;
        }

        // For example, volume 0.8 with variance 0.1 gives a value between 0.7 and 0.9; the sum is
        // not clamped here.
        float volume = settings.m_Volume + UnityEngine.Random.Range(-settings.m_VolumeVariance, settings.m_VolumeVariance);
        float pitch = settings.m_Pitch + UnityEngine.Random.Range(-settings.m_PitchVariance, settings.m_PitchVariance);
        // Position has no effect because a blend of 0 makes the source fully 2D.
        PlayOneshot3D(settings.m_Clip, Vector3.zero, volume, pitch, blend: 0.0f);
    }

    public static void PlayOneshot2D(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }

        PlayOneshot3D(clip, Vector3.zero, blend: 0.0f);
    }

    public static void PlayOneshot3D(AudioClip clip,
                                     Vector3 position,
                                     float volume = 1.0f,
                                     float pitch = 1.0f,
                                     float blend = 0.7f,
                                     float minDist = 1.0f,
                                     float maxDist = 10.0f)
    {
        if (clip == null)
        {
            return;
        }

        // Create a new game object dynamically
        var go = new GameObject("Audio Helper") { transform = { position = position } };
        var src = go.AddComponent<AudioSource>();
        src.clip = clip;
        src.spatialBlend = blend;
        src.minDistance = minDist;
        src.maxDistance = maxDist;
        src.volume = volume;
        src.pitch = pitch;

        src.Play();

        // Without this, a scene load would remove the object and cut the sound off before the
        // timed Destroy below runs.
        GameObject.DontDestroyOnLoad(go);
        // Allows one second of slack beyond the playback time, the clip length divided by the pitch.
        GameObject.Destroy(go, 1.0f + clip.length / Mathf.Abs(pitch));
    }
}
