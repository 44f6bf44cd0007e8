/*
 * Fills the area around the player ship with background tiles, one object per layer in each tile
 * cell. A coroutine started in Start checks once per second which cells within the tile range of
 * the player's cell have no dictionary entry, and it spawns those cells. Spawned tiles are kept
 * and are never removed here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParallaxLayerManager : MonoBehaviour
{
    [System.Serializable]
    public struct Layer
    {
        public float m_Y;
        public GameObject m_Prefab;
    }

    public float m_TileSize;
    public int m_TileRange;
    public Layer[] m_Layers;
    private readonly Dictionary<Vector2Int, GameObject[]> m_Items = new Dictionary<Vector2Int, GameObject[]>();

    private void Start()
    {
        StartCoroutine(TileUpdateCoroutine());
    }

    IEnumerator TileUpdateCoroutine()
    {
        SessionManager session = FindAnyObjectByType<SessionManager>();
        if (session == null || session.m_DemoMode)
        {
            yield break;
        }

        while (enabled)
        {
            Vector3 player_position = session.PlayerShip.m_Transform.position;
            // Rounds the player's flat position to the nearest tile index: with tile size 10, x =
            // 14 gives 1 and x = 16 gives 2.
            Vector2Int center = new Vector2Int(Mathf.RoundToInt(player_position.x / m_TileSize), Mathf.RoundToInt(player_position.z / m_TileSize));

            // Covers a square of (2 * range + 1) cells per side, so range 2 checks 25 cells around
            // the center.
            for (int y = -m_TileRange + center.y; y <= m_TileRange + center.y; y++)
            {
                for (int x = -m_TileRange + center.x; x <= m_TileRange + center.x; x++)
                {
                    Vector2Int candidate_tile = new Vector2Int(x, y);
                    if (!m_Items.ContainsKey(candidate_tile))
                    {
                        m_Items.Add(candidate_tile, SpawnTile(candidate_tile));
                    }
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    GameObject[] SpawnTile(Vector2Int position)
    {
        GameObject[] result_array = new GameObject[m_Layers.Length];
        for (int i = 0; i < m_Layers.Length; i++)
        {
            Layer layer = m_Layers[i];
            // Each layer's copy sits at that layer's height and is parented under this object.
            result_array[i] = Instantiate(
                layer.m_Prefab,
                new Vector3(position.x * m_TileSize, layer.m_Y, position.y * m_TileSize),
                Quaternion.identity,
                transform);
        }

        return result_array;
    }
}
