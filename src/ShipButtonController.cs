/*
 * One ship button on the ship select page. Pointer enter fills the menu's detail panel and spawns
 * a preview model. Update spins that preview, and pointer exit destroys it and hides the panel.
 * OnClick stores the ship prefab in SessionManager and loads the level chosen earlier.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ShipButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private const float k_RotateSpeed = 40.0f;

    /// <summary>
    /// Set by MainMenuController when it builds the button; not serialized, so only runtime
    /// assignment fills them.
    /// </summary>
    [System.NonSerialized] public ShipDefinition m_Ship;
    [System.NonSerialized] public MainMenuController m_Menu;

    /// <summary>
    /// The current preview model, or null when none is shown.
    /// </summary>
    [System.NonSerialized] public Transform m_ShipInstance;

    private void Update()
    {
        if (m_ShipInstance != null)
        {
            // Spins at 40 degrees per second around its vertical axis.
            m_ShipInstance.Rotate(0.0f, k_RotateSpeed * Time.deltaTime, 0.0f);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        m_Menu.m_ShipTitleText.text = m_Ship.m_Title;
        m_Menu.m_ShipDescText.text = m_Ship.m_Description;

        // Instantiate the preview
        if (m_Ship.m_PreviewPrefab != null)
        {
            m_ShipInstance = GameObject.Instantiate(m_Ship.m_PreviewPrefab, m_Menu.m_ShipPreviewRoot).transform;
            // A random starting angle, so previews don't always face the same way.
            m_ShipInstance.Rotate(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
        }

        // Turn on the panel
        m_Menu.m_ShipDetailPage.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Clean up the preview object
        if (m_ShipInstance != null)
        {
            // Once destroyed, the reference compares equal to null, so Update stops rotating it.
            Destroy(m_ShipInstance.gameObject);
        }

        // Turn off the panel
        m_Menu.m_ShipDetailPage.SetActive(false);
    }

    public void OnClick()
    {
        Debug.Log($"Selected ship {m_Ship.m_ShipPrefab}; entering level {SessionManager.SelectedLevel}");
        // Stored statically so the value is still there after the scene load on the next line.
        SessionManager.SelectedPlayer = m_Ship.m_ShipPrefab;
        SceneManager.LoadScene(SessionManager.SelectedLevel);
    }
}
