/*
 * Runs the main menu screen. On start it fills the upgrade panels and the current car, sets up the
 * settings buttons and music, and writes the coin and stage labels. It then takes one of three
 * entry paths: the intro, the level-up map with its road animation, or a plain fade-in. Windows
 * slide in and out with LeanTween moves paired with a fader image, and CloseActualWindow closes
 * whichever one is open and not mid-tween. Upgrade buys flow through UpgradeUIObjPressed,
 * SetUpgradeWindow and BuyUpgrade, which share the selected index and cached price and leave
 * part-animation flags that play when the info window closes. Coin animations spawn coin copies
 * that fly to a target and are destroyed on arrival.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Analytics;
using System.Globalization;
using System.Collections.Generic;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Gating flags, public but hidden in the Inspector. Start clears canClickOnPlay and
    /// canCloseBuyWindow while the tutorial runs, and BuyUpgrade sets canClickOnPlay back after the
    /// tutorial purchase.
    /// </summary>
    [HideInInspector]
    public bool canClickOnUpgrades = true;
    [HideInInspector]
    public bool canClickOnPlay = true;
    [HideInInspector]
    public bool canCloseBuyWindow = true;
    [Space(15), Header("Controllers"), Space(5)]
    public MenuTextController menuTextController = default;
    [Space(15), Header("Menu"), Space(5)]
    public UpgradeUIObject[] upgradeUIObjects = default;
    public CarUIObject[] carUIObjects = default;
    /// <summary>
    /// Index of the upgrade whose info window is shown, -1 until a panel is first pressed.
    /// UpgradeUIObjPressed compares it with the pressed index to choose between closing the window
    /// and switching its content.
    /// </summary>
    private int prevUgradeIdx = -1;
    /// <summary>
    /// Last pressed upgrade index; BuyUpgrade buys this one and logs it.
    /// </summary>
    private int actualUpgradeIdx = -1;
    /// <summary>
    /// Price cached by SetUpgradeWindow and refreshed by BuyUpgrade. BuyUpgrade charges this value
    /// directly, so it must be set before the buy button can be pressed.
    /// </summary>
    private int actualUpgradePrice;
    [Space(5)]
    public RectTransform playButton = default;
    public RectTransform mapButton = default;
    public RectTransform upgradeInfoWindow = default;
    public RectTransform settingsWindow = default;
    public RectTransform quitWindow = default;
    public RectTransform windowFader = default;
    public RectTransform menuFader = default;
    public RectTransform topFader = default;
    public RectTransform rateUsWindow = default;
    public TextMeshProUGUI coinText = default;
    public TextMeshProUGUI stageText = default;
    public RectTransform inverseMask = default;
    /// <summary>
    /// Format used for every coin label: "N0" with this gives whole numbers with a space between
    /// thousands, e.g. 12345 shows as "12 345".
    /// </summary>
    private NumberFormatInfo nfi = new NumberFormatInfo { NumberGroupSeparator = " ", NumberDecimalSeparator = "." };
    [Space(5), Header("Settings Window")]
    public Image musicBtnBg = default;
    public Image soundBtnBg = default;
    public GameObject musicDisGO = default;
    public GameObject soundDisGO = default;
    /// <summary>
    /// Index 0 is the enabled background and index 1 the disabled one, shared by the music and
    /// sound buttons.
    /// </summary>
    public Sprite[] musicSoundBgSprites = default;
    public TextMeshProUGUI gameNameText = default;
    public TextMeshProUGUI versionText = default;
    public Image languageImg = default;
    /// <summary>
    /// Indexed by TextManager.languageIdx, which the roll methods keep in 0..5, so six sprites are
    /// read.
    /// </summary>
    public Sprite[] languageSprites = default;

    [Space(5), Header("Upgrade Info Window")]
    public TextMeshProUGUI upgradeWindowHeaderText = default;
    public TextMeshProUGUI upgradeWindowInfoText = default;
    public TextMeshProUGUI upgradeWindowBtnText = default;
    public Button upgradeWindowBuyButton = default;
    public Color[] upgradePriceColors = default;
    /// <summary>
    /// Part-animation flags set by BuyUpgrade and consumed and cleared by UpgradeInfoWindowOut, so
    /// the car animates once the info window slides away.
    /// </summary>
    private bool animateTurbo;
    private bool animateWheels;
    private bool animateArmore;
    private bool animateGun;
    private bool animateCardown;
    /// <summary>
    /// Armor buys since the info window last closed; passed to AnimateArmor and then reset to 0.
    /// </summary>
    private int numberOfUpgradeBought;

    [Space(15), Header("Shop"), Space(5)]
    public ShopController shopController = default;
    public RectTransform shopWindow = default;
    /// <summary>
    /// Indexed by shop button index 0..3 in ShopCoinAnimation as the start point of the flying
    /// coins.
    /// </summary>
    public RectTransform[] buttonAnimCoinPositions = default;
    public RectTransform coinAnimationTargetPosition = default;
    public GameObject coinForAnimationGO = default;
    public float offsetOnX = default;

    [Space(15), Header("Map"), Space(5)]
    public GameObject map = default;
    public GameObject mapElements = default;
    public CarUIObject[] mapCarUIObjects = default;
    public CheckpointUIObject[] checkpointUIObjects = default;
    public GameObject actualCheckpointMarker = default;
    public LineRenderer mapRoadLR = default;
    public LineRenderer animatedRoadLR = default;
    public GameObject finishX = default;
    public Button mapGarageBtn = default;
    public TextMeshPro mapActualPositionText = default;
    /// <summary>
    /// Map state stored by SetCheckpointUIObjects and read after the fade by AnimateMap and the
    /// completion step of AnimateLine.
    /// </summary>
    private bool levelUp;
    private bool isGameFinished;
    /// <summary>
    /// Checkpoints reached, with three sections per level: level 2 section 1 gives (2-1)*3+1 = 4.
    /// </summary>
    private int unlockedLevelsCount;
    private int levelId;
    private int sectionId;

    [Space(15), Header("Intro / Outro"), Space(5)]
    public GameObject intro = default;
    public GameObject outro = default;
    public TypeWriterEffect typeWriterEffectIntro = default;
    public TypeWriterEffect typeWriterEffectOutro = default;

    [Space(15), Header("Game finished window"), Space(5)]
    public RectTransform gameFinishedWindow = default;

    [Space(15), Header("Tutorial"), Space(5)]
    public GameObject upgradeTutorialArrowsParenth = default;
    public GameObject buyButtonTutorialArrowsParenth = default;
    public GameObject playButtonTutorialArrowsParenth = default;

    [Space(15), Header("Unity Ads"), Space(5)]
    public AnimationCurve coinAnimCurve = default;
    public UnityAds unityAds = default;
    public GameObject adButtonGO = default;
    public Button adButton = default;
    public TextMeshProUGUI adRewardText = default;
    public RectTransform adButtonGlareGO = default;
    public RectTransform adButtonCoinPosition = default;
    /// <summary>
    /// Glare position captured when its loop starts; used to mirror its path and to put it back
    /// when the loop stops.
    /// </summary>
    private Vector2 adBtnGlareStartPos;

    [Space(15), Header("Music Controller"), Space(5)]
    public MenuMusicController musicController = default;

    static System.Action gg;

    /// <summary>
    /// Builds the menu from static game state before choosing the entry path.
    /// </summary>
    private void Start() {
        SetUpgradePanels();
        SetActualCar();

        // Set music and sounds buttons
        InitSettingsWindow();
        musicController.InitMusic();

        // Same label format as everywhere else: grouped balance followed by the coin tag.
        coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;
        stageText.text = TextManager.stageText + " " + GameData.ActualLevelId + "-" + GameData.ActualSectionId;

        SetAdButton();

        // Only one entry path runs: the intro wins over the level-up map, and the plain fade is
        // the default.
        if(GameData.ShowIntro) {
            SetIntro();
        }
        else if(GameController.isLevelUp) {
            // The fader is forced fully opaque so the fade-out starts from a covered screen
            // whatever alpha it had; the same Color struct is then reused with alpha 0 as the fade
            // target.
            Color faderColor = topFader.GetComponent<Image>().color;
            faderColor.a = 1.0f;
            topFader.GetComponent<Image>().color = faderColor;
            faderColor.a = 0.0f;
            map.SetActive(true);
            mapElements.SetActive(true);
            // SetMap runs while the fader still covers the screen. The road animation waits for
            // the fade to end, and AnimateMap relies on the counts that SetMap stored.
            SetMap();
            FadeOutImage(topFader, faderColor, 1.0f, () => {
                topFader.gameObject.SetActive(false);
                AnimateMap();
            });
        }
        else {
            // Plain entry: cover with the opaque fader, fade it out and hide it when done.
            Color faderColor = topFader.GetComponent<Image>().color;
            faderColor.a = 1.0f;
            topFader.GetComponent<Image>().color = faderColor;
            faderColor.a = 0.0f;
            FadeOutImage(topFader, faderColor, 1.0f, () => {
                topFader.gameObject.SetActive(false);
            });
        }

        // Tutorial start: play and closing the buy window are blocked and arrows point at the
        // upgrade panels; BuyUpgrade and PlayButtonPressed release these steps in turn.
        if(GameData.ShowTutorial) {
            canCloseBuyWindow = false;
            canClickOnPlay = false;
            upgradeTutorialArrowsParenth.SetActive(true);
        }
    }

    /// <summary>
    /// Treats CoinManager.coins as already including the ad reward. The label counts up from
    /// balance minus reward to the balance over 0.8 s after a 0.4 s delay, the same delay given to
    /// the flying coins, then price colours are refreshed for the new balance.
    /// </summary>
    public void CoinTextAfterAdAnimation() {
        // The reward is the larger of the default reward and the saved "menuAdReward" value, e.g.
        // default 100 and saved 250 gives 250. SetAdButton uses the same rule, so the label and
        // the count-up agree.
        int coinsByAd = CoinManager.menuAdReward;
        if(PlayerPrefs.HasKey("menuAdReward")) {
            int saveAdReward = PlayerPrefs.GetInt("menuAdReward");
            if(saveAdReward > coinsByAd) {
                coinsByAd = saveAdReward;
            }
        }
        int coinTo = CoinManager.coins - coinsByAd;
        LeanTween.value(coinText.gameObject, coinTo, CoinManager.coins, 0.8f)
            .setOnUpdate((float coins) => {
                coinText.text = ((int)coins).ToString("N0", nfi) + TextManager.coinTMP;
            })
            .setDelay(0.4f);
        AdCoinAnimation(0.4f);
        for(int i = 0; i < upgradeUIObjects.Length; i++) {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }
    }

    /// <summary>
    /// Recolours every panel's price against the current balance.
    /// </summary>
    public void SetUpgradePriceColor() {
        for(int i = 0; i < upgradeUIObjects.Length; i++) {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }
    }

    /// <summary>
    /// Shows the ad button with its reward label and glare loop only when an ad is ready and the
    /// tutorial is off; otherwise the button is hidden.
    /// </summary>
    public void SetAdButton() { 
        int coinsByAd = CoinManager.menuAdReward;
        if(PlayerPrefs.HasKey("menuAdReward")) {
            int saveAdReward = PlayerPrefs.GetInt("menuAdReward");
            if(saveAdReward > coinsByAd) {
                coinsByAd = saveAdReward;
            }
        }
        if(UnityAds.IsAdReady() && !GameData.ShowTutorial) {
            adRewardText.text = "+" + coinsByAd + TextManager.coinTMP;
            adButton.interactable = true;
            adButtonGO.SetActive(true);
            StartAdBtnAnimation();
        }
        else {
            adButtonGO.SetActive(false);
        }
    }

    /// <summary>
    /// A running coin count-up is cancelled and the label snapped to the true balance so a later
    /// count-up does not overlap it. The glare stops and the button is disabled before the rewarded
    /// ad is requested.
    /// </summary>
    public void OnAdButtonClick() {
        musicController.PlayClickSound();
        if(LeanTween.isTweening(coinText.gameObject)) {
            LeanTween.cancel(coinText.gameObject);
            coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;
        }
        StopAdBtnAnimation();
        adButton.interactable = false;
        unityAds.ShowRewardedAd();
    }

    /// <summary>
    /// Snaps the label to the balance without animation and recolours the prices.
    /// </summary>
    public void UpdateCoinText() {
        coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;
        for(int i = 0; i < upgradeUIObjects.Length; i++) {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }
    }

    /// <summary>
    /// Redraws every upgrade panel from the saved levels.
    /// </summary>
    public void SetUpgradePanels() {
        for(int i = 0; i < upgradeUIObjects.Length; i++) {
            upgradeUIObjects[i].SetUpgradeUIObject();
        }
    }

    /// <summary>
    /// Only the car at GameData.ActualCarIndex is set up; every other car object is hidden.
    /// </summary>
    public void SetActualCar() {
        for(int i = 0; i < carUIObjects.Length; i++) {
            if(i == GameData.ActualCarIndex) {
                carUIObjects[i].SetCarUIObject();
            }
            else {
                carUIObjects[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each "disabled" overlay is shown exactly when its setting is off, and the background sprite
    /// follows the same state.
    /// </summary>
    private void InitSettingsWindow() {
        musicDisGO.SetActive(!GameData.IsMusicEnabled);
        soundDisGO.SetActive(!GameData.IsSoundsEnabled);
        if(GameData.IsMusicEnabled) {
            musicBtnBg.sprite = musicSoundBgSprites[0];
        }
        else {
            musicBtnBg.sprite = musicSoundBgSprites[1];
        }
        if(GameData.IsSoundsEnabled) {
            soundBtnBg.sprite = musicSoundBgSprites[0];
        }
        else {
            soundBtnBg.sprite = musicSoundBgSprites[1];
        }

        // The settings window shows the app's product name and version as set in the player
        // settings.
        gameNameText.text = Application.productName;
        versionText.text = Application.version;

        languageImg.sprite = languageSprites[TextManager.languageIdx];
    }

    #region Settings Window
    /// <summary>
    /// Steps the language index down, wrapping from 0 to 5, then saves it, switches the texts and
    /// redraws the menu labels. SetTexts runs last so it reads the texts after ChangeLanguage.
    /// </summary>
    public void RollLanguageLeft() {
        musicController.PlayClickSound();
        if(TextManager.languageIdx > 0) {
            TextManager.languageIdx--;
        }
        else {
            TextManager.languageIdx = 5;
        }
        languageImg.sprite = languageSprites[TextManager.languageIdx];
        TextManager.SaveLanguageIdx();
        TextManager.ChangeLanguage(TextManager.languageIdx);
        menuTextController.SetTexts();
    }

    /// <summary>
    /// Mirror of RollLanguageLeft, wrapping from 5 back to 0.
    /// </summary>
    public void RollLanguageRight() {
        musicController.PlayClickSound();
        if(TextManager.languageIdx < 5) {
            TextManager.languageIdx++;
        }
        else {
            TextManager.languageIdx = 0;
        }
        languageImg.sprite = languageSprites[TextManager.languageIdx];
        TextManager.SaveLanguageIdx();
        TextManager.ChangeLanguage(TextManager.languageIdx);
        menuTextController.SetTexts();
    }
    #endregion

    #region Buttons Pressed
    /// <summary>
    /// Ignored while the tutorial still blocks play. Coroutines are stopped so no map line or coin
    /// animation keeps running. The top fader then goes from transparent to opaque, and
    /// GameController.PlayGame runs only when that fade ends.
    /// </summary>
    public void PlayButtonPressed() {
        if(!canClickOnPlay) {
            return;
        }
        StopAllCoroutines();
        musicController.PlayClickSound();
        musicController.StopBackgroundMusic();
        Color color = topFader.GetComponent<Image>().color;
        color.a = 0.0f;
        topFader.GetComponent<Image>().color = color;
        color.a = 1.0f;
        FadeInImage(topFader, color, 0.0f, () => {
            GameController.PlayGame();
        });

        // Pressing play is the last tutorial step, so the tutorial setting is cleared here and its
        // arrows hidden.
        if(GameData.ShowTutorial) {
            GameData.SetShowTutorial(false);
            playButtonTutorialArrowsParenth.SetActive(false);
        }
    }

    /// <summary>
    /// Same format as in Start, e.g. the stage word followed by " 2-3".
    /// </summary>
    public void SetStageName() {
        stageText.text = TextManager.stageText + " " + GameData.ActualLevelId + "-" + GameData.ActualSectionId;
    }

    /// <summary>
    /// Flips the setting first, then the sprite, music playback and overlay follow the new value.
    /// </summary>
    public void MusicButtonPressed() {
        musicController.PlayClickSound();
        GameData.EnableMusic(!GameData.IsMusicEnabled);
        if(GameData.IsMusicEnabled) {
            musicBtnBg.sprite = musicSoundBgSprites[0];
            musicController.PlayBackgroundMusic();
        }
        else {
            musicBtnBg.sprite = musicSoundBgSprites[1];
            musicController.StopBackgroundMusic();
        }
        musicDisGO.SetActive(!GameData.IsMusicEnabled);
    }

    /// <summary>
    /// The setting is flipped before the click sound plays, and the sprite and overlay then follow
    /// the new value.
    /// </summary>
    public void SoundButtonPressed() {
        GameData.EnableSounds(!GameData.IsSoundsEnabled);
        musicController.PlayClickSound();
        if(GameData.IsSoundsEnabled) {
            soundBtnBg.sprite = musicSoundBgSprites[0];
        }
        else {
            soundBtnBg.sprite = musicSoundBgSprites[1];
        }
        soundDisGO.SetActive(!GameData.IsSoundsEnabled);
    }

    /// <summary>
    /// Closes at most one window per call, checked in this order: settings, upgrade info, quit,
    /// game finished, rate us. A window still tweening is skipped so no close starts mid-slide, and
    /// the upgrade window also needs canCloseBuyWindow.
    /// </summary>
    public void CloseActualWindow() {
        musicController.PlayClickSound();
        if(settingsWindow.gameObject.activeInHierarchy && !LeanTween.isTweening(settingsWindow)) {
            SettingsWindowOut();
        }
        else if(upgradeInfoWindow.gameObject.activeInHierarchy && !LeanTween.isTweening(upgradeInfoWindow) && canCloseBuyWindow) {
            // Pressing the same index again makes UpgradeUIObjPressed close the window, then the
            // panel is drawn as deselected.
            UpgradeUIObjPressed(prevUgradeIdx);
            upgradeUIObjects[prevUgradeIdx].DeactivateUpgrade();
        }
        else if(quitWindow.gameObject.activeInHierarchy && !LeanTween.isTweening(quitWindow)) {
            QuitWindowOut();
        }
        else if(gameFinishedWindow.gameObject.activeInHierarchy && !LeanTween.isTweening(gameFinishedWindow)) {
            GameFinishedWindowOut();
        }
        else if(rateUsWindow.gameObject.activeInHierarchy && !LeanTween.isTweening(rateUsWindow)) {
            RateUsWindowOut(0.0f);
        }
    }

    #region Quit window
    /// <summary>
    /// Slides the window to the centre and dims behind it to 85% alpha; QuitWindowOut reverses both
    /// and hides the fader once its fade ends.
    /// </summary>
    public void QuitWindowIn() {
        MoveTransformInTween(Vector2.zero, quitWindow, 0.0f);
        Color color = windowFader.GetComponent<Image>().color;
        color.a = 0.85f;
        FadeInImage(windowFader, color, 0.0f, null);
    }

    private void QuitWindowOut() {
        // Moves the window to y 900 and deactivates it when the move completes.
        MoveTransformOutTween(new Vector2(0.0f, 900.0f), quitWindow, 0.0f);
        Color color = windowFader.GetComponent<Image>().color;
        color.a = 0.0f;
        FadeOutImage(windowFader, color, 0.0f, () => {
            windowFader.gameObject.SetActive(false);
        });
    }

    public void QuitGame() {
        Application.Quit();
    }
    #endregion

    /// <summary>
    /// Three cases. With the info window closed it fills the window, slides the map and play
    /// buttons out, and brings the window in after 0.45 s so the buttons leave first. Pressing the
    /// same panel again closes the window and returns the buttons. Pressing another panel only
    /// refills the window and deselects every other panel, e.g. press 2, then 4, then 4: opens for
    /// 2, switches to 4, closes.
    /// </summary>
    public void UpgradeUIObjPressed(int upgradeIdx) {
        actualUpgradeIdx = upgradeIdx;
        if(!upgradeInfoWindow.gameObject.activeInHierarchy) {
            prevUgradeIdx = upgradeIdx;
            SetUpgradeWindow(upgradeIdx);
            MapAndPlayButtonsOut(0.0f);
            UpgradeInfoWindowIn(0.45f);
        }
        else {
            if(prevUgradeIdx == upgradeIdx) {
                UpgradeInfoWindowOut(0.0f);
                MapAndPlayButtonsIn(0.45f);
            }
            else {
                SetUpgradeWindow(upgradeIdx);
                for(int i = 0; i < upgradeUIObjects.Length; i++) {
                    if(i != upgradeIdx) {
                        upgradeUIObjects[i].DeactivateUpgrade();
                    }
                }
                prevUgradeIdx = upgradeIdx;
            }
        }
    }

    /// <summary>
    /// Fills the header and info text by index and sets up the buy button. At max level the label
    /// shows the max text and the button is disabled. Otherwise the price is cached and the button
    /// is enabled only when coins cover it. Disabled states draw the label at half alpha.
    /// </summary>
    private void SetUpgradeWindow(int upgradeIdx) {
        Color color = upgradeWindowBtnText.color;
        upgradeWindowHeaderText.text = TextManager.upgradeNameTexts[upgradeIdx];
        upgradeWindowInfoText.text = TextManager.upgradeInfoTexts[upgradeIdx];
        if(!GameData.CanUpgradeCar(GameData.ActualCarIndex, upgradeIdx)) {
            upgradeWindowBtnText.text = TextManager.maxText;
            upgradeWindowBuyButton.interactable = false;
            color.a = 0.5f;
            upgradeWindowBtnText.color = color;
        }
        else {
            actualUpgradePrice = GameData.GetUpgradePrice(GameData.ActualCarIndex, upgradeIdx);
            upgradeWindowBtnText.text = actualUpgradePrice.ToString() + TextManager.coinTMP;
            if(CoinManager.IsEnoughtCoinsToBuy(actualUpgradePrice)) {
                upgradeWindowBuyButton.interactable = true;
                color.a = 1.0f;
                upgradeWindowBtnText.color = color;
            }
            else {
                upgradeWindowBuyButton.interactable = false;
                color.a = 0.5f;
                upgradeWindowBtnText.color = color;
            }
        }
    }

    /// <summary>
    /// Charges the cached actualUpgradePrice without a new coin check, so it relies on the button
    /// being enabled only when SetUpgradeWindow or the previous buy found enough coins.
    /// </summary>
    public void BuyUpgrade() {
        int actualCarIdx = GameData.ActualCarIndex;
        Color color = upgradeWindowBtnText.color;
        musicController.PlayKatchingSound();
        CoinManager.Buy(actualUpgradePrice);
        // The level is raised before the analytics event, so the event logs the level just bought
        // and the balance after paying; the upgrade number is logged 1-based.
        GameData.IncreaseCarUpdateLevel(actualCarIdx, actualUpgradeIdx);
        var itemJson = new Dictionary<string, object>
        {
            {"buy_event_coins", CoinManager.coins },
            {"buy_event_upgradenumber", actualUpgradeIdx + 1 },
            {"buy_event_upgradelevel", GameData.GetCarUpgradeLevel(GameData.ActualCarIndex, actualUpgradeIdx) },
            {"buy_event_levelnumber", GameData.ActualLevelId },
            {"buy_event_sectionnumber", GameData.ActualSectionId }
        };
        AnalyticsEvent.Custom("buy_event", itemJson);
        // The first turbo buy (index 0) stores a flag under "showTurboTutorial", but only if that
        // key was never written.
        if(actualUpgradeIdx == 0 && !PlayerPrefs.HasKey("showTurboTutorial")) {
            PlayerPrefsX.SetBool("showTurboTutorial", true);
        }
        // Same button logic as SetUpgradeWindow, run again for the next level's price now that the
        // balance has dropped.
        if(!GameData.CanUpgradeCar(actualCarIdx, actualUpgradeIdx)) {
            upgradeWindowBtnText.text = TextManager.maxText;
            upgradeWindowBuyButton.interactable = false;
            color.a = 0.5f;
            upgradeWindowBtnText.color = color;
        }
        else {
            actualUpgradePrice = GameData.GetUpgradePrice(actualCarIdx, actualUpgradeIdx);
            upgradeWindowBtnText.text = actualUpgradePrice.ToString() + TextManager.coinTMP;
            if(CoinManager.IsEnoughtCoinsToBuy(actualUpgradePrice)) {
                upgradeWindowBuyButton.interactable = true;
                color.a = 1.0f;
                upgradeWindowBtnText.color = color;
            }
            else {
                print("B");
                upgradeWindowBuyButton.interactable = false;
                color.a = 0.5f;
                upgradeWindowBtnText.color = color;
            }
        }
        // Refreshes the map's copy of this car, the bought panel, the coin label and every panel's
        // price colour.
        mapCarUIObjects[actualCarIdx].SetCarUIObject();

        upgradeUIObjects[actualUpgradeIdx].SetUpgradeUIObject();
        coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;
        for(int i = 0; i < upgradeUIObjects.Length; i++) {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }

        // Chooses the animation to play when the window closes. Turbo and gun play only on
        // reaching level 1, while wheels and armor play on every buy and armor buys are counted.
        // Any other upgrade, or turbo or gun above level 1, marks the generic car-down animation.
        if(prevUgradeIdx == 0 && GameData.GetCarUpgradeLevel(actualCarIdx, prevUgradeIdx) == 1) {//turbo
            animateTurbo = true;
        }
        else if(prevUgradeIdx == 1) { //wheels
            animateWheels = true;
        }
        else if(prevUgradeIdx == 2) {  //armore
            numberOfUpgradeBought++;
            animateArmore = true;
        }
        else if(prevUgradeIdx == 3 && GameData.GetCarUpgradeLevel(actualCarIdx, prevUgradeIdx) == 1) { //gun
            animateGun = true;
        }
        else { //everything else
            animateCardown = true;
        }

        // Any pending part animation, including one from an earlier buy while the window stayed
        // open, cancels the car-down animation.
        if(animateTurbo || animateWheels || animateArmore || animateGun) {
            animateCardown = false;
        }

        // In the tutorial, buying closes the window by itself, which plays the part animation set
        // above, and unlocks the play button as the next step.
        if(GameData.ShowTutorial) {
            UpgradeUIObjPressed(prevUgradeIdx);
            upgradeUIObjects[prevUgradeIdx].DeactivateUpgrade();
            canClickOnPlay = true;
            buyButtonTutorialArrowsParenth.SetActive(false);
        }
    }

    #region Shop window
    /// <summary>
    /// Blocked during the tutorial. Refreshes the cash-doubler button, slides the shop in and dims
    /// behind it; after 0.1 s the inverse mask is shown and the ad button hidden.
    /// </summary>
    public void ShopWindowIn() {
        if(GameData.ShowTutorial) {
            return;
        }
        shopController.SetCashDoublerButton();
        musicController.PlayClickSound();
        MoveTransformInTween(Vector2.zero, shopWindow, 0.0f);
        Color color = windowFader.GetComponent<Image>().color;
        color.a = 0.85f;
        LeanTween.delayedCall(0.1f, () => {
            inverseMask.gameObject.SetActive(true);
            adButtonGO.SetActive(false);
        });
        FadeInImage(windowFader, color, 0.0f, null);
    }

    /// <summary>
    /// Ignored while the shop is still sliding. A running coin count-up is cut short to the real
    /// balance, and the ad button comes back after 0.4 s only if an ad is ready. The mask and fader
    /// are hidden only after the fade ends.
    /// </summary>
    public void ShopWindowOut() {
        if(LeanTween.isTweening(shopWindow)) {
            return;
        }
        StopCoinTextAnimation();
        if(UnityAds.IsAdReady()) {
            LeanTween.delayedCall(adButtonGO, 0.4f, () => {
                adButtonGO.SetActive(true);
                adButton.interactable = true;
            });
        }
        // The shop leaves to y 1350 and is deactivated when the move completes.
        MoveTransformOutTween(new Vector2(0.0f, 1350.0f), shopWindow, 0.0f);
        Color color = windowFader.GetComponent<Image>().color;
        color.a = 0.0f;
        FadeOutImage(windowFader, color, 0.0f, () => {
            inverseMask.gameObject.SetActive(false);
            windowFader.gameObject.SetActive(false);
        });
    }
    #endregion

    #region Settings Window
    /// <summary>
    /// Same slide-and-dim pattern as the quit window; SettingsWindowOut reverses it to y 900.
    /// </summary>
    public void SettingsWindowIn() {
        musicController.PlayClickSound();
        MoveTransformInTween(Vector2.zero, settingsWindow, 0.0f);
        Color color = windowFader.GetComponent<Image>().color;
        color.a = 0.85f;
        FadeInImage(windowFader, color, 0.0f, null);
    }
    private void SettingsWindowOut() {
        MoveTransformOutTween(new Vector2(0.0f, 900.0f), settingsWindow, 0.0f);
        Color color = windowFader.GetComponent<Image>().color;
        color.a = 0.0f;
        FadeOutImage(windowFader, color, 0.0f, () => {
            windowFader.gameObject.SetActive(false);
        });
    }
    #endregion

    #region Game finished window
    /// <summary>
    /// Uses the menu fader rather than the window fader. GameFinishedWindowOut moves the window to
    /// y 1000 and re-enables the map garage button that a level-up disables.
    /// </summary>
    public void GameFinishedWindowIn() {
        MoveTransformInTween(Vector2.zero, gameFinishedWindow, 0.0f);
        Color color = menuFader.GetComponent<Image>().color;
        color.a = 0.85f;
        FadeInImage(menuFader, color, 0.0f, null);
    }
    private void GameFinishedWindowOut() {
        MoveTransformOutTween(new Vector2(0.0f, 1000.0f), gameFinishedWindow, 0.0f);
        Color color = menuFader.GetComponent<Image>().color;
        color.a = 0.0f;
        FadeOutImage(menuFader, color, 0.0f, () => {
            menuFader.gameObject.SetActive(false);
            mapGarageBtn.interactable = true;
        });
    }
    #endregion

    #region Map window
    /// <summary>
    /// Blocked during the tutorial. Fades the menu fader to opaque, shows and builds the map behind
    /// it, then fades back out after 0.4 s. The lambda captures the faderColor variable, so setting
    /// alpha 0 inside reuses the same colour as the fade-out target.
    /// </summary>
    public void MapIn() {
        if(GameData.ShowTutorial) {
            return;
        }
        musicController.PlayClickSound();
        Color faderColor = menuFader.GetComponent<Image>().color;
        faderColor.a = 1.0f;
        FadeInImage(menuFader, faderColor, 0.0f, () => {
            
            map.SetActive(true);
            mapElements.SetActive(true);
            SetMap();
            faderColor.a = 0.0f;
            FadeOutImage(menuFader, faderColor, 0.4f, () => {
                menuFader.gameObject.SetActive(false);
            });
        });
    }

    /// <summary>
    /// Same cover-swap-reveal sequence as MapIn, but hides the map instead.
    /// </summary>
    public void MapOut() {
        musicController.PlayClickSound();
        Color faderColor = menuFader.GetComponent<Image>().color;
        faderColor.a = 1.0f;
        FadeInImage(menuFader, faderColor, 0.0f, () => {
            map.SetActive(false);
            mapElements.SetActive(false);
            faderColor.a = 0.0f;
            FadeOutImage(menuFader, faderColor, 0.4f, () => {
                menuFader.gameObject.SetActive(false);
            });
        });
    }
    #endregion

    /// <summary>
    /// Both buttons return to y 117 keeping their x; during the tutorial the arrows then point at
    /// play.
    /// </summary>
    private void MapAndPlayButtonsIn(float delay) {
        MoveTransformInTween(new Vector2(playButton.anchoredPosition.x, 117.0f), playButton, delay);
        MoveTransformInTween(new Vector2(mapButton.anchoredPosition.x, 117.0f), mapButton, delay);
        if(GameData.ShowTutorial) {
            playButtonTutorialArrowsParenth.SetActive(true);
        }
    }

    /// <summary>
    /// Both buttons leave to y 900 keeping their x.
    /// </summary>
    private void MapAndPlayButtonsOut(float delay) {
        MoveTransformOutTween(new Vector2(playButton.anchoredPosition.x, 900.0f), playButton, delay);
        MoveTransformOutTween(new Vector2(mapButton.anchoredPosition.x, 900.0f), mapButton, delay);
    }

    /// <summary>
    /// The info window rests at y 100; during the tutorial its arrows point at the buy button.
    /// </summary>
    private void UpgradeInfoWindowIn(float delay) {
        MoveTransformInTween(new Vector2(0.0f, 100.0f), upgradeInfoWindow, delay);
        if(GameData.ShowTutorial) {
            buyButtonTutorialArrowsParenth.SetActive(true);
        }
    }

    /// <summary>
    /// Each pending animation starts 0.7 s after the slide-out's delay, after the 0.4 s slide has
    /// finished. Each flag is cleared so it plays once. Armor also gets the current level of
    /// upgrade index 2 and the count of armor buys.
    /// </summary>
    private void UpgradeInfoWindowOut(float delay) {
        MoveTransformOutTween(new Vector2(0.0f, 900.0f), upgradeInfoWindow, delay);
        if(animateTurbo) {
            carUIObjects[GameData.ActualCarIndex].AnimateTurbo(delay + 0.7f);
            animateTurbo = false;
        }
        if(animateWheels) {
            carUIObjects[GameData.ActualCarIndex].AnimateWheels(delay + 0.7f);
            animateWheels = false;
        }
        if(animateArmore) {
            carUIObjects[GameData.ActualCarIndex].AnimateArmor(GameData.GetCarUpgradeLevel(GameData.ActualCarIndex, 2), numberOfUpgradeBought, delay + 0.7f);
            numberOfUpgradeBought = 0;
            animateArmore = false;
        }
        if(animateGun) {
            carUIObjects[GameData.ActualCarIndex].AnimateGun(delay + 0.7f);
            animateGun = false;
        }
        if(animateCardown) {
            carUIObjects[GameData.ActualCarIndex].CarDownAnimation(delay + 0.7f);
            animateCardown = false;
        }
    }

    /// <summary>
    /// Moves the rate window to y 950 and fades the menu fader away, hiding it when done.
    /// </summary>
    private void RateUsWindowOut(float delay) {
        MoveTransformOutTween(new Vector2(0.0f, 950.0f), rateUsWindow, delay);
        Color color = menuFader.GetComponent<Image>().color;
        color.a = 0.0f;
        FadeOutImage(menuFader, color, 0.0f, () => {
            menuFader.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Slides the rate window to the centre over an 85% menu fader.
    /// </summary>
    private void RateUsWindowIn(float delay) {
        MoveTransformInTween(Vector2.zero, rateUsWindow, delay);
        Color color = menuFader.GetComponent<Image>().color;
        color.a = 0.85f;
        FadeInImage(menuFader, color, 0.0f, null);
    }

    #region Intro / Outro
    /// <summary>
    /// Shows the intro under an opaque top fader, fades the fader away after a 3 s delay, then
    /// starts typing the intro text.
    /// </summary>
    private void SetIntro() {
        intro.SetActive(true);
        Color faderColor = topFader.GetComponent<Image>().color;
        faderColor.a = 1.0f;
        topFader.GetComponent<Image>().color = faderColor;
        faderColor.a = 0.0f;
        FadeOutImage(topFader, faderColor, 3.0f, () => {
            topFader.gameObject.SetActive(false);
            typeWriterEffectIntro.StartTyping();
        });
    }

    /// <summary>
    /// Starts from a transparent top fader, fades it to opaque, swaps in the outro behind it, fades
    /// back out and starts typing.
    /// </summary>
    private void SetOutro() {
        Color faderColor = topFader.GetComponent<Image>().color;
        faderColor.a = 0.0f;
        topFader.GetComponent<Image>().color = faderColor;
        faderColor.a = 1.0f;
        topFader.gameObject.SetActive(true);
        FadeInImage(topFader, faderColor, 0.0f, () => {
            outro.SetActive(true);
            faderColor.a = 0.0f;
            FadeOutImage(topFader, faderColor, 0.0f, () => {
                topFader.gameObject.SetActive(false);
                typeWriterEffectOutro.StartTyping();
            });
        });
    }

    /// <summary>
    /// Closes whichever of the intro or outro is showing. For the intro, the show-intro setting is
    /// cleared at once while the fade runs.
    /// </summary>
    public void IntroOutroOut() {
        if(intro.activeInHierarchy) {
            Color faderColor = topFader.GetComponent<Image>().color;
            faderColor.a = 1.0f;
            FadeInImage(topFader, faderColor, 0.0f, () => {
                intro.SetActive(false);
                faderColor.a = 0.0f;
                FadeOutImage(topFader, faderColor, 0.4f, () => {
                    topFader.gameObject.SetActive(false);
                });
            });
            GameData.SetIntro(false);
        }
        else if(outro.activeInHierarchy) {
            Color faderColor = topFader.GetComponent<Image>().color;
            faderColor.a = 1.0f;
            // Behind the opaque fader, the outro and level-up state are cleared and the completed
            // map is drawn. The game-finished window is left showing.
            FadeInImage(topFader, faderColor, 0.0f, () => {
                GameData.SetOutro(false);
                GameController.isLevelUp = false;
                isGameFinished = false;
                SetMapAfterGameEnd();
                outro.SetActive(false);
                gameFinishedWindow.gameObject.SetActive(true);
                // The top fader's colour with 85% alpha is copied onto the menu fader, so the
                // game-finished window opens already dimmed without its own fade.
                faderColor.a = 0.85f;
                menuFader.GetComponent<Image>().color = faderColor;
                menuFader.gameObject.SetActive(true);
                faderColor.a = 0.0f;
                FadeOutImage(topFader, faderColor, 0.3f, () => {
                    topFader.gameObject.SetActive(false);
                });
            });
        }
    }
    #endregion

    #region Map
    /// <summary>
    /// Builds the map view.
    /// </summary>
    public void SetMap() {
        SetCheckpointUIObjects();
    }

    /// <summary>
    /// Without a level-up, a finished game uses the completed map layout and stops here.
    /// </summary>
    private void SetCheckpointUIObjects() {
        levelUp = GameController.isLevelUp;
        if(!levelUp) {
            if(GameData.IsGameFinished) {
                SetMapAfterGameEnd();
                return;
            }
        }
       
        animatedRoadLR.gameObject.SetActive(false);
        levelId = GameData.ActualLevelId;
        sectionId = GameData.ActualSectionId;

        // E.g. level 3 section 2 gives (3-1)*3+2 = 8 checkpoints reached.
        unlockedLevelsCount = (levelId - 1) * 3 + sectionId;

        // isGameFinished is refreshed only on a level-up; otherwise it keeps its last value, which
        // IntroOutroOut sets back to false.
        if(levelUp) {
            isGameFinished = GameData.IsGameFinished;
        }

        // On a level-up the map first shows the previous position so the road can then grow to the
        // new one. Section 1 steps back to section 3 of the level before, e.g. 3-1 shows as 2-3,
        // while level 1 stays level 1.
        int showLevelId = levelId;
        int showSectionId = sectionId;
        if(levelUp && !isGameFinished) {
            showLevelId = levelId;
            showSectionId = sectionId;
            showSectionId--;
            if(showSectionId == 0) {
                showSectionId = 3;
                if(showLevelId != 1) {
                    showLevelId--;
                }
            }
            mapActualPositionText.text = "S-" + showLevelId + "-" + showSectionId;
        }
        else {
            mapActualPositionText.text = "S-" + levelId + "-" + sectionId;
        }

        // Cars shown: all four on a finished game. On a level-up into section 1, the new level's
        // car is left out so AnimateLine can play its unlock. Otherwise one car per level up to
        // the current one.
        if(isGameFinished) {
            for(int i = 0; i < 4; i++) {
                mapCarUIObjects[i].SetCarUIObject();
            }
        }
        else if(levelUp && sectionId == 1) {
            for(int i = 0; i < levelId - 1; i++) {
                mapCarUIObjects[i].SetCarUIObject();
            }
        }
        else {
            for(int i = 0; i < levelId; i++) {
                mapCarUIObjects[i].SetCarUIObject();
            }
        }
        // The garage button stays disabled until the road animation or the game-finished window
        // completes.
        if(levelUp) {
            mapGarageBtn.interactable = false;
        }

        // One road point per checkpoint reached, placed at the checkpoint positions. On a level-up
        // the previous position is used, e.g. a level-up to 2-2 draws 4 points while
        // unlockedLevelsCount is 5.
        if(levelUp && !isGameFinished) {
            mapRoadLR.positionCount = (showLevelId - 1) * 3 + showSectionId;
            for(int i = 0; i < checkpointUIObjects.Length; i++) {
                if(i < (showLevelId - 1) * 3 + showSectionId) {
                    checkpointUIObjects[i].SetCheckpoint();
                    mapRoadLR.SetPosition(i, checkpointUIObjects[i].transform.position);
                }
            }
        }
        else {
            mapRoadLR.positionCount = unlockedLevelsCount;
            for(int i = 0; i < checkpointUIObjects.Length; i++) {
                if(i < unlockedLevelsCount) {
                    checkpointUIObjects[i].SetCheckpoint();
                    mapRoadLR.SetPosition(i, checkpointUIObjects[i].transform.position);
                }
            }
        }

        // The marker sits on the last drawn checkpoint: index unlockedLevelsCount - 2 during a
        // level-up, e.g. 3 for a level-up to 2-2, otherwise unlockedLevelsCount - 1.
        if(levelUp && !isGameFinished) {
            SetActualLevelMarker(unlockedLevelsCount - 2);
        }
        else {
            SetActualLevelMarker(unlockedLevelsCount - 1);
        }
    }

    /// <summary>
    /// Draws the full road: the first 12 checkpoints plus a 13th point at the finish mark, all four
    /// cars, and the marker and label at the current level and section.
    /// </summary>
    public void SetMapAfterGameEnd() {
        mapRoadLR.positionCount = 13;
        for(int i = 0; i < 4; i++) {
            mapCarUIObjects[i].SetCarUIObject();
        }
        for(int i = 0; i < checkpointUIObjects.Length; i++) {
            if(i < 12) {
                checkpointUIObjects[i].SetCheckpoint();
                mapRoadLR.SetPosition(i, checkpointUIObjects[i].transform.position);
            }
        }
        mapRoadLR.SetPosition(12, finishX.transform.position);

        unlockedLevelsCount = (GameData.ActualLevelId - 1) * 3 + GameData.ActualSectionId;
        SetActualLevelMarker(unlockedLevelsCount - 1);

        mapActualPositionText.text = "S-" + GameData.ActualLevelId + "-" + GameData.ActualSectionId;
    }

    /// <summary>
    /// Grows the road from the last checkpoint to the finish mark on a finished game, otherwise
    /// from the previous checkpoint to the new one, after 0.3 s. It reads unlockedLevelsCount as
    /// stored by SetCheckpointUIObjects.
    /// </summary>
    private void AnimateMap() {
        if(isGameFinished) {
            AnimateMapRoad(checkpointUIObjects[unlockedLevelsCount - 1].transform.position, finishX.transform.position, 0.3f); 
        }
        else {
            AnimateMapRoad(checkpointUIObjects[unlockedLevelsCount - 2].transform.position, checkpointUIObjects[unlockedLevelsCount - 1].transform.position, 0.3f);
        }
    }

    private void SetActualLevelMarker(int levelIdx) {
        actualCheckpointMarker.transform.position = checkpointUIObjects[levelIdx].transform.position;
    }
    #endregion

    /// <summary>
    /// Opens the fixed URL through Application.OpenURL and closes the rate window.
    /// </summary>
    public void RateUs() {
        musicController.PlayClickSound();
        Application.OpenURL("market://details?id=com.example.racinggame");
        RateUsWindowOut(0.0f);
    }

    /// <summary>
    /// Collapses the second line renderer to a zero-length segment at startPos before showing it,
    /// so no earlier segment appears. AnimateLine then extends point 1 toward endPos.
    /// </summary>
    public void AnimateMapRoad(Vector2 startPos, Vector2 endPos, float delay) {
        animatedRoadLR.gameObject.SetActive(false);
        animatedRoadLR.SetPosition(0, startPos);
        animatedRoadLR.SetPosition(1, startPos);
        animatedRoadLR.gameObject.SetActive(true);
        StartCoroutine(AnimateLine(startPos, endPos, delay));
    }
    #endregion

    #region Animation tweens
    /// <summary>
    /// Activates the target when the 0.4 s move starts, after any delay, with an overshooting ease.
    /// MoveTransformOutTween instead deactivates the target when its move completes.
    /// </summary>
    private void MoveTransformInTween(Vector2 moveTo, RectTransform transformToMove, float delay) {
        LeanTween.move(transformToMove, moveTo, 0.4f)
            .setOnStart(() => {
                transformToMove.gameObject.SetActive(true);
            })
            .setEase(LeanTweenType.easeOutBack).setDelay(delay);
    }

    private void MoveTransformOutTween(Vector2 moveTo, RectTransform transformToMove, float delay) {
        LeanTween.move(transformToMove, moveTo, 0.4f)
            .setOnComplete(() => {
                transformToMove.gameObject.SetActive(false);
            })
            .setEase(LeanTweenType.easeInBack).setDelay(delay);
    }

    /// <summary>
    /// Tweens the image colour over 0.4 s and activates the object only when the tween starts;
    /// OnTweenEnd may be null.
    /// </summary>
    private void FadeInImage(RectTransform transformToFade, Color colorToFade, float delay, System.Action OnTweenEnd) {
        LeanTween.color(transformToFade, colorToFade, 0.4f)
            .setOnStart(() => {
                transformToFade.gameObject.SetActive(true);
            })
            .setOnComplete(OnTweenEnd)
            .setDelay(delay);
    }

    /// <summary>
    /// Activates the object right away, before any delay, so the fade runs on a visible image;
    /// callers hide it in OnTweenEnd.
    /// </summary>
    private void FadeOutImage(RectTransform transformToFade, Color colorToFade, float delay, System.Action OnTweenEnd) {
        transformToFade.gameObject.SetActive(true);
        LeanTween.color(transformToFade, colorToFade, 0.4f)
            .setOnComplete(OnTweenEnd)
            .setDelay(delay);
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Grows the line in steps matching the texture repeat: step is one tile length for the given
    /// mainTextureScale.x, and each step waits 1/segmentCount s, so growth takes about one second.
    /// E.g. scale.x 2 gives step 0.5, and a distance of 3 gives 6 steps of about 0.167 s. When
    /// segmentCount rounds to 0 the loop is skipped.
    /// </summary>
    private IEnumerator AnimateLine(Vector2 startPos, Vector2 endPos, float delay) {
        yield return new WaitForSeconds(delay);
        float step = 1.0f / animatedRoadLR.material.mainTextureScale.x; //distance in x on the texture where the line should change(from texture)
        int segmentCount = Mathf.RoundToInt(Vector2.Distance(startPos, endPos) / step);
        float timeForOneStep = 1.0f / segmentCount;
        Vector3 actualEndPos = startPos;
        for(int i = 0; i < segmentCount; i++) {
            actualEndPos = i * step * (endPos - startPos).normalized + startPos;
            animatedRoadLR.SetPosition(1, actualEndPos);
            yield return new WaitForSeconds(timeForOneStep);
        }
        // The marker then moves to endPos over 0.5 s, and its completion ends the level-up. A
        // finished game shows the end text and starts the outro. Otherwise the label shows the new
        // position, the car unlocks on entering section 1 of levels 2 to 4, and reaching 1-2 opens
        // the rate window. The garage button is re-enabled and the level-up flag cleared.
        LeanTween.move(actualCheckpointMarker, endPos, 0.5f)
            .setOnComplete(() => {
                if(isGameFinished) {
                    mapActualPositionText.text = TextManager.endText;
                    SetOutro();
                }
                else {
                    if(levelId == 2 || levelId == 3 || levelId == 4) {
                        if(sectionId == 1) {
                            mapCarUIObjects[levelId - 1].UnlockAnimation();
                            mapActualPositionText.text = "S-" + levelId + "-" + sectionId;
                        }
                        else {
                            mapActualPositionText.text = "S-" + levelId + "-" + sectionId;
                        }
                    }
                    else {
                        mapActualPositionText.text = "S-" + levelId + "-" + sectionId;
                        if(levelId == 1 && sectionId == 2) {
                            RateUsWindowIn(0.0f);
                        }
                    }
                    mapGarageBtn.interactable = true;
                    GameController.isLevelUp = false;
                }
            });
    }

    /// <summary>
    /// Every 2 s, repeating with no end, the glare moves from its start to the mirrored position
    /// over 1.2 s and snaps back. The delayed call is tied to the glare's GameObject so
    /// StopAdBtnAnimation can cancel it through that object.
    /// </summary>
    public void StartAdBtnAnimation() {
        adButtonGlareGO.gameObject.SetActive(true);
        adBtnGlareStartPos = adButtonGlareGO.anchoredPosition;
        LeanTween.delayedCall(adButtonGlareGO.gameObject, 2.0f, () => {
            LeanTween.move(adButtonGlareGO, -adBtnGlareStartPos, 1.2f)
                .setOnComplete(() => {
                    adButtonGlareGO.anchoredPosition = adBtnGlareStartPos;
                });
        }).setRepeat(-1);
    }

    /// <summary>
    /// Cancels the loop, returns the glare to its start and hides it.
    /// </summary>
    public void StopAdBtnAnimation() {
        LeanTween.cancel(adButtonGlareGO.gameObject);
        adButtonGlareGO.anchoredPosition = adBtnGlareStartPos;
        adButtonGlareGO.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts the label up from the balance minus the pack for that button and flies a matching
    /// number of coins. Buttons 0 to 3 give 50, 1500, 10000 and 35000 coins with 5, 8, 12 and 16
    /// flying coins. The count takes coins*0.1+0.2 s, e.g. 8 coins take 1.0 s, which is when the
    /// last coin (0.7 s delay plus 0.3 s flight) lands.
    /// </summary>
    public void ShopCoinAnimation(int buttonIdx) {
        int coinsForAnimations = 5;
        int coinForText = CoinManager.coins;
        if(buttonIdx == 0) {
            coinForText = coinForText - 50;
            coinsForAnimations = 5;
        }
        else if(buttonIdx == 1) {
            coinForText = coinForText - 1500;
            coinsForAnimations = 8;
        }
        else if(buttonIdx == 2) {
            coinForText = coinForText - 10000;
            coinsForAnimations = 12;
        }
        else if(buttonIdx == 3) {
            coinForText = coinForText - 35000;
            coinsForAnimations = 16;
        }
        LeanTween.value(coinText.gameObject, coinForText, CoinManager.coins, coinsForAnimations * 0.1f + 0.2f)
            .setOnUpdate((float coins) => {
                coinText.text = ((int)coins).ToString("N0", nfi) + TextManager.coinTMP;
            });
        for(int i = 0; i < coinsForAnimations; i++) {
            // Coins are parented next to the shop window so they draw in the same canvas space as
            // the target.
            GameObject coin = Instantiate(coinForAnimationGO, shopWindow.parent);
            coin.transform.position = buttonAnimCoinPositions[buttonIdx].position;
            StartCoroutine(CoinAnimationEnumerator(buttonAnimCoinPositions[buttonIdx].transform.position, coinAnimationTargetPosition.gameObject, coin, i * 0.1f));
        }
        for(int i = 0; i < upgradeUIObjects.Length; i++) {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }
    }

    /// <summary>
    /// After its delay the coin moves linearly over 0.3 s, reading the target position every frame
    /// so it follows a moving target. Then it plays the coin sound and is destroyed.
    /// </summary>
    private IEnumerator CoinAnimationEnumerator(Vector3 startPosition, GameObject animTargetGO, GameObject coinToAnimateGO, float delay) {
        yield return new WaitForSeconds(delay);
        float t = 0.0f;
        while(t < 1.0f) {
            t += Time.deltaTime / 0.3f;
            coinToAnimateGO.transform.position = Vector3.Lerp(startPosition, animTargetGO.transform.position, t);
            yield return null;
        }
        musicController.PlayCoinSound();
        Destroy(coinToAnimateGO);
    }

    private void StopCoinTextAnimation() {
        if(LeanTween.isTweening(coinText.gameObject)) {
            LeanTween.cancel(coinText.gameObject);
        }
        coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;
    }

    /// <summary>
    /// Spawns 10 coins at the ad button, 0.05 s apart after the given delay; with delay 0.4 they
    /// leave between 0.4 and 0.85 s.
    /// </summary>
    public void AdCoinAnimation(float delay) {
        for(int i = 0; i < 10; i++) {
            GameObject coin = Instantiate(coinForAnimationGO, adButtonGO.transform.parent.parent);
            coin.transform.position = adButtonCoinPosition.position;
            StartCoroutine(AdCoinAnimationEnumerator(coin, i * 0.05f + delay));
        }
    }

    /// <summary>
    /// Each coin stays inactive until its delay passes, then flies for 0.2 s. Its straight path is
    /// bent on y by coinAnimCurve times -10 world units, and it plays the coin sound and is
    /// destroyed on arrival.
    /// </summary>
    private IEnumerator AdCoinAnimationEnumerator(GameObject coinToAnimateGO, float delay) {
        yield return new WaitForSeconds(delay);
        coinToAnimateGO.SetActive(true);

        Vector3 v3 = Vector3.zero;
        float t = 0.0f;

        while(t < 1.0f) {
            t += Time.deltaTime / 0.2f;
            v3.y = coinAnimCurve.Evaluate(t) * -10.0f;
            coinToAnimateGO.transform.position = Vector3.Lerp(adButtonCoinPosition.position, coinAnimationTargetPosition.transform.position, t);
            coinToAnimateGO.transform.position += v3;
            yield return null;
        }
        musicController.PlayCoinSound();
        Destroy(coinToAnimateGO);
    }
    #endregion

    /// <summary>
    /// Resets all eight upgrade levels of the current car to 0 and redraws the panels, price
    /// colours and car.
    /// </summary>
    public void DeleteUpgrades() {
        int[] upLvls = new int[8];
        GameData.SetUpgradeLevels(GameData.ActualCarIndex, upLvls);
        SetUpgradePanels();
        SetUpgradePriceColor();
        SetActualCar();
    }

    /// <summary>
    /// Sets the current car's eight upgrades to the fixed levels in this array, one per upgrade
    /// index, and redraws the panels, price colours and car.
    /// </summary>
    public void UpgradeAll() {
        int[] upLvls = new int[] { 8, 3, 3, 10, 8, 3, 6, 6 };
        GameData.SetUpgradeLevels(GameData.ActualCarIndex, upLvls);
        SetUpgradePanels();
        SetUpgradePriceColor();
        SetActualCar();
    }
}
