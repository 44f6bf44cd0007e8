/*
 * Offsets the object's local position with smooth noise on two axes, scaled by the maximum
 * translation.
 */
using UnityEngine;

public class WobbleOverTime : MonoBehaviour
{
    public Vector3 m_MaxTranslation;
    public float m_MoveSpeed;

    private float m_PerlinOffsetX;
    private float m_PerlinOffsetY;
    private Transform m_Transform;

    void Awake()
    {
        m_Transform = GetComponent<Transform>();
        m_PerlinOffsetX = Random.Range(0f, 100000f);
        // Random offsets start each instance at a different point in the noise, so copies wobble
        // out of step.
        m_PerlinOffsetY = Random.Range(0f, 100000f);
    }

    // Update is called once per frame
    void Update()
    {
        float time_noise_x = m_PerlinOffsetX + Time.time * m_MoveSpeed;
        float time_noise_y = m_PerlinOffsetY + Time.time * m_MoveSpeed;

        // Remaps the noise from about 0..1 to -1..1, so the offset swings both ways around the
        // origin.
        float next_noise_x = Mathf.PerlinNoise1D(time_noise_x) * 2f - 1f;
        float next_noise_y = Mathf.PerlinNoise1D(time_noise_y) * 2f - 1f;

        m_Transform.localPosition = m_MaxTranslation * new Vector2(next_noise_x, next_noise_y);
    }
}
