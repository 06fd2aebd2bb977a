/*
 * Loads a scene by name through SceneManager, which replaces every scene that is open.
 */
using UnityEngine.SceneManagement;

public static class SceneController
{
    public enum LoadingScene { MenuToGame, GameToMenu }

    public static void LoadScene(string sceneName, LoadingScene loadingScene)
    {
        SceneManager.LoadScene(sceneName);
    }
}
