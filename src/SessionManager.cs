/*
 * Holds the match state: on Awake it collects the player ship, the AI ships and the AI ships
 * marked mission critical as kill objectives. Ships report their deaths through OnShipKilled,
 * which updates the objectives and tells the SessionZoneManager when the player dies or when
 * leaving becomes allowed. In demo mode both steps return early and nothing is collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class SessionManager : MonoBehaviour
{
  [Header("Main Menu")]
  public bool m_DemoMode;

  [Header("Manager References")]
  public SessionZoneManager m_ZoneManager;

  [Header("Global Asset References")]
  public GameObject m_DefaultPlayer;
  public GameObject m_TargetReticleFriendly;
  public GameObject m_TargetReticleHostile;

  [Header("Global Audio Cues")]
  public AudioHelper.AudioCue2D m_CueCriticalEnemyKilled;

  /// <summary>
  /// Static, so the choice survives scene loads and PlayerSpawnPoint can read it in the next scene.
  /// </summary>
  public static GameObject SelectedPlayer { get; set; }
  public static string SelectedLevel { get; set; } = string.Empty;

  public Ship PlayerShip { get; private set; }
  public List<Ship> AIShips { get; private set; }
  public List<Ship> AllShips { get; private set; }

  private List<Ship> KillObjectives { get; set; }

  public event Action OnAIAlerted;

  private void Awake()
  {
    if (m_DemoMode)
    {
      return;
    }

    // Expects exactly one ShipBrainPlayer in the scene; only active objects are collected here and
    // below.
    PlayerShip = FindAnyObjectByType<ShipBrainPlayer>().GetComponent<Ship>();
    AIShips = FindObjectsByType<ShipBrainAI>(
      FindObjectsInactive.Exclude, FindObjectsSortMode.None)
      .Select(brain => brain.GetComponent<Ship>())
      .ToList();
    // The player is appended after the AI ships; Hardpoint target searches iterate this list.
    AllShips = AIShips.Append(PlayerShip).ToList();
    KillObjectives = AIShips
      .Where(candidate => ((ShipBrainAI)candidate.Brain).m_IsMissionCritical)
      .ToList();
  }

  public void OnShipKilled(Ship ship)
  {
    if (m_DemoMode) {
      return;
    }

    // Remove returns true only when the ship was still an objective, so the cue plays once for
    // each mission-critical kill.
    if (KillObjectives.Remove(ship))
    {
      AudioHelper.PlayOneshot2D(m_CueCriticalEnemyKilled);
    }

    if (ship == PlayerShip)
    {
      m_ZoneManager.SetPlayerKilled();
    }

    // Runs on every kill, so after the last objective dies, each later kill calls SetLeaveAllowed
    // again. With no critical ships at all, the first kill allows leaving.
    if (0 == KillObjectives.Count && !PlayerShip.IsDead)
    {
      m_ZoneManager.SetLeaveAllowed();
    }
  }

  public void OnAIBecameAlert()
  {
    OnAIAlerted?.Invoke();
  }
}
