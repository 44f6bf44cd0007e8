using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the camera. A shake jitters its local position at random around the rest position for a
/// while, then puts it back at rest.
/// </summary>
public class ScreenShaker : MonoBehaviour
{
    private Transform m_Transform;
    private Vector3 m_RestPosition;

    private void Awake()
    {
        m_Transform = GetComponent<Transform>();
        m_RestPosition = m_Transform.localPosition;
    }

    /// <summary>
    /// Starts a shake on every active ScreenShaker; with none in the scene nothing happens.
    /// </summary>
    public static void RequestShake(float duration, float magnitude)
    {
        foreach (ScreenShaker shaker in FindObjectsByType<ScreenShaker>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
        {
            // A new shake replaces one still running; both jitter around the same rest position.
            shaker.StopAllCoroutines();
            shaker.StartCoroutine(shaker.ShakeCoroutine(duration, magnitude));
        }
    }

    private IEnumerator ShakeCoroutine(float duration, float magnitude)
    {
        float endTime = Time.time + duration;
        while (Time.time < endTime)
        {
            m_Transform.localPosition = m_RestPosition + Random.onUnitSphere * Random.Range(0f, magnitude);
            yield return null;
        }
        m_Transform.localPosition = m_RestPosition;
    }
}
