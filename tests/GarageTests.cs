// The garage's jobs, each run from the start through the example's scenes and commands,
// then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class GarageTests
{
    /// <summary>
    /// Suffix added to every coin and price text, with a leading space; tests build expected texts
    /// as number + Coin, and ShownCoins strips it off before parsing.
    /// </summary>
    const string Coin = " <sprite=0>";

    /// <summary>
    /// Both accessors look the object up again on every use, so after Garage or Restart loads the
    /// scene again they return the new instance rather than the one from before the reload.
    /// </summary>
    static MenuController Menu => Host.Objects<MenuController>()[0];
    static ShopController Shop => Host.Objects<ShopController>()[0];
    static UpgradeUIObject[] Upgrades => Menu.upgradeUIObjects;
    static CarUIObject Car(int i) => Menu.carUIObjects[i];
    static CarUIObject MapCar(int i) => Menu.mapCarUIObjects[i];
    static Vector3 Checkpoint(int i) => Menu.checkpointUIObjects[i].transform.position;
    /// <summary>
    /// Uses activeSelf, not activeInHierarchy, so this reads only the object's own flag: a part
    /// whose parent is hidden still counts as shown.
    /// </summary>
    static bool Shown(Component c) => c.gameObject.activeSelf;

    /// <summary>A second start of the program on the saved PlayerPrefs, as the prefs file gives them.</summary>
    static void Restart()
    {
        // PlayerPrefs are written out before Host.Reset and read back after it, so the saved state
        // survives whatever the reset clears.
        string file = Path.GetTempFileName();
        PlayerPrefs.SaveTo(file);
        Host.Reset();
        // These two statics are put back to their fresh-start values, so any doubler seen after
        // the restart must come from the loaded prefs and not from the previous run's memory.
        CoinManager.coinDoubler = 1;
        UnityIAP.cashDoublerPurchased = false;
        PlayerPrefs.LoadFrom(file);
        File.Delete(file);
        // Started only after the prefs are loaded, so start-up reads the saved language, coins,
        // doubler and intro state.
        Commands.Start();
    }

    /// <summary>The garage loaded again, as when a level goes back to it.</summary>
    static void Garage()
    {
        Host.LoadScene("menu");
        // The short wait lets the garage's start-up code run before a test reads its objects.
        Play.Run("wait 0.1");
    }

    /// <summary>Back in the garage after finishing the section before level-section.</summary>
    static void LevelUp(int level, int section, bool finished = false)
    {
        GameData.SetActualLevelId(level);
        GameData.SetActualSectionId(section);
        // The car follows the level, so LevelUp(2, 1) selects car 1 and LevelUp(1, 2) keeps car 0.
        GameData.SetActualCarIndex(level - 1);
        GameData.SetIfGameIsFinished(finished);
        // With this flag set, the garage opens on the map and plays the road animation; LevelUpMap
        // checks that the flag is false again once the animation ends.
        GameController.isLevelUp = true;
        Garage();
    }

    /// <summary>
    /// Calls the purchase handler directly, as the store would on a completed purchase; the shop
    /// buttons alone leave coins unchanged, as
    /// Shop_StoreDeclinesCompletedPurchasesPayAndDoublerKept shows.
    /// </summary>
    static void Complete(string id) =>
        UnityIAP.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(id, ProductType.Consumable)));

    /// <summary>
    /// Removes the coin suffix and all spaces before parsing, so a grouped figure such as "46 800"
    /// still reads as 46800.
    /// </summary>
    static int ShownCoins() => int.Parse(Play.Text("coinText").Replace(Coin, "").Replace(" ", ""));

    /// <summary>
    /// Five seconds more than a full day, so the saved date lies just past the 24-hour mark; the
    /// invariant culture keeps the slashes and colons the same whatever the machine's culture is.
    /// </summary>
    static string Yesterday() =>
        DateTime.Now.AddHours(-24).AddSeconds(-5).ToString("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture);

    /// <summary>
    /// Runs the commands while Console output goes to a StringWriter and returns what they printed;
    /// the finally block puts the old writer back even if Run throws, so later output is not lost.
    /// </summary>
    static string Printed(string commands)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Play.Run(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void Start_NewGameOpensGarageInMachineLanguage()
    {
        // A new game on a German machine: every garage text comes out in German without a saved
        // language.
        Play.Start(true, "de-DE");
        Play.Run("wait 1");
        Assert.Equal("SPIELEN", Play.Text("playText"));
        Assert.Equal("KARTE", Play.Text("mapText"));
        Assert.Equal("ETAPPE 1-1", Play.Text("stageText"));
        Assert.Equal("300" + Coin, Play.Text("coinText"));
        // One price per upgrade slot, in slot order; slot 1 is WHEELS at 120 and slot 4 is ENGINE
        // at 200, as the later tests open them.
        Assert.Equal(new[] { "150", "120", "150", "100", "200", "120", "100", "150" }, Upgrades.Select(u => u.upgradePriceText.text.Replace(Coin, "")));
        // At level 0 the count of "bar1" sprites in each slot equals that slot's maximum level
        // (the same 8, 3, 3, 10, 8, 3, 6, 6 that GameData_ProgressPricesAndTopLevels reads). Each
        // bought level turns one bar into "bar0".
        Assert.Equal(new[] { 8, 3, 3, 10, 8, 3, 6, 6 }, Upgrades.Select(u => u.upgradeBarImgs.Count(b => b.sprite.name == "bar1")));
        Assert.Equal(new[] { true, false, false, false }, Menu.carUIObjects.Select(Shown));
        Assert.False(Shown(Car(0).turbo) || Shown(Car(0).gun) || Car(0).armors.Any(Shown));
    }

    [Fact]
    public void Intro_TypedAfterFadeSkippedThenGoneForGood()
    {
        Play.Start(true);
        TMPro.TMP_Text text = Menu.typeWriterEffectIntro.textMeshProText;
        // The full character count is taken before typing starts, so later checks can tell partly
        // typed text from fully revealed text.
        int total = text.textInfo.characterCount;
        Play.Run("wait 3");
        Assert.True(Menu.intro.activeSelf);
        // Three seconds in, the intro is up but nothing is typed yet; typing starts after the
        // fade.
        Assert.Equal(0, text.maxVisibleCharacters);
        Play.Run("wait 2");
        int typed = text.maxVisibleCharacters;
        // Two seconds later the text is partly typed: at least one character and fewer than all.
        Assert.InRange(typed, 1, total - 1);
        Play.Run("wait 0.3");
        Assert.True(text.maxVisibleCharacters > typed);
        Play.Run("TypeWriterEffect SkipWriting");
        // Skipping reveals every character at once instead of waiting for the typing to finish.
        Assert.Equal(total, text.maxVisibleCharacters);
        Play.Run("wait 3");
        Assert.False(Menu.intro.activeSelf);
        Restart();
        Play.Run("wait 5");
        // After a restart on the same prefs the intro stays hidden, so having seen it once is
        // stored in the save.
        Assert.False(Menu.intro.activeSelf);
    }

    [Fact]
    public void Tutorial_OnlyEngineUpgradeUntilBoughtThenPlay()
    {
        Play.Start(true);
        Play.Run("wait 1");
        RectTransform arrow = Menu.upgradeTutorialArrowsParenth.GetComponent<TutorialArrowAnimation>().arrows[0];
        Vector2 before = arrow.anchoredPosition;
        Play.Run("wait 0.1");
        Assert.NotEqual(before, arrow.anchoredPosition);
        Menu.upgradeTutorialArrowsParenth.SetActive(false);
        // Deactivating the arrow parent puts the arrow back to its starting height, to three
        // decimals.
        Assert.Equal(before.y, arrow.anchoredPosition.y, 3);
        Menu.upgradeTutorialArrowsParenth.SetActive(true);
        // On a new game a tap on slot 0 opens nothing; only the engine slot (4) responds during
        // the tutorial.
        Play.Run("UpgradeUIObject#0 OnClick\nwait 1");
        Assert.False(Shown(Menu.upgradeInfoWindow));
        // CloseActualWindow does not close the engine window in the tutorial, so the player cannot
        // leave it before buying.
        Play.Run("UpgradeUIObject#4 OnClick\nwait 1\nMenuController CloseActualWindow\nwait 1");
        Assert.True(Shown(Menu.upgradeInfoWindow));
        Assert.Equal("ENGINE", Menu.upgradeWindowHeaderText.text);
        Assert.True(Menu.buyButtonTutorialArrowsParenth.activeSelf);
        Assert.False(Menu.upgradeTutorialArrowsParenth.activeSelf);
        Play.Run("MenuController ShopWindowIn\nMenuController MapIn\nMenuController PlayButtonPressed\nwait 1");
        // Shop, map and play are all blocked until the engine is bought, the ad button stays
        // hidden and the scene is still the menu.
        Assert.False(Shown(Menu.shopWindow) || Menu.map.activeSelf || Menu.adButtonGO.activeSelf);
        Assert.Equal("menu", Host.activeScene);
        Play.Run("MenuController BuyUpgrade\nwait 1.5");
        Assert.False(Shown(Menu.upgradeInfoWindow));
        // The new game starts with 300 coins, and the engine costs 200, which leaves 100.
        Assert.Equal(100, CoinManager.coins);
        // After the purchase the play button moves to y 117 and its tutorial arrows show.
        Assert.Equal(117, Menu.playButton.anchoredPosition.y, 1);
        Assert.True(Menu.playButtonTutorialArrowsParenth.activeSelf);
        Play.Run("MenuController PlayButtonPressed\nwait 1");
        Assert.Equal("level1-1", Host.activeScene);
        Garage();
        // Back from the first level, the tutorial is over: the ad button shows and the shop opens.
        Assert.True(Menu.adButtonGO.activeSelf);
        Play.Run("MenuController ShopWindowIn\nwait 1");
        Assert.True(Shown(Menu.shopWindow));
    }

    [Fact]
    public void UpgradeWindow_OpensSwitchesAndCloses()
    {
        Play.Start();
        Play.Run("UpgradeUIObject#1 OnClick\nwait 1");
        Assert.True(Shown(Menu.upgradeInfoWindow));
        Assert.False(Shown(Menu.playButton));
        Assert.Equal("WHEELS", Menu.upgradeWindowHeaderText.text);
        Assert.Equal(TextManager.upgradeInfoTexts[1], Menu.upgradeWindowInfoText.text);
        // 120 is within the 300 starting coins, so the buy button is active.
        Assert.Equal("120" + Coin, Menu.upgradeWindowBtnText.text);
        Assert.True(Menu.upgradeWindowBuyButton.interactable);
        // Buy takes coins away: 300 − 250 leaves 50, below the engine's 200.
        CoinManager.Buy(250);
        Play.Run("UpgradeUIObject#4 OnClick");
        Assert.Equal("ENGINE", Menu.upgradeWindowHeaderText.text);
        Assert.Equal("200" + Coin, Menu.upgradeWindowBtnText.text);
        // An unaffordable price is drawn at half alpha and its button cannot be pressed.
        Assert.Equal(0.5f, Menu.upgradeWindowBtnText.color.a);
        Assert.False(Menu.upgradeWindowBuyButton.interactable);
        // The open slot's background is upgradeBackground1 and the others are upgradeBackground0,
        // so switching slots moves the highlight without closing the window.
        Assert.Equal(new[] { "upgradeBackground1", "upgradeBackground0" }, new[] { 1, 4 }.Select(i => Upgrades[i].backgroundImg.sprite.name));
        // Tapping the slot that is already open closes the window and brings the play button back.
        Play.Run("UpgradeUIObject#4 OnClick\nwait 1");
        Assert.False(Shown(Menu.upgradeInfoWindow));
        Assert.True(Shown(Menu.playButton));
        Play.Run("MenuController UpgradeAll\nUpgradeUIObject#2 OnClick\nwait 1");
        // A maxed upgrade shows MAX and cannot be bought.
        Assert.Equal("MAX", Menu.upgradeWindowBtnText.text);
        Assert.False(Menu.upgradeWindowBuyButton.interactable);
        Play.Run("MenuController CloseActualWindow\nwait 1");
        Assert.False(Shown(Menu.upgradeInfoWindow));
        Assert.Equal("upgradeBackground1", Upgrades[2].backgroundImg.sprite.name);
    }

    [Fact]
    public void BuyUpgrade_PaysRaisesLevelAndDropsPartsOnCar()
    {
        Play.Start();
        CoinManager.AddCoins(520);
        Play.Run("UpgradeUIObject#0 OnClick\nwait 1\nMenuController BuyUpgrade");
        // 300 + 520 = 820, and the slot 0 price of 150 leaves 670.
        Assert.Equal(670, CoinManager.coins);
        Assert.Equal("670" + Coin, Play.Text("coinText"));
        Assert.Equal(1, GameData.GetCarUpgradeLevel(0, 0));
        Assert.Equal(new[] { "bar0", "bar1" }, Upgrades[0].upgradeBarImgs.Take(2).Select(b => b.sprite.name));
        // The next level costs twice the first price, 150 → 300; wheels go 120, 240, 360 the same
        // way.
        Assert.Equal("300" + Coin, Upgrades[0].upgradePriceText.text);
        // The turbo tutorial flag is saved, but the turbo part is not shown while the window is
        // still open.
        Assert.True(PlayerPrefsX.GetBool("showTurboTutorial"));
        Assert.False(Shown(Car(0).turbo));
        Assert.All(Upgrades, u => Assert.Equal(1f, u.upgradePriceText.color.a));
        // Spends exactly what is left: 670 − 120 − 150 − 300 − 100 = 0.
        Play.Run("UpgradeUIObject#1 OnClick\nMenuController BuyUpgrade\nUpgradeUIObject#2 OnClick\nMenuController BuyUpgrade\nMenuController BuyUpgrade\nUpgradeUIObject#3 OnClick\nMenuController BuyUpgrade");
        Assert.Equal(0, CoinManager.coins);
        // With no coins left, every slot's price drops to half alpha, not just the open one.
        Assert.All(Upgrades, u => Assert.Equal(0.5f, u.upgradePriceText.color.a));
        float turboY = Car(0).turbo.anchoredPosition.y;
        Play.Run("MenuController CloseActualWindow\nwait 0.75");
        Assert.True(Shown(Car(0).turbo) && Shown(Car(0).gun) && Shown(Car(0).armors[1]) && !Shown(Car(0).armors[2]));
        // On closing, the new parts appear and start more than 100 units above where they come to
        // rest, then fall into place.
        Assert.True(Car(0).turbo.anchoredPosition.y > turboY + 100);
        Play.Run("wait 0.45");
        // The car body dips below its rest height as the parts land, then settles back at 0.
        Assert.True(Car(0).carBody.anchoredPosition.y < 0);
        Play.Run("wait 3");
        Assert.Equal(turboY, Car(0).turbo.anchoredPosition.y, 1);
        Assert.Equal(0, Car(0).carBody.anchoredPosition.y, 1);
        // The wheels keep sprite wheel0 after these purchases.
        Assert.All(Car(0).wheelImgs, w => Assert.Equal("wheel0", w.sprite.name));
    }

    [Fact]
    public void Settings_SwitchesAndLanguagesKeptAfterRestart()
    {
        Play.Start();
        Play.Run("MenuController SettingsWindowIn\nwait 1");
        Assert.True(Shown(Menu.settingsWindow));
        Assert.True(Menu.musicController.backgroundMusic.isPlaying);
        Play.Run("MenuController MusicButtonPressed\nMenuController SoundButtonPressed");
        Assert.False(Menu.musicController.backgroundMusic.isPlaying);
        Assert.True(Menu.musicDisGO.activeSelf && Menu.soundDisGO.activeSelf);
        var labels = new List<string>();
        for (int i = 0; i < 6; i++)
        {
            Play.Run("MenuController RollLanguageLeft");
            labels.Add(Play.Text("playText"));
            // After each step every string field on TextManager has text, so no language leaves a
            // label empty.
            Assert.DoesNotContain(typeof(TextManager).GetFields().Where(f => f.FieldType == typeof(string)), f => string.IsNullOrEmpty((string)f.GetValue(null)));
        }
        // Rolling left from English (index 0) wraps to the last language and goes down through the
        // indexes: 0 → 5 → 4 → 3 → 2 → 1 → 0.
        Assert.Equal(new[] { "JOGAR", "GIOCA", "JOUER", "JUGAR", "SPIELEN", "PLAY" }, labels);
        Play.Run("MenuController RollLanguageRight");
        // Rolling right from English goes to index 1, German, which matches the sprite language1.
        Assert.Equal("SPIELEN", Play.Text("playText"));
        Assert.Equal("language1", Menu.languageImg.sprite.name);
        Play.Run("MenuController CloseActualWindow\nwait 1");
        Assert.False(Shown(Menu.settingsWindow));
        Restart();
        Play.Run("MenuController SettingsWindowIn\nwait 1");
        // After the restart, music and sound are still off and no click sound plays while the
        // window opens.
        Assert.False(Menu.musicController.backgroundMusic.isPlaying || Menu.musicController.clickSound.isPlaying);
        Assert.True(Menu.musicDisGO.activeSelf && Menu.soundDisGO.activeSelf);
        Assert.Equal("SPIELEN", Play.Text("playText"));
        Play.Run("MenuController MusicButtonPressed\nMenuController SoundButtonPressed");
        Assert.True(Menu.musicController.backgroundMusic.isPlaying);
        Assert.False(Menu.musicDisGO.activeSelf || Menu.soundDisGO.activeSelf);
    }

    [Fact]
    public void QuitWindow_OpensClosesAndQuits()
    {
        Play.Start();
        Play.Run("MenuController QuitWindowIn\nwait 1");
        Assert.True(Shown(Menu.quitWindow) && Shown(Menu.windowFader));
        // The open quit window sits centred at the anchored origin with the fader behind it.
        Assert.Equal(Vector2.zero, Menu.quitWindow.anchoredPosition);
        Play.Run("MenuController CloseActualWindow\nwait 1");
        Assert.False(Shown(Menu.quitWindow) || Shown(Menu.windowFader));
        Play.Run("MenuController QuitWindowIn\nwait 1\nMenuController QuitGame");
        // QuitGame asks the host to quit; the test only reads that request.
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void DailyBonus_CollectThenCountdownUntilNextDay()
    {
        Play.Start();
        Play.Run("MenuController ShopWindowIn\nwait 1");
        Assert.Equal("COLLECT", Shop.claimBtnText.text);
        Assert.True(Shop.claimButton.interactable && Shop.menuNotificationIcon.activeSelf);
        Assert.Equal("+ 50" + Coin, Shop.claimWindowText.text);
        Play.Run("ShopController ClaimBonus\nwait 0.5");
        // The first daily bonus is 50: 300 → 350.
        Assert.Equal(350, CoinManager.coins);
        // The coin counter counts up over time, so half a second in it shows a value between the
        // old and new totals while the coin images fly.
        Assert.InRange(ShownCoins(), 301, 349);
        Assert.Contains(Host.Objects<Image>(), i => i.name == "coin(Clone)");
        Play.Run("wait 1.5");
        Assert.Equal(350, ShownCoins());
        Assert.DoesNotContain(Host.Objects<Image>(), i => i.name == "coin(Clone)");
        Assert.True(Shop.nextInText.gameObject.activeSelf);
        Assert.Equal("NEXT IN:", Shop.nextInText.text);
        // The button now counts down to the next claim, starting just under 24 hours.
        Assert.Matches(@"^23:59:[0-5]\d$", Shop.claimBtnText.text);
        Assert.False(Shop.claimButton.interactable || Shop.menuNotificationIcon.activeSelf);
        // The claim window already shows the next, larger bonus.
        Assert.Equal("+ 250" + Coin, Shop.claimWindowText.text);
        // Claiming schedules exactly one reminder, 24 hours ahead, with the bonus text in lower
        // case as its title.
        NotificationParams reminder = Assert.Single(NotificationManager.scheduled);
        Assert.Equal(TimeSpan.FromHours(24), reminder.Delay);
        Assert.Equal(TextManager.dailyBonusNotificationText.ToLowerInvariant(), reminder.Title);
        Garage();
        Assert.False(Shop.menuNotificationIcon.activeSelf || Shop.shopNotificationIcon.activeSelf);
        // Moving the saved play date back just over a day makes the bonus collectable again on the
        // next garage load.
        PlayerPrefs.SetString("playDate", Yesterday());
        Garage();
        Play.Run("MenuController ShopWindowIn\nwait 1");
        Assert.Equal("COLLECT", Shop.claimBtnText.text);
        Assert.True(Shop.claimButton.interactable && Shop.menuNotificationIcon.activeSelf);
        Assert.False(Shop.nextInText.gameObject.activeSelf);
    }

    [Fact]
    public void Shop_StoreDeclinesCompletedPurchasesPayAndDoublerKept()
    {
        Play.Start();
        Play.Run("MenuController ShopWindowIn\nwait 1");
        // All four products show the same price text.
        Assert.All(new[] { Shop.walletOfCashBtnText, Shop.bagOfCashBtnText, Shop.loadOfCashBtnText, Shop.cashDoublerBtnText }, t => Assert.Equal("$0.99", t.text));
        Play.Run("ShopController BuyWalletOfCash\nShopController BuyBagOfCash\nShopController BuyLoadOfCash\nShopController BuyCashDoubler\nwait 1");
        // Pressing the buy buttons alone gives no coins and no doubler; only completed purchases
        // pay.
        Assert.Equal(300, CoinManager.coins);
        Assert.Equal(1, CoinManager.coinDoubler);
        Assert.True(Shop.cashDoublerButton.interactable);
        Complete(UnityIAP.PRODUCT_SMALL_PACK);
        // The small pack adds 1500: 300 → 1800. Medium and large together then add 45000, to
        // 46800.
        Assert.Equal(1800, CoinManager.coins);
        Complete(UnityIAP.PRODUCT_MEDIUM_PACK);
        Complete(UnityIAP.PRODUCT_LARGE_PACK);
        Assert.Equal(46800, CoinManager.coins);
        Play.Run("wait 0.5");
        Assert.InRange(ShownCoins(), 301, 46799);
        Play.Run("wait 2");
        Assert.Equal(46800, ShownCoins());
        Complete(UnityIAP.PRODUCT_CASH_DOUBLER);
        Assert.Equal(2, CoinManager.coinDoubler);
        Assert.Equal("PURCHASED", Shop.cashDoublerBtnText.text);
        // The doubler marks itself purchased and disables its button.
        Assert.False(Shop.cashDoublerButton.interactable);
        Restart();
        Play.Run("MenuController ShopWindowIn\nwait 1");
        Assert.Equal(2, CoinManager.coinDoubler);
        // After a restart the doubler value comes back from the save as 2, but the button is
        // pressable again.
        Assert.True(Shop.cashDoublerButton.interactable);
        Play.Run("MenuController PlayButtonPressed\nwait 1\nLevelUIController GasDown\nwait 30\nLevelUIController SkipResultScreenAnimation");
        // A run of 30 seconds at full gas ends with 200 distance coins while the doubler is 2.
        Assert.Equal("200" + Coin, Play.Text("resScrn_distanceCoinsText"));
    }

    [Fact]
    public void AdButton_WatchedAdPaysSkippedOrFailedResets()
    {
        Play.Start();
        // A reward saved in prefs sets the ad button's amount on the next garage load.
        PlayerPrefs.SetInt("menuAdReward", 340);
        Garage();
        Assert.True(Menu.adButtonGO.activeSelf);
        Assert.Equal("+340" + Coin, Menu.adRewardText.text);
        Play.Run("MenuController OnAdButtonClick\nwait 0.6");
        // A watched ad pays the reward: 300 + 340 = 640.
        Assert.Equal(640, CoinManager.coins);
        Assert.InRange(ShownCoins(), 301, 639);
        Play.Run("wait 1");
        Assert.Equal(640, ShownCoins());
        Assert.True(Menu.adButton.interactable);
        foreach (ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed })
        {
            // The result stays set on Advertisement, so each following click in the loop reports
            // it.
            Advertisement.result = result;
            Play.Run("MenuController OnAdButtonClick");
            Assert.Equal(640, CoinManager.coins);
            // A skipped or failed ad pays nothing and leaves the button up and pressable.
            Assert.True(Menu.adButton.interactable && Menu.adButtonGO.activeSelf);
        }
        // When no ad is ready, the next garage load hides the button.
        Advertisement.isReady = false;
        Garage();
        Assert.False(Menu.adButtonGO.activeSelf);
    }

    [Fact]
    public void Map_ShowsProgressAndUnlockedCars()
    {
        Play.Start();
        GameData.SetActualLevelId(2);
        GameData.SetActualSectionId(2);
        GameData.SetActualCarIndex(1);
        Garage();
        Play.Run("MenuController MapIn\nwait 1.5");
        Assert.True(Menu.map.activeSelf && Menu.mapElements.activeSelf);
        // Checkpoints run three to a level, so stage L-S is checkpoint (L − 1) × 3 + S − 1: 2-2 is
        // checkpoint 4, 2-1 is 3 and 4-3 is 11.
        Assert.Equal("S-2-2", Menu.mapActualPositionText.text);
        Assert.Equal(5, Menu.mapRoadLR.positionCount);
        // The drawn road has one point for each checkpoint reached, 0 to 4, at the checkpoints'
        // positions.
        Assert.Equal(Enumerable.Range(0, 5).Select(Checkpoint), Enumerable.Range(0, 5).Select(Menu.mapRoadLR.GetPosition));
        Assert.Equal(5, Menu.checkpointUIObjects.Count(c => c.checkpointImage.color.Equals(c.checkpointColor)));
        Assert.Equal(Checkpoint(4), Menu.actualCheckpointMarker.transform.position);
        // Cars up to the current car index (1) are unlocked; cars 2 and 3 show their lock.
        Assert.Equal(new[] { false, false, true, true }, Menu.mapCarUIObjects.Select(c => Shown(c.lockImg)));
        CheckpointUIObject next = Menu.checkpointUIObjects[5];
        Color unreached = next.checkpointImage.color;
        next.AnimateCheckPoint(0.5f);
        Play.Run("wait 0.4");
        // 0.4 s after AnimateCheckPoint the colour is still the unreached one, and by 1 s its red
        // channel matches checkpointColor.
        Assert.Equal(unreached, next.checkpointImage.color);
        Play.Run("wait 0.6");
        Assert.Equal(next.checkpointColor.r, next.checkpointImage.color.r, 3);
        Play.Run("MenuController MapOut\nwait 1.5");
        Assert.False(Menu.map.activeSelf || Menu.mapElements.activeSelf);
    }

    [Fact]
    public void LevelUpMap_RoadGrowsMarkerFollowsCarUnlocksRateUsAt1_2()
    {
        Play.Start();
        // Coming back from stage 1-1 with 1-2 next: the map opens at the old checkpoint and the
        // garage button is disabled until the animation ends.
        LevelUp(1, 2);
        Assert.True(Menu.map.activeSelf);
        Assert.Equal("S-1-1", Menu.mapActualPositionText.text);
        Assert.Equal(Checkpoint(0), Menu.actualCheckpointMarker.transform.position);
        Assert.False(Menu.mapGarageBtn.interactable);
        Play.Run("wait 2");
        Assert.True(Menu.animatedRoadLR.gameObject.activeSelf);
        Assert.Equal(Checkpoint(0), Menu.animatedRoadLR.GetPosition(0));
        // Two seconds in, the animated road starts at checkpoint 0 and its far end has moved
        // between 0.1 and 1.1 units toward the next checkpoint.
        Assert.InRange(Vector3.Distance(Checkpoint(0), Menu.animatedRoadLR.GetPosition(1)), 0.1f, 1.1f);
        Play.Run("wait 2");
        Assert.Equal(Checkpoint(1), Menu.actualCheckpointMarker.transform.position);
        Assert.Equal("S-1-2", Menu.mapActualPositionText.text);
        // Reaching 1-2 shows the rate-us window and enables the garage button again.
        Assert.True(Shown(Menu.rateUsWindow) && Menu.mapGarageBtn.interactable);
        Assert.False(GameController.isLevelUp);
        LevelUp(2, 1);
        // Level 2 selects car 1, whose lock shows first and has faded to zero alpha four seconds
        // later.
        Assert.True(Shown(MapCar(1).lockImg));
        Play.Run("wait 4");
        Assert.Equal(Checkpoint(3), Menu.actualCheckpointMarker.transform.position);
        Assert.Equal(0f, MapCar(1).lockImg.color.a);
        // The rate-us window opens at 1-2 but not at 2-1.
        Assert.False(Shown(Menu.rateUsWindow));
        Assert.True(Shown(Car(1)) && !Shown(Car(0)));
    }

    [Fact]
    public void GameEnd_RoadToFinishEndTextOutroThenPickStages()
    {
        Play.Start(false, "fr-FR");
        // Finishing 4-3 with the game finished draws the road from checkpoint 11 to the finish
        // mark instead of to a checkpoint.
        LevelUp(4, 3, true);
        Play.Run("wait 4");
        Assert.Equal(Checkpoint(11), Menu.animatedRoadLR.GetPosition(0));
        Assert.Equal(Menu.finishX.transform.position, Menu.actualCheckpointMarker.transform.position);
        Assert.Equal("FIN", Menu.mapActualPositionText.text);
        Play.Run("wait 2");
        TMPro.TMP_Text outro = Menu.typeWriterEffectOutro.textMeshProText;
        Assert.True(Menu.outro.activeSelf);
        // Six seconds in, the outro is typing: some characters are shown but not all.
        Assert.InRange(outro.maxVisibleCharacters, 1, outro.textInfo.characterCount - 1);
        Play.Run("wait 15");
        Assert.False(Menu.outro.activeSelf);
        Assert.True(Shown(Menu.gameFinishedWindow));
        Assert.Equal(Vector2.zero, Menu.gameFinishedWindow.anchoredPosition);
        Play.Run("MenuController CloseActualWindow\nwait 1\nCheckpointUIObject#4 OnMouseDown");
        Assert.False(Shown(Menu.gameFinishedWindow));
        // Tapping checkpoint 4 after the end picks stage 2-2 and sets the car index to 1,
        // following the checkpoint rule above.
        Assert.Equal((2, 2, 1), (GameData.ActualLevelId, GameData.ActualSectionId, GameData.ActualCarIndex));
        Assert.Equal("ÉTAPE 2-2", Play.Text("stageText"));
        Assert.Equal(Checkpoint(4), Menu.actualCheckpointMarker.transform.position);
        Assert.True(Shown(Car(1)) && !Shown(Car(3)));
    }

    [Fact]
    public void RateUs_OpensStoreAddressAndCloses()
    {
        Play.Start();
        LevelUp(1, 2);
        Play.Run("wait 4");
        Assert.True(Shown(Menu.rateUsWindow));
        // The host prints OpenURL calls to the console, so Printed captures the store address
        // prefix that RateUs opens.
        Assert.Contains("OpenURL: market://details?id=", Printed("MenuController RateUs\nwait 1"));
        Assert.False(Shown(Menu.rateUsWindow) || Shown(Menu.menuFader));
    }

    [Fact]
    public void Play_FadesOutAndLoadsCurrentStage()
    {
        Play.Start();
        GameData.SetActualLevelId(2);
        GameData.SetActualSectionId(3);
        Play.Run("MenuController PlayButtonPressed\nwait 0.2");
        Assert.Equal("menu", Host.activeScene);
        // Two tenths of a second after play, the scene has not changed yet: the top fader is
        // partly opaque and the music has stopped.
        Assert.InRange(Menu.topFader.GetComponent<Image>().color.a, 0.1f, 0.9f);
        Assert.False(Menu.musicController.backgroundMusic.isPlaying);
        Play.Run("wait 0.4");
        Assert.Equal("level2-3", Host.activeScene);
        // By 0.6 s the current stage's scene is loaded and its level has a car controller.
        Assert.NotNull(LevelController.Instance.carController);
    }

    [Fact]
    public void UpgradeAllAndDeleteUpgrades_SetCurrentCar()
    {
        Play.Start();
        GameData.SetActualCarIndex(2);
        Garage();
        Play.Run("MenuController UpgradeAll");
        Assert.All(Upgrades, u => Assert.Equal("MAX", u.upgradePriceText.text));
        Assert.All(Upgrades, u => Assert.All(u.upgradeBarImgs, b => Assert.Equal("bar0", b.sprite.name)));
        Assert.True(Shown(Car(2).turbo) && Shown(Car(2).gun) && Car(2).armors.All(Shown));
        // Maxed wheels on car 2 use the sprite wheel2.
        Assert.Equal("wheel2", Car(2).wheelImgs[0].sprite.name);
        // UpgradeAll changes only the current car; car 0 stays at zero upgrades.
        Assert.Equal(0, GameData.GetTotalUpgrades(0));
        Play.Run("MenuController DeleteUpgrades");
        // After the reset, car 2's slot 0 asks 450, which differs from car 0's first price of 150.
        Assert.Equal("450" + Coin, Upgrades[0].upgradePriceText.text);
        Assert.All(Upgrades, u => Assert.All(u.upgradeBarImgs, b => Assert.Equal("bar1", b.sprite.name)));
        Assert.False(Shown(Car(2).turbo) || Shown(Car(2).gun) || Car(2).armors.Any(Shown));
        Assert.Equal(0, GameData.GetTotalUpgrades(2));
    }

    [Fact]
    public void GameData_ProgressPricesAndTopLevels()
    {
        Play.Start();
        CoinManager.AddCoins(5000);
        Play.Run("UpgradeUIObject#1 OnClick\nwait 1");
        var prices = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            prices.Add(Menu.upgradeWindowBtnText.text);
            Play.Run("MenuController BuyUpgrade");
        }
        // The wheel prices rise by the first price at each level: 120, 240, 360. Three purchases
        // then reach the maximum level of 3.
        Assert.Equal(new[] { "120" + Coin, "240" + Coin, "360" + Coin }, prices);
        Assert.Equal("MAX", Menu.upgradeWindowBtnText.text);
        Assert.Equal("MAX", Upgrades[1].upgradePriceText.text);
        Assert.False(GameData.CanUpgradeCar(0, 1));
        Assert.Equal(new[] { 8, 3, 3, 10, 8, 3, 6, 6 }, Enumerable.Range(0, 8).Select(GameData.GetMaxUpdateLevel));
        GameData.SetActualLevelId(3);
        GameData.SetActualSectionId(2);
        GameData.SetActualCarIndex(2);
        // The stage, car and upgrade levels set here are saved and come back after the restart.
        Restart();
        Assert.Equal("STAGE 3-2", Play.Text("stageText"));
        Assert.True(Shown(Car(2)) && !Shown(Car(0)));
        // The 360 shown is car 2's first wheels price, because car 0's wheels are at level 3,
        // which is MAX.
        Assert.Equal("360" + Coin, Upgrades[1].upgradePriceText.text);
        Assert.Equal(3, GameData.GetCarUpgradeLevel(0, 1));
    }

    [Fact]
    public void Tap_GreyedOutBuyRefusedAndCostsNothingStaticClassNoTarget()
    {
        Play.Start();
        // 300 − 200 leaves 100, below the engine's 200.
        CoinManager.Buy(200);
        Play.Run("UpgradeUIObject#4 OnClick\nwait 1");
        // Execute returns a refusal text for a greyed-out button instead of running the purchase,
        // so coins and level stay unchanged.
        Assert.Equal("upgradeWindowBuyButton takes no tap: it is greyed out or hidden\n", Commands.Execute("MenuController BuyUpgrade"));
        Assert.Equal(100, CoinManager.coins);
        Assert.Equal(0, GameData.GetCarUpgradeLevel(0, 4));
        // Commands act only on live scene objects; naming a static class with no instance throws,
        // and no coins are added.
        Assert.Equal("no live CoinManager", Assert.Throws<ArgumentException>(() => Commands.Execute("CoinManager AddCoins 1500")).Message);
        Assert.Equal(100, CoinManager.coins);
    }

    [Fact]
    public void CoinManager_EnoughCoinsKeptAfterRestartDoublerFromSave()
    {
        Play.Start();
        CoinManager.Buy(100);
        Play.Run("UpgradeUIObject#4 OnClick\nwait 1");
        // 300 − 100 leaves 200, exactly the engine price, and an equal amount is enough to buy.
        Assert.True(Menu.upgradeWindowBuyButton.interactable);
        CoinManager.Buy(51);
        Play.Run("UpgradeUIObject#0 OnClick");
        // 200 − 51 leaves 149, one short of slot 0's 150, so the button is disabled.
        Assert.False(Menu.upgradeWindowBuyButton.interactable);
        Assert.Equal(1, CoinManager.coinDoubler);
        // Only the saved value changes here; the running doubler stays 1 until the restart reads
        // the save.
        PlayerPrefs.SetInt("coinDoubler", 2);
        Restart();
        // The 149 coins come back from the save after the restart.
        Assert.Equal("149" + Coin, Play.Text("coinText"));
        Assert.Equal(2, CoinManager.coinDoubler);
    }

    [Fact]
    public void Localization_UnknownLanguageFallsBackToEnglishUnknownIdIsEmpty()
    {
        Play.Start(true, "ja-JP");
        // An unsupported machine language falls back to English, index 0.
        Assert.Equal("PLAY", Play.Text("playText"));
        Assert.Equal(0, TextManager.languageIdx);
        LocalizationManager.Instance.init("Klingon");
        // An unknown language name also falls back to English; GetText returns "Play", while the
        // garage label shows it as "PLAY".
        Assert.Equal("Play", LocalizationManager.Instance.GetText(LString.PLAY));
        Assert.Equal("", LocalizationManager.Instance.GetText("NO_SUCH_ID"));
        // Both an unknown id and an unknown language code give the empty string rather than
        // throwing.
        Assert.Equal("", LocalizationManager.Instance.GetText("xx", LString.PLAY));
    }

    [Fact]
    public void TextManager_SavedLanguageWinsOverMachine()
    {
        Play.Start(true, "fr-FR");
        Assert.Equal("JOUER", Play.Text("playText"));
        Assert.Equal(3, TextManager.languageIdx);
        // The language chosen from the machine is used without being saved, so it is not stored
        // under the key.
        Assert.False(PlayerPrefs.HasKey("languageIdx"));
        PlayerPrefs.SetInt("languageIdx", 4);
        Restart();
        // A saved index (4, Italian) takes priority over the machine's French after a restart.
        Assert.Equal("GIOCA", Play.Text("playText"));
        Assert.Equal("language4", Menu.languageImg.sprite.name);
    }

    [Fact]
    public void ShopBonus_GrowsWithEachDayAcrossRestarts()
    {
        Play.Start();
        var bonuses = new List<int>();
        for (int day = 0; day < 3; day++)
        {
            int before = CoinManager.coins;
            Play.Run("MenuController ShopWindowIn\nwait 1\nShopController ClaimBonus");
            bonuses.Add(CoinManager.coins - before);
            // Each pass moves the play date back just over a day and restarts, so the next pass
            // claims as a new day.
            PlayerPrefs.SetString("playDate", Yesterday());
            Restart();
        }
        // The bonus grows with each day claimed, 50, 250, 500, and the window already shows the
        // next one, 750.
        Assert.Equal(new[] { 50, 250, 500 }, bonuses);
        Assert.Equal("+ 750" + Coin, Shop.claimWindowText.text);
    }
}
