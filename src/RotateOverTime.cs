/*
 * Spins the object each frame at a per-axis rate in degrees per second.
 */
using UnityEngine;

public class RotateOverTime : MonoBehaviour
{
    public Vector3 m_RotateSpeed;
    private Transform m_Transform;

    void Awake()
    {
        m_Transform = GetComponent<Transform>();
    }

    void Update()
    {
        m_Transform.localEulerAngles += m_RotateSpeed * Time.deltaTime;
    }
}
