/*
 * Aims one ship weapon mount, picks its target, and fires its weapon in charge, clip and reload
 * cycles. Ship calls SetWeapon once to set the owner, spawn the barrel mesh and make a reticle,
 * then calls SetFiring every frame. Update turns the barrel toward the mouse, a predicted target
 * point, or straight ahead, and moves the reticle. SetFiring starts FireClipCoroutine. That
 * coroutine charges, fires a clip through FireSingle, then reloads, and repeats while firing is
 * held. The charge and reload steps also fill the optional charge bar. Releasing fire during the
 * charge stops the cycle and resets its state by hand.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class Hardpoint : MonoBehaviour
{
  /// <summary>
  /// Fixed mounts always aim and fire along the hardpoint's forward axis and never search for
  /// targets, so m_CurrentBestTarget stays null for them.
  /// </summary>
  [HideInInspector] public bool m_IsFixedMount = true;
  public WeaponDefinition m_DefaultWeapon;

  [Header("Charge UI")]
  public Renderer m_ChargeBar;
  /// <summary>
  /// When this is null, charge and reload become plain waits and the bar is never updated.
  /// </summary>
  public WeaponChargeConfiguration m_ChargeConfig;
  private MaterialPropertyBlock m_ChargeProperties;

  // Cached state
  private bool m_IsFiring;
  private bool m_IsCharging;
  /// <summary>
  /// True only between the start and the end of a charge, so releasing fire cancels the cycle only
  /// in that window and never mid-clip or mid-reload.
  /// </summary>
  private bool m_IsCancelPossible;
  private GameObject m_ChargeVFXInstance;
  /// <summary>
  /// Locked when a charge starts and cleared after the clip, so the barrel and reticle keep
  /// tracking the same ship while it fires even if a closer one appears.
  /// </summary>
  private Ship m_CurrentActualTarget;

  // Cached references
  private Transform m_Transform;
  private Rigidbody m_OwnerRigidbody;
  private Ship m_Owner;
  private SessionManager m_Session;
  private WeaponDefinition m_Weapon;
  private Transform m_BarrelTransform;
  private Transform m_Reticle;
  private Ship m_CurrentBestTarget;
  private MouseReticle m_Mouse;

  /// <summary>
  /// Holds the last started clip coroutine, so a new one can wait for it to finish before it
  /// begins.
  /// </summary>
  private Coroutine m_ClipFireCoroutine;

  private void Awake()
  {
    m_Transform = GetComponent<Transform>();
    m_Session = FindAnyObjectByType<SessionManager>();
  }

  /// <summary>
  /// The reticle is instantiated without a parent, so it does not follow this object's active state
  /// and has to be toggled here.
  /// </summary>
  private void OnEnable()
  {
    if (null != m_Reticle)
    {
      m_Reticle.gameObject.SetActive(true);
    }
  }

  private void OnDisable()
  {
    if (null != m_Reticle)
    {
      m_Reticle.gameObject.SetActive(false);
    }
  }

  private void Update()
  {
    // Gather and update state
    if (!m_IsFixedMount)
    {
      // Re-evaluated every frame, so the preferred target can change between clips.
      m_CurrentBestTarget = GetBestTarget();
    }

    Ship target = null != m_CurrentActualTarget ? m_CurrentActualTarget : m_CurrentBestTarget;

    Vector3 desiredDirection;
    if (m_IsFixedMount)
    {
      desiredDirection = m_Transform.forward;
    }
    else if (null != m_Mouse)
    {
      // With a mouse reticle present, the player aims at the cursor point and target leading is
      // skipped.
      desiredDirection = (m_Mouse.TargetPosition - m_Transform.position).normalized;
    }
    else if (null == target)
    {
      desiredDirection = m_Transform.forward;
    }
    else
    {
      Vector3 bulletTrajectory = LeadOnTarget(target);
      desiredDirection = (bulletTrajectory - m_Transform.position).normalized;
    }

    // Moves a fraction of the remaining rotation each frame; at 60 fps that is 4/60, about 6.7%,
    // giving a smooth turn that slows as it nears the aim.
    m_BarrelTransform.rotation = Quaternion.Lerp(
        m_BarrelTransform.rotation, Quaternion.LookRotation(desiredDirection),
        4 * Time.deltaTime);

    // Players see the reticle whenever there is a target; AI mounts show it only while charging,
    // as a warning of the incoming shot.
    bool displayReticle = null != target && (!IsAI() || m_IsCharging);

    if (displayReticle)
    {
      if (m_Owner.Brain.IsAllied())
      {
        Vector3 desiredPosition = LeadOnTarget(target);
        // Snaps into place when the reticle was hidden, then eases toward the moving lead point at
        // 3 × deltaTime per frame.
        m_Reticle.position = m_Reticle.gameObject.activeSelf ?
            Vector3.Lerp(m_Reticle.position, desiredPosition, 3f * Time.deltaTime)
            : desiredPosition;
      }
      else
      {
        // Non-allied owners get their reticle placed on the mount itself rather than on the
        // predicted point.
        m_Reticle.position = m_Transform.position;
      }
    }

    m_Reticle.gameObject.SetActive(displayReticle);
  }

  /// <summary>
  /// Must run before Update or firing, because those use the owner, rigidbody, barrel and reticle
  /// it assigns without checks.
  /// </summary>
  public void SetWeapon(Ship owner, WeaponDefinition weapon)
  {
    m_Owner = owner;
    m_OwnerRigidbody = owner.GetComponent<Rigidbody>();
    m_Weapon = weapon;

    m_IsFiring = false;
    GameObject barrelObj = Instantiate(weapon.m_MeshPrefab, m_Transform);
    m_BarrelTransform = barrelObj.transform;

    // The reticle prefab depends on the owner's side, so friendly and hostile aim markers look
    // different.
    GameObject reticlePrefab = owner.Brain.IsAllied() ?
        m_Session.m_TargetReticleFriendly : m_Session.m_TargetReticleHostile;
    m_Reticle = Instantiate(reticlePrefab).transform;
    m_Reticle.gameObject.SetActive(false);

    if (null != m_ChargeBar)
    {
      SetChargeBarColor(m_ChargeConfig.m_ColorReady, m_ChargeConfig.m_ColorReady, 1f);
    }

    // Only non-AI owners look up the mouse reticle, so AI mounts always aim by leading the target.
    if (!IsAI())
    {
      m_Mouse = FindAnyObjectByType<MouseReticle>();
    }
  }

  /// <summary>
  /// Ship.Update calls this every frame.
  /// </summary>
  public void SetFiring(bool firing)
  {
    // Repeated calls with the same value return here, so the clip coroutine is not restarted each
    // frame.
    if (m_IsFiring == firing)
    {
      return;
    }

    m_IsFiring = firing;

    // Releasing fire outside the charge window leaves the running coroutine to finish its clip and
    // reload; its loop then sees m_IsFiring false and ends.
    if (m_IsFiring)
    {
      m_ClipFireCoroutine = StartCoroutine(FireClipCoroutine());
    }
    else if (m_IsCancelPossible)
    {
      // This also stops the nested charge coroutine, so the charge state, locked target, bar and
      // VFX are reset here by hand.
      StopAllCoroutines();
      m_ClipFireCoroutine = null;
      m_CurrentActualTarget = null;

      m_IsCharging = false;
      if (null != m_ChargeBar)
      {
        SetChargeBarColor(m_ChargeConfig.m_ColorReady, m_ChargeConfig.m_ColorReady, 1f);
      }

      if (null != m_ChargeVFXInstance)
      {
        Destroy(m_ChargeVFXInstance);
      }
    }
  }

  private bool HasAvailableTarget()
  {
    if (m_IsFixedMount)
    {
      return true;
    }

    return m_CurrentBestTarget != null;
  }

  /// <summary>
  /// Estimates flight time as the current distance divided by projectile speed, then moves the
  /// target along its velocity for that time. Example: 100 units away at speed 50 gives 2 s; a
  /// target moving at (5,0,0) gives a point 10 units ahead. The distance used is the current one,
  /// not the distance to the predicted point.
  /// </summary>
  private Vector3 LeadOnTarget(Ship target)
  {
    float timeToImpact =
        Vector3.Distance(target.m_Transform.position, m_Transform.position) / m_Weapon.m_BaseSpeed;
    Vector3 rbvel = target.m_Rigidbody.linearVelocity * timeToImpact;
    return target.m_Transform.position + rbvel;
  }

  /// <summary>
  /// Filters living enemy ships within range of the mount, sorts them by distance from the aim
  /// point, and returns the nearest one inside the acquire arc, or null.
  /// </summary>
  private Ship GetBestTarget()
  {
    // AI owners pick no target until their brain is alert.
    if (IsAI() && !((ShipBrainAI)m_Owner.Brain).IsAlert)
    {
      return null;
    }

    Vector3 barrel_pos = m_Transform.position;
    float acquire_range_mult = 1;
    Vector3 acquire_pos = barrel_pos;
    // With a mouse, candidates are ranked by closeness to the cursor, and the multiplier is
    // applied to the squared range. A range of 20 then allows 400 × 3 = 1200, a radius of about
    // 34.6.
    if (null != m_Mouse)
    {
      acquire_pos = m_Mouse.TargetPosition;
      acquire_range_mult = 3;
    }
    // A ship is kept when its IsAllied value differs from the owner's, which selects the opposing
    // side in both directions.
    bool opposite_faction = !m_Owner.Brain.IsAllied();

    // Range is measured from the mount, while the sort below uses acquire_pos, so the cursor only
    // changes the order, not who is in range.
    var candidates = m_Session.AllShips
        .Where(ship => null != ship && !ship.IsDead)
        .Where(ship => ship.Brain.IsAllied() == opposite_faction)
        .Where(ship => (ship.m_Transform.position - barrel_pos).sqrMagnitude
            <= m_Weapon.m_AcquireMaxRange * m_Weapon.m_AcquireMaxRange * acquire_range_mult)
        .ToList();

    candidates.Sort((lhs, rhs) =>
    {
      float lhsSqDist = (lhs.m_Transform.position - acquire_pos).sqrMagnitude;
      float rhsSqDist = (rhs.m_Transform.position - acquire_pos).sqrMagnitude;
      return Comparer<float>.Default.Compare(lhsSqDist, rhsSqDist);
    });

    foreach (var candidate in candidates)
    {
      Vector3 toTarget = candidate.m_Transform.position - barrel_pos;
      float distance = toTarget.magnitude;

      // Vector3.Angle returns 0 to 180 degrees, so in effect this accepts any candidate whose
      // angle from the mount's forward axis is at most m_AcquireArc.
      float arc = Vector3.Angle(m_Transform.forward, toTarget / distance);
      if (!(arc < -m_Weapon.m_AcquireArc) && !(arc > m_Weapon.m_AcquireArc))
      {
        return candidate;
      }
    }

    return null;
  }

  private IEnumerator FireClipCoroutine()
  {
    // The first step runs inside StartCoroutine, before SetFiring stores this coroutine, so this
    // field still refers to the previous clip coroutine, and the new one waits for it to end.
    if (null != m_ClipFireCoroutine)
    {
      yield return m_ClipFireCoroutine;
    }

    while (m_IsFiring)
    {
      // Players always start a charge, even without a target; AI mounts wait a frame at a time
      // until they have one, and fixed mounts always count as having one.
      if (!IsAI() || HasAvailableTarget())
      {
        // For fixed mounts this stays null, because they never update the best target.
        m_CurrentActualTarget = m_CurrentBestTarget;

        m_IsCharging = true;
        if (null != m_Weapon.m_VFXCharge)
        {
          m_ChargeVFXInstance = Instantiate(m_Weapon.m_VFXCharge, m_Transform);
        }

        // Cancelling in SetFiring is only allowed while the nested charge coroutine runs.
        m_IsCancelPossible = true;
        yield return ChargeTimeCoroutine();

        m_IsCancelPossible = false;
        m_IsCharging = false;

        if (null != m_ChargeVFXInstance)
        {
          Destroy(m_ChargeVFXInstance);
        }

        // Shots are spaced by m_TimePerBullet; a clip of 3 at 0.1 s takes 0.3 s before the reload
        // starts.
        for (int bulletIndex = 0; bulletIndex < m_Weapon.m_ClipSize; ++bulletIndex)
        {
          FireSingle();
          yield return new WaitForSeconds(m_Weapon.m_TimePerBullet);
        }

        // The lock is released before the reload, so Update falls back to the best target.
        m_CurrentActualTarget = null;

        yield return ReloadTimeCoroutine();

        if (null != m_Weapon.m_VFXReloaded)
        {
          Instantiate(m_Weapon.m_VFXReloaded, m_Transform.position, m_Transform.rotation);
        }
      }
      else
      {
        yield return null;
      }
    }
  }

  /// <summary>
  /// Fills the bar from empty to full over the windup time, ending on the firing colour.
  /// </summary>
  private IEnumerator ChargeTimeCoroutine()
  {
    if (null == m_ChargeConfig)
    {
      yield return new WaitForSeconds(m_Weapon.m_TimeWindup);
      yield break;
    }

    yield return ChargeBarCoroutine(
        0, 1, m_Weapon.m_TimeWindup, m_ChargeConfig.m_ColorChargeHot,
        m_ChargeConfig.m_ColorChargeCold, m_ChargeConfig.m_ColorFiring);
  }

  /// <summary>
  /// Drains the bar from full to empty over the reload time, ending on the ready colour.
  /// </summary>
  private IEnumerator ReloadTimeCoroutine()
  {
    if (null == m_ChargeConfig)
    {
      yield return new WaitForSeconds(m_Weapon.m_TimeReload);
      yield break;
    }

    yield return ChargeBarCoroutine(
        1, 0, m_Weapon.m_TimeReload, m_ChargeConfig.m_ColorReloadHot,
        m_ChargeConfig.m_ColorReloadCold, m_ChargeConfig.m_ColorReady);
  }

  /// <summary>
  /// Interpolates the fill from a to b as t runs from 0 to length. With length 2, the fill at t = 1
  /// is halfway. The bar is then set to final_color at fill 1, whatever b was. A length of 0 or
  /// less skips the loop and only sets the final state.
  /// </summary>
  private IEnumerator ChargeBarCoroutine(
      float a,
      float b,
      float length,
      Color bg_color,
      Color fg_color,
      Color final_color)
  {
    float t = 0;
    while (t < length)
    {
      SetChargeBarColor(
          bg_color,
          fg_color,
           Mathf.Lerp(a, b, t / length));
      t += Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }
    SetChargeBarColor(final_color, final_color, 1f);
  }

  /// <summary>
  /// Spawns one projectile from the mount along the barrel, adds part of the owner's speed to it,
  /// and applies optional spread, fire VFX and recoil.
  /// </summary>
  private void FireSingle()
  {
    // Compute shot direction
    float relative_speed = Mathf.Max(m_OwnerRigidbody.linearVelocity.magnitude, 0.01f);
    // The 0.01 floor avoids dividing by zero when the ship is still. The dot is the cosine between
    // the barrel and the owner's motion, clamped so that shooting sideways or backward adds
    // nothing.
    float dot_factor = Mathf.Clamp01(
        Vector3.Dot(m_BarrelTransform.forward, m_OwnerRigidbody.linearVelocity / relative_speed));

    float additional_speed = relative_speed * dot_factor;
    float deflect_angle = 0.0f;
    if (0 < m_Weapon.m_SpreadArc)
    {
      // Spread is a random yaw of up to ±m_SpreadArc degrees around the world Y axis.
      deflect_angle = Random.Range(-m_Weapon.m_SpreadArc, m_Weapon.m_SpreadArc);
    }

    // Example: base speed 50 with an owner moving at 10 straight along the barrel gives 60; moving
    // sideways gives 50.
    Vector3 projectile_velocity = Quaternion.Euler(0f, deflect_angle, 0)
        * m_BarrelTransform.forward * (m_Weapon.m_BaseSpeed + additional_speed);
    Quaternion projectile_rotation = Quaternion.LookRotation(projectile_velocity.normalized);

    // Instantiate and configure projectile
    GameObject projectile = Instantiate(
        m_Weapon.m_ProjectilePrefab, m_Transform.position, projectile_rotation);

    // The body has no gravity or damping, so the projectile keeps a constant velocity until
    // Projectile slows it on impact.
    var rigidbody = projectile.AddComponent<Rigidbody>();
    rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
    rigidbody.linearDamping = 0;
    rigidbody.angularDamping = 0;
    rigidbody.useGravity = false;
    rigidbody.linearVelocity = projectile_velocity;

    var projectile_comp = projectile.AddComponent<Projectile>();
    projectile_comp.Owner = m_Owner;
    projectile_comp.Source = m_Weapon;
    // Lifetime despawn; Projectile can also destroy it earlier when it falls below its minimum
    // speed.
    Destroy(projectile, m_Weapon.m_LifetimeSeconds);

    // VFX
    if (null != m_Weapon.m_VFXFire)
    {
      Instantiate(m_Weapon.m_VFXFire, m_Transform.position, projectile_rotation);
    }
    // Optional recoil
    if (0 != m_Weapon.m_Recoil)
    {
      // Recoil pushes along the mount's forward axis, not the barrel's, as an impulse on the owner
      // ship.
      m_OwnerRigidbody.AddForce(-m_Transform.forward * m_Weapon.m_Recoil, ForceMode.Impulse);
    }
  }

  private bool IsAI()
  {
    return m_Owner.Brain is ShipBrainAI;
  }

  /// <summary>
  /// Creates the property block once and reuses it, so shader values are set on this renderer
  /// without creating a material instance.
  /// </summary>
  private void SetChargeBarColor(Color back, Color front, float fill)
  {
    if (null == m_ChargeBar)
    {
      return;
    }

    if (null == m_ChargeProperties)
    {
      m_ChargeProperties = new MaterialPropertyBlock();
    }

    m_ChargeProperties.SetColor("_ColorNegative", back);
    m_ChargeProperties.SetColor("_ColorPositive", front);
    m_ChargeProperties.SetFloat("_ChargeLevel", fill);
    m_ChargeBar.SetPropertyBlock(m_ChargeProperties);
  }
}
