/*
 * On Awake, spawns the selected player prefab, or the session default, at this transform.
 */
using UnityEngine;

public class PlayerSpawnPoint : MonoBehaviour
{
  void Awake()
  {
    var session = FindAnyObjectByType<SessionManager>();
    Instantiate(
        null != SessionManager.SelectedPlayer ? SessionManager.SelectedPlayer : session.m_DefaultPlayer,
        transform.position, transform.rotation);
  }
}
