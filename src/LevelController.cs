/*
 * Runs a single level attempt. Awake registers the static instance, spawns the car from CarLoader
 * at the start point, initialises the camera, parallax, UI, music and text controllers, and resets
 * the per-run statics. StartTimer counts elapsed time until isGameover is set. GameLost and
 * SectionFinished both stop the car and record results only once; they send an analytics event,
 * compute distance and average speed, and save new bests through GameData before handing control
 * to the UI. SectionFinished also moves GameData on to the next section and level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class LevelController : MonoBehaviour
{
    public static LevelController Instance { get; private set; }

    [Space(15)]
    [Header("Managers / Controllers")]
    [Space(5)]
    public CameraFollow camerafollow;
    public LevelUIController levelUIController;
    public LevelMusicController levelMusicController;
    public Parallax parallax;
    public LevelTextController levelTextController;

    public CarController carController;

    [Space(15)]
    [Header("Start / Finish")]
    [Space(5)]
    public Transform startPosition;
    public Transform finishPosition;

    public static float bestDistance;
    public static float averageSpeed;
    public static float bestAverageSpeed;
    public static int zombiesHit;
    public static int mostZombiesHit;
    public static int zombieCoins;

    public static bool isGameover;

    public static int obstacleWeightsCoef;

    public static int carIndexForBonus;

    public static float distance = 0;

    private void Awake()
    {
        // A later instance still runs Init, but Instance keeps pointing at the first one.
        if (Instance == null)
        {
            Instance = this;
        }

        Init();
    }

    private void Init()
    {
        GameObject newCar = CarLoader.Instance.GetCar();

        carController = newCar.GetComponent<CarController>();

        carController.SetCar();

        newCar.transform.position = startPosition.position;

        camerafollow.Init();
        parallax.Init();
        levelUIController.Init();
        levelMusicController.Init();
        levelTextController.Init();

        // The statics outlive scene loads, so per-run values are reset here; best values and
        // carIndexForBonus carry over.
        distance = 0f;
        averageSpeed = 0f;
        zombiesHit = 0;
        zombieCoins = 0;
        isGameover = false;
    }

    public void GameLost()
    {
        // StopCar runs before the guard, so a repeated call stops the car again but does not
        // record results a second time.
        carController.StopCar();

        if (isGameover)
            return;

        isGameover = true;

        carIndexForBonus = GameData.ActualCarIndex;

		SetResultEvent();

        // Only horizontal progress counts, taken as the absolute x offset from the start point.
        distance = Mathf.Abs(carController.transform.position.x - startPosition.position.x);
        // time is the value accumulated by Timer; for example, 300 units in 20 seconds gives an
        // average speed of 15.
        averageSpeed = distance / time;

        SetBestResultData();

        levelUIController.GameLostRC();
    }

	void SetResultEvent () {
		string eventName = "resultEvent";
		var parameters = new Dictionary<string, object>()
		{
			{ "sectionNumber", GameData.ActualSectionId },
			{ "levelNumber", GameData.ActualLevelId },
			{ "distanceDiff", 0 },
			{ "lastUpgratedUpgrade", 0 },
			{ "lastUpgratedUpgradeLevel", 0 },
		};
		AnalyticsEvent.Custom(eventName, parameters);
	}

    public void SectionFinished()
    {
        carController.StopCar();

        if (isGameover)
            return;

        isGameover = true;

        carIndexForBonus = GameData.ActualCarIndex;

		SetResultEvent();

        // A finished section is credited with the full distance from start to finish, wherever the
        // car actually stopped.
        distance = Mathf.Abs(finishPosition.position.x - startPosition.position.x);
        averageSpeed = distance / time;

        SetBestResultData();

        int levelId = GameData.ActualLevelId;
        int sectionId = GameData.ActualSectionId;

        if (!GameData.IsGameFinished)
        {
			// The event name includes the ids before they are advanced below, for example
			// sectionFinishedEvent_lvl2_sec3.
			string eventName = "sectionFinishedEvent" + "_lvl" + levelId + "_sec" + sectionId;

			var parameters = new Dictionary<string, object>()
			{
				{ "totalUpgrades", GameData.GetTotalUpgrades(GameData.ActualCarIndex) },
			};

			AnalyticsEvent.Custom(eventName, parameters);

            // Sections run from 1 to 3. After section 3 of level 2 comes level 3, section 1, and
            // the car index is set to 2.
            if (sectionId < 3)
            {
                ++sectionId;
            }
            else
            {
                sectionId = 1;

                ++levelId;

                if (levelId != 5)
                    GameData.SetActualCarIndex(levelId - 1);
            }
        }

        if (!GameData.IsGameFinished)
            GameController.isLevelUp = true;

        // On reaching level 5 the game is marked finished and the stored ids are left as they
        // were. Otherwise, once the game is finished, the current ids are simply written back.
        if (levelId == 5 && !GameData.IsGameFinished)
            GameData.SetIfGameIsFinished(true);
        else
        {
            GameData.SetActualSectionId(sectionId);
            GameData.SetActualLevelId(levelId);
        }

        levelUIController.SectionFinishedRC();
    }

    /// <summary>
    /// This must run before SectionFinished changes the ids, so bests are filed under the section
    /// just played. A stored value is overwritten only when the new one is strictly greater, and
    /// the static best fields keep the previous record.
    /// </summary>
    private void SetBestResultData()
    {
        int levelId = GameData.ActualLevelId;
        int sectionId = GameData.ActualSectionId;

        bestDistance = GameData.GetBestDistance(levelId, sectionId);

        if (distance > bestDistance)
        {
            GameData.SetBestDistance(distance, levelId, sectionId);
        }

        bestAverageSpeed = GameData.GetBestAvgSpeed(levelId, sectionId);

        if (averageSpeed > bestAverageSpeed)
        {
            GameData.SetBestAvgSpeed(averageSpeed, levelId, sectionId);
        }

        mostZombiesHit = GameData.GetMostZombiesHit(levelId, sectionId);

        if (zombiesHit > mostZombiesHit)
        {
            GameData.SetMostZombiesHit(zombiesHit, levelId, sectionId);
        }
    }

    public void UpdateBulletCounter (int bullets) {
        levelUIController.UpdateBulletCounterText(bullets);
    }

    //FOR LEVEL SCENES
    public void StartTimer()
    {
        StartCoroutine(Timer());
    }

    /// <summary>
    /// Not reset in Init, so it restarts at zero only when a new controller instance is created.
    /// </summary>
    float time = 0f;

    IEnumerator Timer()
    {
        while (!isGameover)
        {
            // Time.deltaTime is scaled time, so any period with timeScale set to 0 adds nothing.
            time += Time.deltaTime;

            yield return null;
        }
    }

    //TEXT
    public void ShowNoFuelText()
    {
        levelUIController.ShowNoFuelText();
    }

    public void ShowNoTurboText()
    {
        levelUIController.ShowNoTurboText();
    }

    public void ShowTooSlowText()
    {
        levelUIController.ShowTooSlowText();
    }

    public void HideTooSlowText()
    {
        levelUIController.HideTooSlowText();
    }
}
