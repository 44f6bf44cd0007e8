/*
 * On Awake, gives the Rigidbody a random linear velocity along m_LinearVelocityRange, scaled by
 * one factor in [-1, 1]. It also sets a spin of magnitude m_AngularVelocityRange about a random
 * axis.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class InitialVelocity : MonoBehaviour
{
    public Vector3 m_LinearVelocityRange = Vector3.zero;
    public float m_AngularVelocityRange;

    private void Awake()
    {
        var rb = GetComponent<Rigidbody>();
        rb.linearVelocity = m_LinearVelocityRange * Random.Range(-1.0f, 1.0f);
        rb.angularVelocity = Random.onUnitSphere * m_AngularVelocityRange;

        // The random starting orientation is applied only when the body is set to spin.
        if (m_AngularVelocityRange != 0.0f)
        {
            GetComponent<Transform>().localRotation = Random.rotationUniform;
        }
    }
}
