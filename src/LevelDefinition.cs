using UnityEngine;

/// <summary>
/// Data-only asset; the scene named here is what gets loaded, so it must match a scene included in
/// the build.
/// </summary>
[CreateAssetMenu(menuName = "Level Definition")]
public class LevelDefinition : ScriptableObject
{
    /// <summary> User-facing name of the level. </summary>
    public string m_Title;

    /// <summary> User-facing description of the level. </summary>
    [TextArea(2, 3)]
    public string m_Description;

    /// <summary> Picture to use when selecting it in the UI. </summary>
    public Sprite m_PreviewImage;

    /// <summary> Name of the scene to use in a "SceneManager.LoadScene" call. </summary>
    public string m_TargetScene;
}
