using UnityEngine;

/// <summary>
/// The player's progress, settings, upgrades and best results, kept in PlayerPrefs so that they
/// outlast a restart. Level and section ids are 1-based (a new game starts at 1-1).
/// </summary>
public static class GameData
{
    /// <summary>
    /// Top level of each upgrade: 0 turbo, 1 wheels, 2 armour, 3 gun, 4 engine, 5 fuel economy,
    /// 6 fuel tank, 7 turbo power.
    /// </summary>
    private static int[] maxUpgradeLevels = { 8, 3, 3, 10, 8, 3, 6, 6 };
    private static int[] upgradeBasePrices = { 150, 120, 150, 100, 200, 120, 100, 150 };

    public static int ActualLevelId => PlayerPrefs.GetInt("actualLevelId", 1);
    public static int ActualSectionId => PlayerPrefs.GetInt("actualSectionId", 1);
    public static int ActualCarIndex => PlayerPrefs.GetInt("actualCarIndex", 0);
    public static bool IsGameFinished => PlayerPrefs.GetInt("gameFinished", 0) == 1;
    public static bool ShowIntro => PlayerPrefs.GetInt("showIntro", 1) == 1;
    public static bool ShowTutorial => PlayerPrefs.GetInt("showTutorial", 1) == 1;
    public static bool IsMusicEnabled => PlayerPrefs.GetInt("musicEnabled", 1) == 1;
    public static bool IsSoundsEnabled => PlayerPrefs.GetInt("soundsEnabled", 1) == 1;

    public static void SetActualLevelId(int levelId)
    {
        PlayerPrefs.SetInt("actualLevelId", levelId);
    }

    public static void SetActualSectionId(int sectionId)
    {
        PlayerPrefs.SetInt("actualSectionId", sectionId);
    }

    public static void SetActualCarIndex(int carIndex)
    {
        PlayerPrefs.SetInt("actualCarIndex", carIndex);
    }

    public static void SetIfGameIsFinished(bool finished)
    {
        PlayerPrefs.SetInt("gameFinished", finished ? 1 : 0);
    }

    public static void SetIntro(bool show)
    {
        PlayerPrefs.SetInt("showIntro", show ? 1 : 0);
    }

    public static void SetShowTutorial(bool show)
    {
        PlayerPrefs.SetInt("showTutorial", show ? 1 : 0);
    }

    public static void SetOutro(bool show)
    {
        PlayerPrefs.SetInt("showOutro", show ? 1 : 0);
    }

    public static void EnableMusic(bool enable)
    {
        PlayerPrefs.SetInt("musicEnabled", enable ? 1 : 0);
    }

    public static void EnableSounds(bool enable)
    {
        PlayerPrefs.SetInt("soundsEnabled", enable ? 1 : 0);
    }

    #region Upgrades
    public static int GetCarUpgradeLevel(int carIndex, int upgradeIndex)
    {
        return PlayerPrefs.GetInt("car" + carIndex + "_upgrade" + upgradeIndex, 0);
    }

    public static void IncreaseCarUpdateLevel(int carIndex, int upgradeIndex)
    {
        PlayerPrefs.SetInt("car" + carIndex + "_upgrade" + upgradeIndex, GetCarUpgradeLevel(carIndex, upgradeIndex) + 1);
    }

    public static void SetUpgradeLevels(int carIndex, int[] levels)
    {
        for (int i = 0; i < levels.Length; i++)
        {
            PlayerPrefs.SetInt("car" + carIndex + "_upgrade" + i, levels[i]);
        }
    }

    public static int GetTotalUpgrades(int carIndex)
    {
        int total = 0;
        for (int i = 0; i < maxUpgradeLevels.Length; i++)
        {
            total += GetCarUpgradeLevel(carIndex, i);
        }
        return total;
    }

    public static int GetMaxUpdateLevel(int upgradeIndex)
    {
        return maxUpgradeLevels[upgradeIndex];
    }

    public static bool CanUpgradeCar(int carIndex, int upgradeIndex)
    {
        return GetCarUpgradeLevel(carIndex, upgradeIndex) < maxUpgradeLevels[upgradeIndex];
    }

    /// <summary>
    /// The price of the next level: the upgrade's base price times that level times the car's
    /// number, e.g. the engine's first level on car 0 costs 200.
    /// </summary>
    public static int GetUpgradePrice(int carIndex, int upgradeIndex)
    {
        return upgradeBasePrices[upgradeIndex] * (GetCarUpgradeLevel(carIndex, upgradeIndex) + 1) * (carIndex + 1);
    }
    #endregion

    #region Best results
    public static float GetBestDistance(int levelId, int sectionId)
    {
        return PlayerPrefs.GetFloat("bestDistance" + levelId + "-" + sectionId, 0f);
    }

    public static void SetBestDistance(float distance, int levelId, int sectionId)
    {
        PlayerPrefs.SetFloat("bestDistance" + levelId + "-" + sectionId, distance);
    }

    public static float GetBestAvgSpeed(int levelId, int sectionId)
    {
        return PlayerPrefs.GetFloat("bestAvgSpeed" + levelId + "-" + sectionId, 0f);
    }

    public static void SetBestAvgSpeed(float averageSpeed, int levelId, int sectionId)
    {
        PlayerPrefs.SetFloat("bestAvgSpeed" + levelId + "-" + sectionId, averageSpeed);
    }

    public static int GetMostZombiesHit(int levelId, int sectionId)
    {
        return PlayerPrefs.GetInt("mostZombiesHit" + levelId + "-" + sectionId, 0);
    }

    public static void SetMostZombiesHit(int zombiesHit, int levelId, int sectionId)
    {
        PlayerPrefs.SetInt("mostZombiesHit" + levelId + "-" + sectionId, zombiesHit);
    }
    #endregion

    #region Stage lengths
    /// <summary>
    /// Length in metres (world units) of a section; level and section are 0-based here.
    /// </summary>
    public static float GetSectionDistance(int levelId, int sectionId)
    {
        return 200 + 50 * sectionId + 100 * levelId;
    }

    /// <summary>
    /// Length of a level's three sections together; the level is 0-based.
    /// </summary>
    public static float GetStageDistance(int levelId)
    {
        return GetSectionDistance(levelId, 0) + GetSectionDistance(levelId, 1) + GetSectionDistance(levelId, 2);
    }
    #endregion
}
