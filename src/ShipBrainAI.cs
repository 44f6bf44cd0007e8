using System.Collections;
using UnityEngine;
using PixelPlay.OffScreenIndicator;

/// <summary>
/// Enemy brain: follows patrol nodes or wanders until the player comes within range, then alerts
/// every AI ship and circles the player.
/// </summary>
public class ShipBrainAI : ShipBrain
{
    private const float k_AIOrbitRangeMin = 14f;
    private const float k_AIOrbitRangeMax = 25f;
    private const float k_AIDetectionRange = 20f;
    private const float k_AIPatrolRangeMin = 10f;
    private const float k_AIPatrolRangeMax = 20f;
    private const float k_AIAlertJitter = 4f;
    private const float k_AIThinkIntervalJitter = 2f;
    private const float k_AIThinkInterval = 2f;
    private const float k_PatrolInterval = 6f;

    [RangeAttribute(0f, 1f)]
    public float m_PatrolSpeedLimit = 1f;

    [Header("Scenario")]
    public bool m_IsMissionCritical;

    [Header("Behavior - Idle")]
    public PatrolPathNode m_FirstPatrolNode;

    private SessionManager m_Session;
    private PatrolPathNode m_CurrentPatrolNode;
    private IndicatorTarget m_Indicator;
    public bool IsAlert { get { return m_IsAlert; } }

    private Transform m_HostTransform;
    private Transform m_CurrentPatrolNodeTransform;
    private bool m_IsAlert;
    private float m_PatrolSelectTimestamp;

    /// <summary> Position AI is trying to get to. </summary>
    private Vector2 m_SteeringTarget;

    /// <summary>
    /// Position AI is trying to aim at. AI will try to keep this target within the aiming arc. This is not necessarily the
    /// same as the target being steered towards, e.g. a ship, just out of sight around a corner.
    /// </summary>
    private Vector2 m_LookTarget;

    protected override void Awake()
    {
        base.Awake();

        // Assumes one SessionManager in the scene; FixedUpdate reads it without a null check.
        m_Session = Object.FindAnyObjectByType<SessionManager>();
        if (m_FirstPatrolNode != null)
        {
            SetNextPatrolNode(m_FirstPatrolNode);
        }

        m_Indicator = GetComponentInChildren<IndicatorTarget>();
        if (m_Indicator != null)
        {
            if (m_IsMissionCritical)
            {
                // Mission-critical ships get a boxed, gold indicator.
                m_Indicator.NeedBoxIndicator = true;
                m_Indicator.TargetColor = new Color(0.83f, 0.7f, 0.28f);
            }

            // Indicator shows from the start only for mission-critical ships; others get it on
            // alert.
            m_Indicator.enabled = m_IsMissionCritical;
        }
    }

    // Start is called just before any of the Update methods is called the first time. This is helpful for one-time setup
    // where other scripts' Awake() or OnEnable() might be expected to have run first.
    void Start()
    {
        // Done in Start rather than Awake because Host.m_Transform is filled in the Ship's own
        // Awake.
        m_HostTransform = Host.m_Transform;

        StartCoroutine(ThinkCoroutine());
    }

    private void FixedUpdate()
    {
        // Zero vector when already at the target, since normalized of zero stays zero.
        Vector2 direction_vector = (m_SteeringTarget - MathUtilities.ToFlatVec2(m_HostTransform.position)).normalized;
        Vector2 look_vector = (m_LookTarget - MathUtilities.ToFlatVec2(m_HostTransform.position)).normalized;

        DesiredLateral = direction_vector;
        DesiredHeading = MathUtilities.CalculateHeading(look_vector);
        // An alert ship fires both weapons constantly, whether or not anything is in its arc.
        DesiredFirePrimary = m_IsAlert;
        DesiredFireSecondary = m_IsAlert;

        // Demo mode skips detection, so the player is never looked up there.
        if (!m_IsAlert && !m_Session.m_DemoMode)
        {
            Vector3 difference = m_Session.PlayerShip.m_Transform.position - m_HostTransform.position;
            // Faster to use squared than to calculate distance, since that square roots.
            if (difference.sqrMagnitude < (k_AIDetectionRange * k_AIDetectionRange))
            {
                // One ship spotting the player alerts the whole group.
                AlertAll();
            }
        }

        // Reaching a node's acquire radius advances to its next node; a null next node would fail
        // inside SetNextPatrolNode.
        if (m_CurrentPatrolNode != null)
        {
            Vector3 difference = m_CurrentPatrolNode.transform.position - m_HostTransform.position;
            if (difference.sqrMagnitude < m_CurrentPatrolNode.m_AcquireRadius * m_CurrentPatrolNode.m_AcquireRadius)
            {
                SetNextPatrolNode(m_CurrentPatrolNode.m_NextNode);
            }
        }
    }

