// The level's jobs, played through the example's
// scenes and commands: Play in the garage, then the HUD's handlers.
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Properties are re-evaluated on each access, so after a restart or a scene load they return
    /// the objects of the scene now running and not stale ones from the last run.
    /// </summary>
    static CarController Car => Host.Objects<CarController>()[0];
    static LevelUIController UI => Host.Objects<LevelUIController>()[0];
    static Camera Cam => Host.Objects<Camera>()[0];

    /// <summary>Starts a saved game at the given stage and car, with those upgrades, and plays it.</summary>
    static void Level(int level = 1, int section = 1, int car = 0, int[] upgrades = null, string culture = "en-US")
    {
        Play.Start(culture: culture);
        GameData.SetActualLevelId(level);
        GameData.SetActualSectionId(section);
        GameData.SetActualCarIndex(car);
        GameData.SetUpgradeLevels(car, upgrades ?? new int[8]);
        // The one-second wait lets the level scene load before a test reads the car, UI or camera.
        Play.Run("MenuController PlayButtonPressed\nwait 1");
    }

    /// <summary>Gas, with the car moved to just before the finish.</summary>
    static void CrossFinish()
    {
        // Gas is pressed first, then the car is placed 3.1 units short of the finish, so its speed
        // carries it over the line within the 0.3 s wait.
        Play.Run("LevelUIController GasDown");
        Car.transform.position = LevelController.Instance.finishPosition.position - new Vector3(3.1f, 0, 0);
        Play.Run("wait 0.3");
    }

    /// <summary>
    /// Only texts active in the hierarchy count, in the order of warningTexts, so the expected
    /// arrays below follow that list's order and not the order the warnings were shown.
    /// </summary>
    static string[] Warnings() => UI.warningTexts.Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToArray();

    [Fact]
    public void LevelStartsWithTheCarItsPartsAndTheSection()
    {
        Play.Start(culture: "de-DE");
        GameData.SetActualSectionId(2);
        GameData.SetUpgradeLevels(0, new[] { 0, 0, 0, 2 });
        GameData.SetBestDistance(125, 1, 2);
        // A garage upgrade is bought and its window closed before Play, so the level starts with
        // the parts saved at that moment.
        Play.Run("UpgradeUIObject#0 OnClick\nwait 0.5\nMenuController BuyUpgrade\nwait 0.5\nMenuController CloseActualWindow\nwait 1");
        Play.Run("MenuController PlayButtonPressed\nwait 1");

        Assert.Equal("level1-2", Host.activeScene);
        Assert.True(UI.turboButton.activeSelf);
        Assert.True(UI.bulletBar.activeSelf);
        // With gun upgrades the turbo button and bullet bar are shown and the counter starts at a
        // full clip; with no upgrades the same elements are hidden.
        Assert.Equal("10", UI.bulletCounterText.text);
        // Stage 1: sections of 200, 250 and 300 m on a 600 px bar; the run starts at the first tent.
        Assert.Equal(new[] { 160f, 360f, 600f }, UI.distanceBarTents.Select(t => (float)System.Math.Round(t.anchoredPosition.x)));
        // The bar fill is the start tent's share of the full bar: 160 / 600 ≈ 0.267.
        Assert.Equal(160f / 600f, UI.distanceBar.fillAmount, 3);
        // A best of 125 m in section 2 maps 250 m onto the 200 px between tents 160 and 360, so
        // 100 px past the first tent, at 260.
        Assert.Equal(260f, UI.bestDistanceMarker.anchoredPosition.x, 1);
        Assert.Equal(Car.maxFuelAmount, Car.fuelAmount);
        Assert.Equal(Car.maxTurboAmount, Car.turboAmount);
        Assert.Equal(Quaternion.Euler(0, 0, -90), UI.turboHand.rotation);
        // The camera sits at a fixed offset from the car at the start, 8 ahead, 2 up and 10 back.
        Assert.Equal(Car.transform.position + new Vector3(8, 2, -10), Cam.transform.position);
        Assert.Equal("PAUSE", Play.Text("pauseHeaderText"));
        Assert.Equal("NEUSTART", Play.Text("restartText"));
        Assert.True(LevelController.Instance.levelMusicController.backgroundMusic.isPlaying);

        // After two seconds the turbo tutorial window has slid to the centre; closing it hides it,
        // and the restart below does not bring it back.
        Play.Run("wait 2");
        Assert.Equal(Vector2.zero, UI.turboTutorialWindow.anchoredPosition);
        Play.Run("LevelUIController CloseTutorialWindow\nwait 1");
        Assert.False(Play.Active("turboTutorialWindow"));

        // Music is turned off and upgrades are cleared in saved data, so the restarted level picks
        // up both changes. The turbo hand then rests at +90 instead of −90 and the music does not
        // play.
        GameData.EnableMusic(false);
        GameData.SetUpgradeLevels(0, new int[8]);
        Play.Run("LevelUIController RestartGame\nwait 1\nwait 2");
        Assert.False(Play.Active("turboTutorialWindow"));
        Assert.False(UI.turboButton.activeSelf);
        Assert.False(UI.bulletBar.activeSelf);
        Assert.Equal(Quaternion.Euler(0, 0, 90), UI.turboHand.rotation);
        Assert.False(LevelController.Instance.levelMusicController.backgroundMusic.isPlaying);
    }

    [Fact]
    public void GasTurboAndLeanDriveTheCarAndTheGaugesFollow()
    {
        // Level 4-3 with upgrades at indices 0 and 4, giving the speed and turbo values checked
        // below.
        Level(4, 3, upgrades: new[] { 1, 0, 0, 0, 2 });
        float fill = UI.distanceBar.fillAmount;
        Quaternion speedHand = UI.speedHand.rotation, fuelHand = UI.fuelHand.rotation, turboHand = UI.turboHand.rotation;
        float wallX = Host.Objects<Transform>().First(t => t.name == "LeftWall").position.x;

        Vector3 start = Car.transform.position;
        // Turbo alone before any gas neither moves the car nor uses turbo.
        Play.Run("LevelUIController TurboDown\nwait 1");
        Assert.Equal(start, Car.transform.position);
        Assert.Equal(Car.maxTurboAmount, Car.turboAmount);
        // After five seconds of gas the car has settled at 19 units/s. Fuel is used, the camera
        // zooms out past size 5 and follows, the left wall moves forward with it, and the speed
        // and fuel hands turn.
        Play.Run("LevelUIController TurboUp\nLevelUIController GasDown\nwait 5");
        Assert.Equal(19f, Car._rigidbody2D.velocity.x, 2);
        Assert.True(Car.fuelAmount < Car.maxFuelAmount);
        Assert.True(Cam.orthographicSize > 5f);
        Assert.True(Cam.transform.position.x > 40f);
        Assert.True(Host.Objects<Transform>().First(t => t.name == "LeftWall").position.x > wallX);
        Assert.True(UI.distanceBar.fillAmount > fill);
        Assert.NotEqual(speedHand, UI.speedHand.rotation);
        Assert.NotEqual(fuelHand, UI.fuelHand.rotation);

        // Turbo pushes speed above the plain top speed of 19 and drains the turbo gauge; within
        // the 3.5 s of this step and the next it is empty and switched off.
        Play.Run("LevelUIController TurboDown\nwait 1");
        Assert.True(Car._rigidbody2D.velocity.x > 19.5f);
        Assert.True(Car.turboAmount < Car.maxTurboAmount);
        Assert.NotEqual(turboHand, UI.turboHand.rotation);
        Play.Run("wait 2.5");
        Assert.False(Car.isTurboEnabled);
        Assert.Equal(0f, Car.turboAmount);

        // Releasing gas lets the car slow below 15, and the camera zoom returns to size 5.
        Play.Run("LevelUIController GasUp\nwait 3");
        Assert.True(Car._rigidbody2D.velocity.x < 15f);
        Assert.Equal(5f, Cam.orthographicSize, 2);

        // Leaning left raises the body's rotation. Leaning right for a second stops at −30
        // degrees, and TurnUp leaves it there.
        Play.Run("LevelUIController TurnLeft\nwait 0.2");
        Assert.True(Car._rigidbody2D.rotation > 5f);
        Play.Run("LevelUIController TurnRight\nwait 1");
        Assert.Equal(-30f, Car._rigidbody2D.rotation, 0);
        Play.Run("LevelUIController TurnUp\nwait 0.5");
        Assert.Equal(-30f, Car._rigidbody2D.rotation, 0);
    }

    [Fact]
    public void ZombiesCountWhenRunIntoOrShot()
    {
        // The car is placed at x = 34 so that, with gas held, it runs into the first zombie. One
        // hit is worth 10 coins, and the zombie object is then hidden.
        Level();
        Play.Run("LevelUIController GasDown");
        Car.transform.position = new Vector3(34, 0, 0);
        Play.Run("wait 1.5");
        Assert.Equal(1, LevelController.zombiesHit);
        Assert.Equal(10, LevelController.zombieCoins);
        Assert.False(Play.Active("zombie1"));

        // Gun upgrade level 1 gives 5 bullets, so each bullet fired is one zombie hit: hits = 5 −
        // bullets left, and the counter text shows the same number.
        GameData.SetUpgradeLevels(0, new[] { 0, 0, 0, 1 });
        Play.Run("LevelUIController RestartGame\nwait 1\nLevelUIController GasDown\nwait 3.5");
        Assert.True(Car.gun.bullets < 5);
        // With this upgrade set the car settles at 15 units/s.
        Assert.Equal(15f, Car._rigidbody2D.velocity.x, 2);
        Assert.Equal(5 - Car.gun.bullets, LevelController.zombiesHit);
        Assert.Equal(Car.gun.bullets.ToString(), UI.bulletCounterText.text);
        // After ten more seconds four bullets have been fired and each has hit, leaving one.
        Play.Run("wait 10");
        Assert.Equal(1, Car.gun.bullets);
        Assert.Equal(4, LevelController.zombiesHit);
    }

    [Fact]
    public void WarningsShowAndFade()
    {
        Level();
        Play.Run("LevelUIController GasDown");
        // Pressing gas from standstill shows TOO SLOW at once; the warning is gone half a second
        // later.
        Assert.Equal(new[] { "TOO SLOW!" }, Warnings());
        Play.Run("wait 0.5");
        Assert.Empty(Warnings());

        // With turbo held and the fuel almost gone, both the turbo and fuel warnings show within
        // 0.1 s and are cleared after three seconds.
        Play.Run("LevelUIController TurboDown");
        Car.fuelAmount = 0.01f;
        Play.Run("wait 0.1\nLevelUIController GasUp");
        Assert.Equal(new[] { "OUT OF TURBO!", "OUT OF FUEL!" }, Warnings());
        Play.Run("wait 3");
        Assert.Empty(Warnings());
    }

    [Fact]
    public void OneWarningOfEachKindAtATime()
    {
        Level();
        // Repeated calls while a warning is showing do not add a second text of the same kind.
        for (int i = 0; i < 3; i++)
        {
            LevelController.Instance.ShowNoTurboText();
            LevelController.Instance.ShowTooSlowText();
        }
        Play.Run("wait 0.5");
        Assert.Equal(new[] { "OUT OF TURBO!", "TOO SLOW!" }, Warnings());
        // A new kind of warning is added beside those still on screen, and a repeat of a kind
        // already shown adds nothing.
        LevelController.Instance.ShowNoFuelText();
        LevelController.Instance.ShowNoFuelText();
        LevelController.Instance.ShowNoTurboText();
        Play.Run("wait 0.5");
        Assert.Equal(new[] { "OUT OF TURBO!", "TOO SLOW!", "OUT OF FUEL!" }, Warnings());
        Play.Run("wait 3");
        Assert.Empty(Warnings());
        // Once all warnings have faded, the same kind can be shown again.
        LevelController.Instance.ShowNoTurboText();
        Play.Run("wait 0.5");
        Assert.Equal(new[] { "OUT OF TURBO!" }, Warnings());
    }

    [Fact]
    public void CrossingTheFinishEndsTheRunAndMovesToTheNextSection()
    {
        Level();
        CrossFinish();
        // Crossing the finish ends the run and stops the car. It saves the 200 m section length as
        // the best distance, moves saved progress to section 2 of the same level and car, and
        // marks a level-up.
        Assert.True(LevelController.isGameover);
        Assert.Equal(Vector2.zero, Car._rigidbody2D.velocity);
        Assert.Equal(200f, GameData.GetBestDistance(1, 1));
        Assert.Equal((1, 2, 0), (GameData.ActualLevelId, GameData.ActualSectionId, GameData.ActualCarIndex));
        Assert.True(GameController.isLevelUp);
        Play.Run("wait 2");
        Assert.True(Play.Active("resultScreenWindow"));
        Assert.Equal("STAGE COMPLETED", Play.Text("resScrn_headerText"));
    }

    [Fact]
    public void SectionFinishedMovesProgressToTheNextLevelAndItsCarThenEndsTheGame()
    {
        // Finishing section 3 of level 1 moves progress to level 2, section 1, with car 1, and the
        // game is not yet finished.
        Level(1, 3);
        CrossFinish();
        Assert.Equal((2, 1, 1, false), (GameData.ActualLevelId, GameData.ActualSectionId, GameData.ActualCarIndex, GameData.IsGameFinished));

        // Finishing 4-3 with car 3 keeps progress in place and marks the whole game as finished.
        Level(4, 3, 3);
        CrossFinish();
        Assert.Equal((4, 3, 3, true), (GameData.ActualLevelId, GameData.ActualSectionId, GameData.ActualCarIndex, GameData.IsGameFinished));
        Assert.True(GameController.isLevelUp);

        // The flag is cleared by hand because a restart does not clear it. A replay of the
        // finished last section changes no progress and raises no new level-up.
        GameController.isLevelUp = false;
        Play.Run("LevelUIController RestartGame\nwait 1");
        CrossFinish();
        Assert.Equal((4, 3, 3, true), (GameData.ActualLevelId, GameData.ActualSectionId, GameData.ActualCarIndex, GameData.IsGameFinished));
        Assert.False(GameController.isLevelUp);
    }

    [Fact]
    public void BestResultsAreKeptOnlyWhenBeaten()
    {
        Play.Start();
        // Saved bests: 150 m is beaten by the 200 m run, while an average speed of 10000 and 2
        // zombies are not. The result screen shows new minus old for each: +50 m, −2 and a
        // negative speed.
        GameData.SetBestDistance(150, 1, 1);
        GameData.SetBestAvgSpeed(10000, 1, 1);
        GameData.SetMostZombiesHit(2, 1, 1);
        Play.Run("MenuController PlayButtonPressed\nwait 1");
        CrossFinish();
        Assert.Equal(200f, GameData.GetBestDistance(1, 1));
        Assert.Equal(10000f, GameData.GetBestAvgSpeed(1, 1));
        Assert.Equal(2, GameData.GetMostZombiesHit(1, 1));
        Play.Run("wait 2\nLevelUIController SkipResultScreenAnimation");
        Assert.Equal("+50 m", Play.Text("resScrn_distanceDiffText"));
        Assert.Equal("-2", Play.Text("resScrn_zombiesHitDiffText"));
        Assert.StartsWith("-", Play.Text("resScrn_averageSpeedDiffText"));
    }

    [Fact]
    public void RunEndsWhereTheCarStopsOnceTheFuelIsGone()
    {
        // When fuel runs out the run goes on while the car coasts and only ends once it stops. The
        // distance is the car's x, the start being at 0. Progress does not advance, and the header
        // shows the stage number instead of "completed".
        Level(2, 1, 1);
        Play.Run("LevelUIController GasDown\nwait 2");
        Car.fuelAmount = 0.01f;
        Play.Run("wait 0.5");
        Assert.False(LevelController.isGameover);
        Assert.True(Car._rigidbody2D.velocity.x > 0);
        Play.Run("wait 3");
        Assert.True(LevelController.isGameover);
        Assert.Equal(Car.transform.position.x, LevelController.distance, 3);
        Assert.Equal((2, 1), (GameData.ActualLevelId, GameData.ActualSectionId));
        Assert.False(GameController.isLevelUp);
        Play.Run("wait 2");
        Assert.Equal("STAGE 2-1", Play.Text("resScrn_headerText"));
    }

    [Fact]
    public void ResultScreenCountsUpCreditsCoinsAndDoublesThemWithAnAd()
    {
        Level();
        CrossFinish();
        // Coins are credited before the count-up ends: 300 starting coins plus the total, while
        // the distance text is still counting.
        Play.Run("wait 2.5");
        int total = UI.totalCoins;
        Assert.True(total > 0);
        Assert.Equal(300 + total, CoinManager.coins);
        Assert.NotEqual("200 m", Play.Text("resScrn_distanceText"));
        Assert.True(Play.Active("resultScreenSkipGO"));
        // Skipping sets each text to its final value at once and hides the skip control. The diffs
        // equal the values here, because no best existed before.
        Play.Run("LevelUIController SkipResultScreenAnimation");
        Assert.Equal("200 m", Play.Text("resScrn_distanceText"));
        Assert.Equal("+200 m", Play.Text("resScrn_distanceDiffText"));
        Assert.Equal("+" + Play.Text("resScrn_averageSpeedText"), Play.Text("resScrn_averageSpeedDiffText"));
        Assert.Equal(1f, UI.resScrn_distanceBar.fillAmount, 3);
        Assert.Equal("0", Play.Text("resScrn_zombiesHitText"));
        Assert.Equal(total + " <sprite=0>", Play.Text("resScrn_totalCoinsText"));
        Assert.False(Play.Active("resultScreenSkipGO"));

        // The ad credits the same total a second time, starts a coin animation, and then shows the
        // doubled total.
        Play.Run("LevelUIController OnAdsButtonClick\nwait 0.8");
        Assert.Equal(300 + 2 * total, CoinManager.coins);
        Assert.True(UI.resScrn_coinAnimParent.childCount > 0);
        Play.Run("wait 1.5");
        Assert.Equal(2 * total + " <sprite=0>", Play.Text("resScrn_totalCoinsText"));

        // Leaving the result screen returns to the menu scene with the map shown.
        Play.Run("LevelUIController BackToGarageFromResultScreen\nwait 1");
        Assert.Equal("menu", Host.activeScene);
        Assert.True(Play.Active("map"));
    }

    [Fact]
    public void ResultCoinsArePaidByDistanceZombiesAndSpeedTimesDoublerAndCarFactor()
    {
        LevelController.carIndexForBonus = 0;
        // Level 3-1 with car 2 and a coin doubler of 2; the expected factor below is the doubler 2
        // times 2.
        Level(3, 1, 2);
        CoinManager.coinDoubler = 2;
        Play.Run("LevelUIController GasDown\nwait 2");
        // The car is placed at x = 75 to hit one zombie, then its fuel is emptied so the run ends
        // where it stops.
        Car.transform.position = new Vector3(75, 0, 0);
        Play.Run("wait 1");
        Car.fuelAmount = 0;
        Play.Run("wait 7\nLevelUIController SkipResultScreenAnimation");

        Assert.True(LevelController.isGameover);
        Assert.Equal(1, LevelController.zombiesHit);
        float factor = 2 * 2f;
        // Each pay is truncated to an int. With factor 4, distance pays 2 per metre (80 m gives
        // 160) and speed pays 8 per unit. One zombie pays 10 × 4 = 40.
        int distanceCoins = (int)(LevelController.distance * 0.5f * factor);
        int speedCoins = (int)(LevelController.averageSpeed * 2f * factor);
        Assert.Equal(distanceCoins + " <sprite=0>", Play.Text("resScrn_distanceCoinsText"));
        Assert.Equal("40 <sprite=0>", Play.Text("resScrn_zombiesHitCoinsText"));
        Assert.Equal(speedCoins + " <sprite=0>", Play.Text("resScrn_averageSpeedCoinsText"));
        Assert.Equal(distanceCoins + 40 + speedCoins, UI.totalCoins);
    }

    [Fact]
    public void PauseFreezesTheLevelUntilContinueAndOffersRestartAndGarage()
    {
        Level();
        // The focus command pauses the level: time scale is 0, the pause window is centred, and
        // the car stays still for a further second.
        Play.Run("LevelUIController GasDown\nwait 1\nfocus\nwait 1");
        float x = Car.transform.position.x;
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(Vector2.zero, UI.pauseWindow.anchoredPosition);
        Play.Run("wait 1");
        Assert.Equal(x, Car.transform.position.x);

        // Music and sound toggle both the saved settings and the off icons while paused. Music
        // stops on the first press and plays again on the second.
        Play.Run("LevelUIController MusicButtonPressed\nLevelUIController SoundButtonPressed");
        Assert.False(GameData.IsMusicEnabled);
        Assert.False(GameData.IsSoundsEnabled);
        Assert.True(UI.musicOffIcon.activeSelf && UI.soundOffIcon.activeSelf);
        Assert.False(LevelController.Instance.levelMusicController.backgroundMusic.isPlaying);
        Play.Run("LevelUIController MusicButtonPressed\nLevelUIController SoundButtonPressed");
        Assert.True(GameData.IsMusicEnabled && GameData.IsSoundsEnabled);
        Assert.True(LevelController.Instance.levelMusicController.backgroundMusic.isPlaying);

        // Continue restores time scale 1 and hides the pause window, and the car moves on.
        Play.Run("LevelUIController ContinuePlay\nwait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Play.Active("pauseWindow"));
        Assert.True(Car.transform.position.x > x);

        // Restart from pause reloads the same level scene with the car back at x = 0 and time
        // running. Going to the garage from pause also restores time scale 1.
        Play.Run("LevelUIController CallPauseMenu\nwait 1\nLevelUIController RestartGame\nwait 1");
        Assert.Equal("level1-1", Host.activeScene);
        Assert.Equal(0f, Car.transform.position.x);
        Assert.Equal(1f, Time.timeScale);

        Play.Run("LevelUIController CallPauseMenu\nwait 1\nLevelUIController BackToGarage\nwait 1");
        Assert.Equal("menu", Host.activeScene);
        Assert.Equal(1f, Time.timeScale);
    }
}
