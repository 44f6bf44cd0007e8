/*
 * Turns the object each frame so it shares the main camera's rotation.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    private Transform m_Transform;
    private Transform m_CameraTransform;

    private void Awake()
    {
        m_Transform = GetComponent<Transform>();
        m_CameraTransform = Camera.main.GetComponent<Transform>();
    }

    void Update()
    {
        // Copies the camera's forward and up axes instead of aiming at the camera's position.
        m_Transform.LookAt(m_Transform.position + m_CameraTransform.rotation * Vector3.forward, m_CameraTransform.rotation * Vector3.up);
    }
}
