using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Data asset describing one weapon's look, firing timings, AI targeting rules and projectile
/// behaviour.
/// </summary>
[CreateAssetMenu(menuName = "Weapon Definition")]
public class WeaponDefinition : ScriptableObject
{
    [Header("Visuals")]
    public GameObject m_MeshPrefab;
    public GameObject m_VFXFire;
    public GameObject m_VFXCharge;
    public GameObject m_VFXReloaded;
    public GameObject m_VFXImpact;

    [Header("Weapon Statistics")]
    public float m_Recoil;
    [Min(0f)]
    public float m_TimeWindup;
    [Min(0f)]
    public float m_TimeReload;
    [Min(0f)]
    public float m_TimePerBullet;
    /// <summary>
    /// At least one shot per clip, so a reload always follows some firing.
    /// </summary>
    [Min(1)]
    public int m_ClipSize;
    [Min(0f)]
    public float m_SpreadArc;

    [Header("AI")]
    [Min(0f)]
    [FormerlySerializedAs("m_Arc")]
    public float m_AcquireArc;
    [Min(0f)]
    public float m_AcquireMaxRange = 10.0f;
    public bool m_RequireLineOfSight = true;

    [Header("Projectile")]
    public GameObject m_ProjectilePrefab;

    /// <summary> The damage that will be imparted from the origin of a shot. </summary>
    public float m_BaseDamage;

    /// <summary> The speed that will be imparted from the origin of a shot. </summary>
    public float m_BaseSpeed;

    /// <summary> To impact inherited speed or damage, indicates the exponent factor based on distance, i.e. derived_speed = inherited_speed * (1 - m_ImpactFactor) ^ distance </summary>
    [Min(0f)]
    public float m_ForceImpartFactor;

    /// <summary>
    /// Floor of 0.01 keeps projectile collision checks from using a zero radius.
    /// </summary>
    [Min(0.01f)]
    public float m_CollisionRadius = 0.1f;

    [Min(1.0f)]
    public float m_LifetimeSeconds;
    /// <summary>
    /// Fraction of speed, from 0 to 1, rather than an absolute speed.
    /// </summary>
    [Range(0f, 1f)]
    public float m_LifetimeMinSpeed;
}
