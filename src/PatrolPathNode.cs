/*
 * Linked patrol waypoint: each node points to the next and has a reach radius.
 */
using UnityEngine;

public class PatrolPathNode : MonoBehaviour
{
  public PatrolPathNode m_NextNode;

  /// <summary>
  /// The Min attribute clamps values entered in the inspector to at least 1.
  /// </summary>
  [Min(1)]
  public float m_AcquireRadius;
}
