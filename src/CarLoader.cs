using UnityEngine;

/// <summary>
/// Made in the menu scene and kept across scenes, so that a level scene's LevelController finds it
/// in its Awake. Holds one car prefab per car index.
/// </summary>
public class CarLoader : MonoBehaviour
{
    public static CarLoader Instance;

    public GameObject[] cars;

    private void Awake()
    {
        // The menu scene is loaded again on each return to the garage; its new copy removes itself.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public GameObject GetCar()
    {
        return Instantiate(cars[GameData.ActualCarIndex]);
    }
}
