/*
 * Moves projectiles by physics and detects hits by sweeping a sphere along each physics step
 * against the Destructible layer. FixedUpdate runs the sweep and passes every hit to
 * HandleCollision. HandleCollision filters out the owner, friendly ships and repeated hits on the
 * same body. It then deals damage scaled by impact speed, pushes the target and slows the
 * projectile by the share of damage the target absorbed. Source and Owner are set by Hardpoint
 * right after the projectile is spawned and are read without null checks.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
  /// <summary>
  /// One static buffer is shared by all projectiles and holds up to 16 hits per sweep, so sweeping
  /// allocates no memory.
  /// </summary>
  private static readonly RaycastHit[] s_ColliderCache = new RaycastHit[16];

  public WeaponDefinition Source { get; set; }
  public Destructible Owner { get; set; }

  private Rigidbody m_Rigidbody;
  private Rigidbody m_LastHit;
  private Vector3 m_PreviousPosition;

  void Start()
  {
    m_Rigidbody = GetComponent<Rigidbody>();
    // Read in Start, so the rigidbody added by the spawner already exists.
    m_PreviousPosition = m_Rigidbody.position;
  }

  void FixedUpdate()
  {
    Vector3 position = m_Rigidbody.position;
    var movement = position - m_PreviousPosition;
    float distance = movement.magnitude;
    Vector3 direction = distance > 0f ? movement / distance : transform.forward;
    // The position is stored before the cast, so the sweep starts at the current position and
    // reaches ahead by the length of the last step.
    m_PreviousPosition = position;

    int mask = 1 << LayerMask.NameToLayer("Destructible");
    int hitCount = Physics.SphereCastNonAlloc(
        m_PreviousPosition, Source.m_CollisionRadius, direction,
        s_ColliderCache, distance, mask, QueryTriggerInteraction.Ignore);

    for (int index = 0; index < hitCount; ++index)
    {
      HandleCollision(s_ColliderCache[index]);
    }
  }

  private void HandleCollision(RaycastHit hit)
  {
    var hit_body = hit.rigidbody;
    if (null == hit_body)
    {
      return;
    }
    // Only the most recent body is remembered, which stops the same target being damaged on every
    // step while the projectile overlaps it.
    if (hit_body == m_LastHit)
    {
      return;
    }
    m_LastHit = hit_body;

    var hit_comp = hit_body.GetComponent<Destructible>();
    // Hits on bodies without a Destructible, or on the shooter itself, are ignored.
    if (null == hit_comp || hit_comp == Owner)
    {
      return;
    }

    // Skip friendly fire
    if (
        hit_comp is Ship hit_comp_ship
        && Owner is Ship owner_ship
        && hit_comp_ship.Brain.IsAllied() == owner_ship.Brain.IsAllied())
    {
      // Applies only when both sides are ships; damage to non-ship Destructibles is not filtered
      // by side.
      return;
    }

    var this_rigidbody = GetComponent<Rigidbody>();

    // Skip impacts too weak to damage
    float hit_speed = (hit_body.linearVelocity - this_rigidbody.linearVelocity).magnitude;
    // Relative speed, not the projectile's own speed, drives damage, so hitting a target that
    // moves the same way does less.
    if (hit_speed <= 0.01f)
    {
      return;
    }

    // Damage scales linearly with impact speed: with base speed 50 and base damage 10, an impact
    // at 60 deals 12.
    float fire_damage = (hit_speed / Source.m_BaseSpeed) * Source.m_BaseDamage;
    if (fire_damage <= 0.01f)
    {
      return;
    }

    // Apply damage
    float damage_applied = Mathf.Min(fire_damage, hit_comp.Health);
    // damage_applied was taken from health before this call, so it is the part of the damage the
    // target could absorb.
    hit_comp.TakeDamage(fire_damage);

    // Push hit target (according to source weapon configuration)
    if (0 < Source.m_ForceImpartFactor)
    {
      hit_body.AddForce(
          hit_speed * Source.m_ForceImpartFactor * this_rigidbody.linearVelocity.normalized,
          ForceMode.Impulse);
    }

    // Slow down 'this' as we've just positively impacted
    float reduction_speed_multiplier = 1f - damage_applied / fire_damage;
    // The share of damage the target absorbed is removed from the speed. Example: 12 damage into 3
    // health keeps 1 − 3/12 = 75% of the speed and passes through; if health is at least the
    // damage, the projectile stops.
    this_rigidbody.linearVelocity *= reduction_speed_multiplier;

    // VFX
    if (null != Source.m_VFXImpact)
    {
      Instantiate(Source.m_VFXImpact, hit.point, Quaternion.Inverse(this_rigidbody.rotation));
    }

    // Self-destroy if too slow
    float minimum_speed = Source.m_LifetimeMinSpeed * Source.m_BaseSpeed;
    // Example: m_LifetimeMinSpeed 0.2 and base speed 50 destroys the projectile below 10 units/s.
    if (this_rigidbody.linearVelocity.sqrMagnitude < (minimum_speed * minimum_speed))
    {
      Destroy(gameObject);
    }
  }
}
