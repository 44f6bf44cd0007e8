// Stand-in for Unity's audio module (not Unity's code): blank clips with a length, and sources that keep
// their settings and know whether they are playing. Nothing is heard.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary> A blank clip of lengthSamples at frequency. </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;

        [NonSerialized] private bool m_Playing;
        [NonSerialized] private double m_StartTime;

        /// <summary> Until Stop or, unless it loops, until the clip has run out. </summary>
        public bool isPlaying => m_Playing && clip != null && (loop || StandIn.s_Time - m_StartTime < clip.length);

        public void Play()
        {
            m_Playing = true;
            m_StartTime = StandIn.s_Time;
        }

        public void Stop() => m_Playing = false;
    }
}
