/*
 * Tracks health for a physics object, holds it on the Y=0 plane every physics step, and removes it
 * when health runs out. TakeDamage lowers Health and calls Kill once it reaches zero or below;
 * Kill spawns the optional destroy effect and debris, then deactivates the object.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Destructible : MonoBehaviour
{
    [Header("Destructible Object")]
    [Min(0f)]
    public float m_MaxHealth;
    public bool m_IsInvulnerable;
    public GameObject m_VFXDestroy;
    public GameObject m_DebrisPrefab;

    [System.NonSerialized] public Transform m_Transform;
    [System.NonSerialized] public Rigidbody m_Rigidbody;

    public float Health { get; protected set; }
    public bool IsDead { get; private set; }

    protected virtual void Awake()
    {
        m_Transform = GetComponent<Transform>();
        m_Rigidbody = GetComponent<Rigidbody>();
        Health = m_MaxHealth;
    }

    protected virtual void FixedUpdate()
    {
        Vector3 position = m_Transform.position;
        // Zeroing the height each physics step keeps the object on the play plane whatever forces
        // act on it.
        position.y = 0f;
        m_Transform.position = position;
    }

    public virtual void Kill()
    {
        if (IsDead)
        {
            return;
        }

        // Setting the flag before spawning means a repeated Kill call returns early instead of
        // spawning effects twice.
        IsDead = true;
        if (m_VFXDestroy != null)
        {
            Instantiate(m_VFXDestroy, m_Transform.position, m_Transform.rotation);
        }
        if (m_DebrisPrefab != null)
        {
            Instantiate(m_DebrisPrefab, m_Transform.position, m_Transform.rotation);
        }
        gameObject.SetActive(false);
    }

    public virtual void TakeDamage(float damage)
    {
        if (m_IsInvulnerable)
        {
            return;
        }

        Health -= damage;
        if (Health <= 0f && !IsDead)
        {
            Kill();
        }
    }
}
