/*
 * Once, after m_Delay seconds, creates m_PrefabToSpawn at this object's position and rotation as
 * they are at that moment.
 */
using System.Collections;
using UnityEngine;

public class SpawnAfter : MonoBehaviour
{
    public float m_Delay;
    public GameObject m_PrefabToSpawn;

    private void Start()
    {
        StartCoroutine(DelayCoroutine());
    }

    /// <summary>
    /// The wait is only counted while this object stays active and has not been destroyed.
    /// </summary>
    private IEnumerator DelayCoroutine()
    {
        yield return new WaitForSeconds(m_Delay);
        Instantiate(m_PrefabToSpawn, transform.position, transform.rotation);
    }
}
