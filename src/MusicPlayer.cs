/*
 * Runs two looping music tracks side by side on one object, with the explore track audible and the
 * combat track silent. When the session first raises its AI-alert event, a coroutine cross-fades
 * from explore to combat over about k_CrossFadeTime seconds and then stops the explore source. A
 * flag keeps later alerts from starting the fade again. Without a SessionManager in the scene, the
 * explore track plays on and the fade never starts.
 */
using System.Collections;
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    private const float k_MusicVolume = 0.08f;
    private const float k_CrossFadeTime = 2.5f;

    public AudioClip m_SongExplore;
    public AudioClip m_SongCombat;

    private AudioSource m_SourceExplore;
    private AudioSource m_SourceCombat;
    private bool m_IsPlayingCombatTrack;

    private void Awake()
    {
        // Create the explore music
        m_SourceExplore = gameObject.AddComponent<AudioSource>();
        m_SourceExplore.clip = m_SongExplore;
        m_SourceExplore.volume = k_MusicVolume;
        m_SourceExplore.loop = true;
        m_SourceExplore.Play();

        // Create the combat music
        m_SourceCombat = gameObject.AddComponent<AudioSource>();
        m_SourceCombat.clip = m_SongCombat;
        // Plays from the start at zero volume so the combat track stays in step with explore and
        // can be faded in at any moment.
        m_SourceCombat.volume = 0.0f;
        m_SourceCombat.loop = true;
        m_SourceCombat.Play();

        // Look for the session manager
        var session = FindAnyObjectByType<SessionManager>();
        if (session != null)
        {
            session.OnAIAlerted += Session_OnAIAlerted;
        }
    }

    private void Session_OnAIAlerted()
    {
        if (!m_IsPlayingCombatTrack)
        {
            // Set before the coroutine starts so a second alert can't begin a second overlapping
            // fade.
            m_IsPlayingCombatTrack = true;
            StartCoroutine(CrossFadeCoroutine());
        }
    }

    private IEnumerator CrossFadeCoroutine()
    {
        float t = 0.0f;
        while (t < 1.0f)
        {
            m_SourceExplore.volume = k_MusicVolume * (1.0f - t);
            m_SourceCombat.volume = k_MusicVolume * t;
            // t rises by deltaTime / 2.5 each frame, so the fade takes about 2.5 seconds of frame
            // time.
            t += Time.deltaTime / k_CrossFadeTime;

            yield return null;
        }

        // Once the fade finishes, the explore source is stopped rather than left looping at
        // near-zero volume.
        m_SourceExplore.Stop();
    }
}
