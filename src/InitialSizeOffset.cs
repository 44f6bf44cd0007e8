/*
 * Once, on Awake, randomly offsets local position and scale. Each property uses a single factor in
 * [-1, 1], so all its axes shift together.
 */
using UnityEngine;

public class InitialSizeOffset : MonoBehaviour
{
    public Vector3 m_ScaleRange = Vector3.zero;
    public Vector3 m_PositionRange = Vector3.zero;

    private void Awake()
    {
        var xf = GetComponent<Transform>();
        xf.localPosition += m_PositionRange * Random.Range(-1.0f, 1.0f);
        xf.localScale += m_ScaleRange * Random.Range(-1.0f, 1.0f);
    }
}
