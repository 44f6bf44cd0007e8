/*
 * Plays one randomly chosen clip from m_Candidates as a 2D one-shot when the object starts,
 * passing its own volume and pitch settings through an AudioCue2D.
 */
using UnityEngine;

public class AudioSpawner2D : MonoBehaviour
{
    public AudioClip[] m_Candidates;

    [Range(0.0f, 2.0f)]
    public float m_VolumeBase = 1.0f;

    [Range(0.0f, 1.0f)]
    public float m_VolumeVariance;

    [Range(0.0f, 4.0f)]
    public float m_PitchBase = 1.0f;

    [Range(0.0f, 1.0f)]
    public float m_PitchVariance;


    private void Start()
    {
        // The integer overload excludes the upper bound, so with three candidates clipIdx is 0, 1
        // or 2.
        var clipIdx = Random.Range(0, m_Candidates.Length);
        AudioHelper.PlayOneshot2D(new AudioHelper.AudioCue2D
        {
            m_Clip = m_Candidates[clipIdx],
            m_Volume = m_VolumeBase,
            m_VolumeVariance = m_VolumeVariance,
            m_Pitch = m_PitchBase,
            m_PitchVariance = m_PitchVariance
        });
    }
}
