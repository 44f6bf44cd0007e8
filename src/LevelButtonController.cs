/*
 * Shows a level's title, description and preview image on the menu's detail page while the pointer
 * is over this button, and hides the page when it leaves; a click stores the level's target scene
 * in SessionManager, then calls the menu's ToShipSelect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Neither field is serialized, so code must set both before any pointer event or click.
    /// </summary>
    [System.NonSerialized] public LevelDefinition m_Level;
    [System.NonSerialized] public MainMenuController m_Menu;

    public void OnPointerEnter(PointerEventData eventData)
    {
        m_Menu.m_LevelTitleText.text = m_Level.m_Title;
        m_Menu.m_LevelDescText.text = m_Level.m_Description;
        m_Menu.m_LevelImage.gameObject.SetActive(true);
        m_Menu.m_LevelImage.sprite = m_Level.m_PreviewImage;

        m_Menu.m_LevelDetailPage.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Only the page is hidden; the text and image keep their values until the next hover
        // overwrites them.
        m_Menu.m_LevelDetailPage.SetActive(false);
    }

    public void OnClick()
    {
        SessionManager.SelectedLevel = m_Level.m_TargetScene;
        m_Menu.ToShipSelect();
    }
}
