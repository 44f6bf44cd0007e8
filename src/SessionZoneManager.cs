/*
 * Watches the player's distance from the world origin and drives the leave-warning, objective and
 * game-over panels. Beyond m_WarnRadius the leave warning shows. The first time the player passes
 * m_LeaveRadius, they win if SessionManager has already called SetLeaveAllowed; otherwise the
 * player ship is killed. That kill comes back through SessionManager as SetPlayerKilled, which
 * shows the lose panel after a delay.
 */
using System.Collections;

using UnityEngine;

public class SessionZoneManager : MonoBehaviour
{
  [Header("Manager References")]
  public SessionManager m_Session;

  /// <summary>
  /// Distances from the world origin; the warning band runs from 80 to 140 units by default.
  /// </summary>
  public float m_WarnRadius = 80.0f;
  public float m_LeaveRadius = 140.0f;

  [Header("UI - Leave Warning")]
  public GameObject m_PanelLeave;
  public GameObject m_TextLeaveWarning;
  public GameObject m_TextLeaveOK;

  [Header("UI - Objective Complete")]
  public GameObject m_PanelObjectiveComplete;

  [Header("UI - Game Over")]
  public GameObject m_PanelGameOver;
  public GameObject m_TextGameOverWin;
  public GameObject m_TextGameOverLose;

  private bool m_HasLeft;
  /// <summary>
  /// Set once by SetLeaveAllowed and never cleared.
  /// </summary>
  private bool m_CanLeave;

  private void Awake()
  {
    m_TextLeaveOK.SetActive(false);
    m_PanelLeave.SetActive(false);
    m_PanelObjectiveComplete.SetActive(false);
    m_PanelGameOver.SetActive(false);
  }

  private void FixedUpdate()
  {
    // Squared distance from the origin, compared with squared radii to avoid a square root.
    float sqr_player_range = m_Session.PlayerShip.m_Transform.position.sqrMagnitude;

    bool displayWarningPanels =
        !m_Session.PlayerShip.IsDead
        && (sqr_player_range >= (m_WarnRadius * m_WarnRadius)
        && !m_HasLeft);
    m_PanelLeave.SetActive(displayWarningPanels);

    // m_HasLeft latches, so crossing the boundary again does nothing.
    if (!m_HasLeft && sqr_player_range >= (m_LeaveRadius * m_LeaveRadius))
    {
      m_HasLeft = true;
      if (m_CanLeave)
      {
        m_PanelGameOver.SetActive(true);
        m_PanelObjectiveComplete.SetActive(false);
        m_TextGameOverWin.SetActive(true);
        m_TextGameOverLose.SetActive(false);
        return;
      }

      // Routes through Ship.Kill, which tells SessionManager, which then calls SetPlayerKilled
      // here.
      m_Session.PlayerShip.Kill();
    }
  }

  public void SetLeaveAllowed()
  {
    Debug.Log("ZoneManager: SetLeaveAllowed");

    m_CanLeave = true;
    // The leave panel is tinted translucent black and its text swapped, turning the warning into a
    // prompt to exit.
    m_PanelLeave.GetComponent<UnityEngine.UI.Image>().color
        = new Color(0.0f, 0.0f, 0.0f, 0.7f);
    m_PanelObjectiveComplete.SetActive(true);
    m_TextLeaveOK.SetActive(true);
    m_TextLeaveWarning.SetActive(false);
  }

  public void SetPlayerKilled()
  {
    Debug.Log("ZoneManager: SetPlayerKilled");

    var camera = FindAnyObjectByType<FollowCamera>();
    if (null != camera)
    {
      camera.enabled = false;
    }

    m_PanelLeave.SetActive(false);
    m_PanelObjectiveComplete.SetActive(false);

    StartCoroutine(PlayerKilledCoroutine());
  }

  private IEnumerator PlayerKilledCoroutine()
  {
    // Scaled-time delay before the lose screen shows.
    yield return new WaitForSeconds(2);
    m_TextGameOverWin.SetActive(false);
    m_TextGameOverLose.SetActive(true);
    m_PanelGameOver.SetActive(true);
  }
}
