using UnityEngine;

/// <summary>
/// The game's first object, in the menu scene and kept across scenes; a second copy, made when
/// the menu loads again, removes itself.
/// </summary>
public class GameController : MonoBehaviour
{
    private static GameController instance;

    /// <summary>
    /// Set when a section is finished, so that the garage opens on the map.
    /// </summary>
    public static bool isLevelUp;

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        // Before any label is set: MenuTextController.Awake reads the texts.
        TextManager.InitLanguage();
        CoinManager.coinDoubler = PlayerPrefs.GetInt("coinDoubler", 1);
    }

    /// <summary>
    /// Loads the current stage's level scene, e.g. "level1-1".
    /// </summary>
    public static void PlayGame()
    {
        SceneController.LoadScene("level" + GameData.ActualLevelId + "-" + GameData.ActualSectionId, SceneController.LoadingScene.MenuToGame);
    }
}
