using UnityEngine;

/// <summary>
/// Data-only asset pairing a lightweight menu preview with the prefab actually spawned in play.
/// </summary>
[CreateAssetMenu(menuName = "Ship Definition")]
public class ShipDefinition : ScriptableObject
{
    /// <summary> User-facing name of the ship. </summary>
    public string m_Title;

    /// <summary> User-facing description of the ship. </summary>
    [TextArea(2, 3)]
    public string m_Description;

    /// <summary> Spawned during selection menus. </summary>
    public GameObject m_PreviewPrefab;

    /// <summary> Spawned during the game. </summary>
    public GameObject m_ShipPrefab;
}
