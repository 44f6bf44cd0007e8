/*
 * Destroys its own GameObject m_Delay seconds after it starts.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
    [Min(0f)]
    public float m_Delay = 1.0f;

    private void Start()
    {
        Destroy(gameObject, m_Delay);
    }
}
