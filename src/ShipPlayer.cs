/*
 * Adds delayed health regeneration to the player ship and feeds the health fraction to the
 * vignette each physics step.
 */
using UnityEngine;

public class ShipPlayer : Ship
{
  [Header("Health Regeneration")]
  public float m_HealthRegenSpeed;
  public float m_HealthRegenCleanTime;

  /// <summary>
  /// Regeneration starts when Time.time reaches this; the initial 0 lets regeneration run from the
  /// start.
  /// </summary>
  private float m_HealthRegenStartTime = 0f;

  private HealthVignetteController m_Vignette;

  protected override void Awake()
  {
    base.Awake();

    m_Vignette = FindAnyObjectByType<HealthVignetteController>();
  }

  protected override void FixedUpdate()
  {
    base.FixedUpdate();

    // Example: 5 per second at a 0.02 s step restores 0.1 health per step, capped at m_MaxHealth.
    if (Time.time >= m_HealthRegenStartTime && !IsDead)
    {
      Health = Mathf.Clamp(Health + m_HealthRegenSpeed * Time.fixedDeltaTime, 0f, m_MaxHealth);
    }

    if (null != m_Vignette)
    {
      m_Vignette.SetHealthFraction(Mathf.Clamp01(Health / m_MaxHealth));
    }
  }

  public override void TakeDamage(float damage)
  {
    base.TakeDamage(damage);

    // Every hit pushes the restart back; with a clean time of 3, a hit at t = 10 delays
    // regeneration until t = 13.
    m_HealthRegenStartTime = Time.time + m_HealthRegenCleanTime;
  }
}