    IEnumerator ThinkCoroutine()
    {
        // Note this is a never ending coroutine. It only exits when the host object is destroyed and the coroutine is
        // automatically culled.
        while (!Host.IsDead)
        {
            // Targets are only re-picked every 2 to 4 seconds; between thinks the ship keeps
            // heading for the last target.
            if (m_IsAlert && m_Session.PlayerShip != null && !m_Session.PlayerShip.IsDead)
            {
                // Try to orbit around player.
                Vector2 player_position = (MathUtilities.ToFlatVec2(m_Session.PlayerShip.m_Transform.position));

                // pick a steering target a short distance away in a random direction.
                Vector2 random_vector = Random.insideUnitCircle;
                // Length lands between 14 and 25: a unit-circle point of length 0.5 gives 0.5*11 +
                // 14 = 19.5.
                Vector2 steering_delta = random_vector * (k_AIOrbitRangeMax - k_AIOrbitRangeMin) + random_vector.normalized * k_AIOrbitRangeMin;
                // Plane through the player facing the ship, splitting space into the ship's side
                // and the far side.
                Vector3 orbit_plane_normal = (m_HostTransform.position - MathUtilities.FromFlatVec2(player_position)).normalized;
                Plane orbit_plane = new Plane(orbit_plane_normal, MathUtilities.FromFlatVec2(player_position));
                if (!orbit_plane.GetSide(MathUtilities.FromFlatVec2(player_position + steering_delta)))
                {
                    // Mirror the target onto the ship's side so it circles near rather than
                    // crossing over the player.
                    steering_delta = -steering_delta;
                }

                // Looks at the player while moving to the orbit point, so weapons stay pointed at
                // it.
                SetSteeringTarget(player_position + steering_delta, player_position);
            }
            else if (m_CurrentPatrolNode != null)
            {
                // Fly towards patrol point, then proceed to next patrol point.
                Vector2 patrol_position = MathUtilities.ToFlatVec2(m_CurrentPatrolNodeTransform.position);
                SetSteeringTarget(patrol_position, patrol_position);
            }
            else if (Time.time >= m_PatrolSelectTimestamp)
            {
                // Patrol at random, seeking targets.

                // pick a steering target a short distance away in a random direction.
                Vector2 random_vector = Random.insideUnitCircle;
                // Random offset between 10 and 20 units from the ship's current spot.
                Vector2 steering_delta = (random_vector * k_AIPatrolRangeMin) + (random_vector.normalized * k_AIPatrolRangeMin);
                Vector2 steering_position = MathUtilities.ToFlatVec2(m_HostTransform.position) + steering_delta;

                SetSteeringTarget(steering_position, steering_position);

                // A new wander point only every 6 seconds, even though the loop thinks more often.
                m_PatrolSelectTimestamp = Time.time + k_PatrolInterval;
            }

            // Fixed delay plus random jitter keeps ships from all re-thinking on the same frame.
            yield return new WaitForSeconds(k_AIThinkInterval);
            yield return new WaitForSeconds(Random.Range(0f, k_AIThinkIntervalJitter));
        }
    }

    public void AlertAll()
    {
        // Guard stops a repeat alert call; m_IsAlert is set only after the delay, so calls in
        // between pass through again.
        if (m_IsAlert)
        {
            return;
        }

        foreach (Ship ship in m_Session.AIShips)
        {
            // Assumes every AI ship in the session carries a ShipBrainAI; anything else throws
            // here.
            ShipBrainAI ai = (ShipBrainAI)ship.Brain;
            // Inactive ships can't run coroutines, so they are skipped and stay unalert.
            if (ai.isActiveAndEnabled)
            {
                ai.StartCoroutine(ai.MakeAlertCoroutine());
            }
        }

        // Session is told once per call, even before any ship is actually alert.
        m_Session.OnAIBecameAlert();
    }

    // This is a coroutine for visual appeal, allowing the AI ships to spot the player and look surpised before attacking one by one.
    IEnumerator MakeAlertCoroutine()
    {
        // Random delay of up to 4 seconds per ship staggers their reactions.
        yield return new WaitForSeconds(Random.Range(0f, k_AIAlertJitter));

        m_IsAlert = true;
        // Clearing the patrol drops the ship out of path following for good.
        m_FirstPatrolNode = null;
        m_CurrentPatrolNode = null;
        if (m_Indicator != null)
        {
            m_Indicator.enabled = true;
        }
    }

    void SetNextPatrolNode(PatrolPathNode node)
    {
        m_CurrentPatrolNode = node;
        // Throws if node is null; callers must pass a real node.
        m_CurrentPatrolNodeTransform = node.GetComponent<Transform>();
        Vector2 patrol_node_position = MathUtilities.ToFlatVec2(m_CurrentPatrolNodeTransform.position);
        SetSteeringTarget(patrol_node_position, patrol_node_position);
    }

    void SetSteeringTarget(Vector2 move_target, Vector2 look_target)
    {
        m_SteeringTarget = move_target;
        m_LookTarget = look_target;
    }

    public override bool IsAllied() { return false; }

    /// <summary>
    /// Patrolling ships move under the limit; alert ships get full speed.
    /// </summary>
    public override float GetSpeedMultiplier()
    {
        if (m_IsAlert)
        {
            return 1f;
        }
        return m_PatrolSpeedLimit;
    }
}
