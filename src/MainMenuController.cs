/*
 * Builds the main menu's level and ship buttons from the configured lists and links each button
 * back to this controller. The buttons use the detail fields listed here. Navigation methods
 * switch between four pages by deactivating the others and activating one, and each plays the
 * click cue first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MainMenuController : MonoBehaviour
{

    #region Inspector

    [Header("Configuration")]
    public List<LevelDefinition> m_Levels;
    public List<ShipDefinition> m_Ships;

    [Header("Level Select Page")]
    public GameObject m_LevelButtonPrefab;
    public Transform m_LevelButtonRoot;

    [Header("Ship Select Page")]
    public GameObject m_ShipButtonPrefab;
    public Transform m_ShipButtonRoot;

    [Header("Menu Pages")]
    public GameObject m_MenuMain;
    public GameObject m_MenuHowToPlay;
    public GameObject m_MenuLevelSelect;
    public GameObject m_MenuShipSelect;

    [Header("Audio")]
    public AudioHelper.AudioCue2D m_CueButtonClick;

    [Header("Level Details")]
    public GameObject m_LevelDetailPage;
    public TMP_Text m_LevelTitleText;
    public TMP_Text m_LevelDescText;
    public Image m_LevelImage;

    [Header("Ship Details")]
    public GameObject m_ShipDetailPage;
    public TMP_Text m_ShipTitleText;
    public TMP_Text m_ShipDescText;
    public Transform m_ShipPreviewRoot;

    #endregion // Inspector

    private void Awake()
    {
        // Build level buttons
        foreach (LevelDefinition level in m_Levels)
        {
            // Parenting to the root lets a layout component on that root arrange the buttons.
            GameObject inst = GameObject.Instantiate(m_LevelButtonPrefab, m_LevelButtonRoot);
            // Writes the title into the first text component found on the prefab or its children.
            inst.GetComponentInChildren<TMP_Text>().text = level.m_Title;
            // The prefab must carry this controller on its root, since the next lines use it
            // without a null check.
            var btn = inst.GetComponent<LevelButtonController>();
            btn.m_Level = level;
            btn.m_Menu = this;
        }

        // Build ship buttons
        foreach (ShipDefinition ship in m_Ships)
        {
            GameObject inst = GameObject.Instantiate(m_ShipButtonPrefab, m_ShipButtonRoot);
            inst.GetComponentInChildren<TMP_Text>().text = ship.m_Title;
            var btn = inst.GetComponent<ShipButtonController>();
            btn.m_Ship = ship;
            btn.m_Menu = this;
        }

        // Initial state
        m_LevelDetailPage.SetActive(true);
        // The level image stays hidden until code elsewhere turns it on.
        m_LevelImage.gameObject.SetActive(false);
        m_MenuHowToPlay.SetActive(false);
        m_MenuLevelSelect.SetActive(false);
        m_MenuShipSelect.SetActive(false);
        // The main page is the only menu page left active at start.
        m_MenuMain.SetActive(true);
    }

    #region Navigation

    public void ToMainMenu()
    {
        AudioHelper.PlayOneshot2D(m_CueButtonClick);

        m_MenuHowToPlay.SetActive(false);
        m_MenuLevelSelect.SetActive(false);
        m_MenuShipSelect.SetActive(false);
        m_MenuMain.SetActive(true);
    }

    public void ToHowToPlay()
    {
        AudioHelper.PlayOneshot2D(m_CueButtonClick);

        m_MenuLevelSelect.SetActive(false);
        m_MenuShipSelect.SetActive(false);
        m_MenuMain.SetActive(false);
        m_MenuHowToPlay.SetActive(true);
    }

    /// <summary>
    /// Despite its name, this opens the level select page.
    /// </summary>
    public void ToBossSelect()
    {
        AudioHelper.PlayOneshot2D(m_CueButtonClick);

        m_MenuHowToPlay.SetActive(false);
        m_MenuMain.SetActive(false);
        m_MenuShipSelect.SetActive(false);
        m_MenuLevelSelect.SetActive(true);
    }

    public void ToShipSelect()
    {
        AudioHelper.PlayOneshot2D(m_CueButtonClick);

        m_MenuHowToPlay.SetActive(false);
        m_MenuMain.SetActive(false);
        m_MenuLevelSelect.SetActive(false);
        m_MenuShipSelect.SetActive(true);
    }

    public void QuitGame()
    {
        // Has no effect when running inside the editor.
        Application.Quit();
    }

    #endregion // Navigation
}  // class MainMenuController
