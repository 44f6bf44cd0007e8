/*
 * Moves a ship each physics step from its ShipBrain's inputs and passes fire input to its
 * hardpoints. Start gives every child Hardpoint its default weapon, and Update calls SetFiring
 * each frame: primary fire for fixed mounts, secondary for the others. FixedUpdate adds lateral
 * and sprint forces and turns the ship toward the desired heading with damping near the target
 * heading. It then clamps linear and angular speed and updates the engine flares. Damage alerts AI
 * brains, and death is reported to SessionManager.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(ShipBrain))]
public class Ship : Destructible
{
  [Header("Speed")]
  [FormerlySerializedAs("m_SpeedForward")]
  public float m_SpeedThrust = 1f;
  public float m_SpeedSprint = 1f;
  public float m_SpeedTurn = 60f;

  [Header("Physics Corrections")]
  public float m_MaxLinearVelocity = 10f;
  /// <summary>
  /// Used as the upper bound for the magnitude of the rigidbody's angular velocity vector.
  /// </summary>
  public float m_MaxAngularVelocity = 90f;
  /// <summary>
  /// Within this many degrees of the target heading, turn speed scales down and existing spin is
  /// damped.
  /// </summary>
  public float m_AntiPingPongArc = 40f;
  public float m_AntiPingPongStrength = 8f;

  private EngineFlares m_Flares;

  private ShipBrain m_Brain;
  private Hardpoint[] m_Hardpoints;

  private bool m_WasSprinting;

  /// <summary>
  /// Cached on first access; hardpoints added later are not picked up.
  /// </summary>
  public Hardpoint[] Hardpoints
  {
    get
    {
      return m_Hardpoints ??= GetComponentsInChildren<Hardpoint>();
    }
  }
  public ShipBrain Brain
  {
    get { return m_Brain ??= GetComponent<ShipBrain>(); }
  }

  private void Start()
  {
    m_Flares = GetComponentInChildren<EngineFlares>();
    // Start runs after every Awake, so SessionManager and the hardpoints' own references exist
    // when SetWeapon is called.
    foreach (Hardpoint mountpoint in Hardpoints)
    {
      mountpoint.SetWeapon(this, mountpoint.m_DefaultWeapon);
    }
  }

  private void Update()
  {
    foreach (Hardpoint mountpoint in Hardpoints)
    {
      // Called every frame; Hardpoint ignores repeated values, so this only acts on changes.
      mountpoint.SetFiring(mountpoint.m_IsFixedMount
          ? Brain.DesiredFirePrimary
          : Brain.DesiredFireSecondary);
    }
  }

  protected override void FixedUpdate()
  {
    base.FixedUpdate();

    // Flares are only affected by lateral input for now
    Vector2 lateral_input = Vector2.zero;

    // Apply lateral forces
    if (Brain.DesiredLateral.sqrMagnitude > 0.1f)
    {
      if (null != m_Flares)
      {
        Quaternion rotation_inverse = Quaternion.Inverse(m_Transform.rotation);
        // m_Brain is used directly here, which works because the Brain property in the condition
        // above has already cached it. Rotating by the inverse ship rotation gives the input
        // relative to the ship for the flares.
        lateral_input = MathUtilities.ToFlatVec2(rotation_inverse
            * MathUtilities.FromFlatVec2(m_Brain.DesiredLateral));
      }

      float applied_speed = m_SpeedThrust * Brain.GetSpeedMultiplier();
      Vector3 lateral_dir = MathUtilities.FromFlatVec2(Brain.DesiredLateral * applied_speed);
      // Inputs shorter than about 0.316 (squared 0.1) are ignored. The force is an acceleration,
      // so it does not depend on mass.
      m_Rigidbody.AddForce(lateral_dir, ForceMode.Acceleration);
    }

    if (Brain.DesiredSprint)
    {
      Vector3 sprint_direction = m_Transform.forward * m_SpeedSprint;
      m_Rigidbody.AddForce(sprint_direction, ForceMode.Acceleration);
      // The shake plays only on the step where sprinting starts, not while it is held.
      if (!m_WasSprinting)
      {
        ScreenShaker.RequestShake(0.1f, 0.5f);
      }
    }

    m_WasSprinting = Brain.DesiredSprint;

    // Apply angular forces
    float current_heading = Mathf.Repeat(m_Transform.eulerAngles.y, 360);
    // Wraps the difference into [−180, 180) so the ship turns the short way. Example: desired 10,
    // current 350 gives −160 + 180 = 20 after wrapping.
    float heading_diff = Mathf.Repeat(Brain.DesiredHeading - current_heading + 180, 360) - 180;

    // Anti PingPong: Decrease speed proportionally to how much remains to target heading.
    // Cancel if about to flip camera around.
    float target_speed_factor = Mathf.Clamp01(Mathf.Abs(heading_diff) / m_AntiPingPongArc);

    // Mathf.Sign returns 1 for 0, so a ship with no spin counts as turning in the positive
    // direction.
    float dir_current = Mathf.Sign(m_Rigidbody.angularVelocity.y);
    float dir_target = Mathf.Sign(heading_diff);
    // Example: a 20° difference with a 40° arc gives factor 0.5, so a turn speed of 60 adds 30
    // this step.
    float target_speed = dir_target * target_speed_factor * m_SpeedTurn;

    // Near the target and already turning toward it, the current spin is cut by fixedDeltaTime ×
    // strength each step, 0.02 × 8 = 16% at default values.
    if (target_speed_factor < 1.0f && Mathf.Approximately(dir_current, dir_target))
    {
      // Lerp to 0 so we don't pass beyond and start to ping-pong
      m_Rigidbody.angularVelocity = Vector3.Lerp(
          m_Rigidbody.angularVelocity, Vector3.zero, Time.fixedDeltaTime * m_AntiPingPongStrength);
    }

    m_Rigidbody.AddTorque(0, target_speed, 0, ForceMode.VelocityChange);

    // Clamp velocities & angular velocities to avoid going faster and further than expected
    // while still allowing for a bit of flatspin and inertia
    m_Rigidbody.linearVelocity =
        Vector3.ClampMagnitude(m_Rigidbody.linearVelocity, m_MaxLinearVelocity);
    // AddTorque adds velocity every step, so this clamp is what limits the turn rate.
    m_Rigidbody.angularVelocity =
        Vector3.ClampMagnitude(m_Rigidbody.angularVelocity, m_MaxAngularVelocity);

    if (null != m_Flares)
    {
      m_Flares.SetFlare(Brain.DesiredSprint, lateral_input);
    }
  }

  public override void TakeDamage(float damage)
  {
    base.TakeDamage(damage);

    // Any damage to an AI ship alerts every AI.
    if (Brain is ShipBrainAI ai)
    {
      ai.AlertAll();
    }
  }

  public override void Kill()
  {
    base.Kill();

    // Ships still die when no SessionManager exists; it is simply not told.
    var session = FindAnyObjectByType<SessionManager>();
    if (null != session)
    {
      session.OnShipKilled(this);
    }
  }
}
