/*
 * Drives the in-level HUD and its overlay windows from the car and level state held by
 * LevelController.Instance. Init computes the distance-bar geometry and the gauge angle units,
 * then enables the component so LateUpdate can redraw the distance bar and the dashboard hands
 * every frame. Pause, turbo-tutorial and result windows slide in and out with LeanTween behind one
 * shared fader image. SectionFinishedRC or GameLostRC prepares the result screen, fades in the
 * fader and chains into a staged counting animation that works out the coin rewards; the skip, ad
 * and garage handlers reuse the fields it fills. Pausing sets Time.timeScale to 0 and pauses
 * tweens, and the resume, garage and restart paths set it back to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;

public class LevelUIController : MonoBehaviour
{
    [Space(15), Header("Distance Bar"), Space(5)]
    public Image distanceBar;
    public RectTransform distanceBarActualDistanceMarker;
    public RectTransform bestDistanceMarker;
    /// <summary>
    /// One marker per section, placed at that section's cumulative end along the bar, so index i
    /// marks where section i finishes.
    /// </summary>
    public RectTransform[] distanceBarTents;

    [Space(15), Header("Dashboard"), Space(5)]
    public Transform fuelHand;
    public Transform speedHand;
    public Transform turboHand;
    public GameObject fuelIndicator;
    public GameObject turboIndicator;

    [Space(5)]
    public float[] fuelHandLeftRightAngle;
    public float[] speedHandLeftRightAngle;
    public float[] turboHandLeftRightAngle;
    /// <summary>
    /// Degrees of hand rotation per unit of fuel, turbo or scaled speed, set once in SetDashboard
    /// from the angle pairs and the car's maximums.
    /// </summary>
    private float fuelAngleUnit;
    private float turboAngleUnit;
    private float speedAngleUnit;

    [Space(15), Header("UI"), Space(5)]
    public GameObject bulletBar;
    public GameObject turboButton;
    public TextMeshProUGUI bulletCounterText;
    public RectTransform fader;

    /// <summary>
    /// Bar fill fraction at the start of the current section. Written by SetDistanceBar only for
    /// section ids 0 to 2.
    /// </summary>
    private float startFillAmount;
    /// <summary>
    /// Fraction of the whole bar that the current section covers. LateUpdate adds this amount of
    /// fill across the section's length.
    /// </summary>
    private float sectionLevelBarLengthRate;
    /// <summary>
    /// Length in meters of the current section. It is the divisor for every distance-to-fill
    /// conversion here and for the result screen's bar scale.
    /// </summary>
    private float sectionLength;
    /// <summary>
    /// Pixel width of the distance bar, read from its RectTransform in SetDistanceBar.
    /// </summary>
    private float distanceBarLength;

    [Space(15), Header("Result Screen"), Space(5)]
    public RectTransform resultScreenWindow;
    public GameObject resultScreenSkipGO;
    public Button resScrn_garageButton;
    public TextMeshProUGUI resScrn_garageButtonText;
    public TextMeshProUGUI resScrn_headerText;
    public Image resScrn_distanceBar;
    public RectTransform resScrn_bestDistanceMarker;
    public TextMeshProUGUI resScrn_distanceText, resScrn_distanceDiffText, resScrn_distanceCoinsText, resScrn_zombiesHitText,
    resScrn_zombiesHitDiffText, resScrn_zombiesHitCoinsText, resScrn_averageSpeedText, resScrn_averageSpeedDiffText, resScrn_averageSpeedCoinsText, resScrn_totalCoinsText;
    public GameObject resScrn_adGO;
    public Color neutralColor, negativeColor, positiveColor;

    [Space(15), Header("Unity ads"), Space(5)]
    public TextMeshProUGUI resScrn_adRewardText;
    public Button resScrn_adButton;
    public CanvasGroup resScrn_adButtonCG;
    public GameObject resScrn_adCoinAnimPos;
    public GameObject resScrn_totalCoinAnimPos;
    public Transform resScrn_coinAnimParent;
    public GameObject animationCoinGO;
    public UnityAds unityAds;
    public RectTransform adButtonGlareRT;

    public AnimationCurve coinAnimCurve;
    private Vector2 adBtnGlareStartPos;
    /// <summary>
    /// Set by SetResultAfterAd so that SkipResultScreenAnimation jumps to the doubled total instead
    /// of the first-pass values.
    /// </summary>
    private bool isAfterAd;

    /// <summary>
    /// Fill fraction of the result bar, i.e. distance over section length. It also serves as the
    /// length in seconds of every result-screen counting stage.
    /// </summary>
    private float distBarfillAmount;
    /// <summary>
    /// Coin values per row, computed in AnimateResultScreen. Skip writes them straight into the
    /// texts.
    /// </summary>
    private int distanceCoins, zombieCoins, averageSpeedCoins;
    public int totalCoins;
    private float distanceDiff, zombiesHitDiff, avgSpeedDiff;
    /// <summary>
    /// Stays false until AnimateResultScreen has computed the coin fields, so skipping during the
    /// slide-in does nothing.
    /// </summary>
    private bool canSkip;

    [Space(15), Header("Pause Window"), Space(5)]
    public RectTransform pauseWindow;
    public GameObject soundOffIcon;
    public GameObject musicOffIcon;
    public Image musicButtonBg;
    public Image soundButtonBg;
    public Sprite[] btnBgs;

    [Space(15), Header("Turbo Tutorial"), Space(5)]
    public RectTransform turboTutorialWindow;

    [Space(15), Header("Warning Texts"), Space(5)]
    public TextMeshProUGUI[] warningTexts;

    /// <summary>
    /// A set flag stops the same warning from being queued again until its fade-out completes, or,
    /// for the too-slow warning, until HideTooSlowText.
    /// </summary>
    private bool isFuelWarningOnScreen, isTurboWarningOnScreen, isSlowSpeedWarningOnScreen;
    /// <summary>
    /// Slot index in warningTexts last used for the too-slow warning, so HideTooSlowText can find
    /// it.
    /// </summary>
    private int tooSlowTextId;

    /// <summary>
    /// Only a positive difference gets "+". A negative value already prints its own minus sign when
    /// cast to int.
    /// </summary>
    string distDiffPrefix = string.Empty, zombiesHitPrefix = string.Empty, avgSpeedPrefix = string.Empty;

    void LateUpdate()
    {
        // Update distance bar
        float difDist = Mathf.Clamp(LevelController.Instance.carController.transform.position.x - LevelController.Instance.startPosition.position.x, 0, sectionLength);
        // The car's offset from the start is clamped to [0, sectionLength], so the bar never runs
        // past the current section's span. Example: section 1200 m, car 600 m in, rate 0.4, start
        // fill 0.333 gives 0.333 + 0.5 × 0.4 = 0.533.
        float sectionDist = difDist / sectionLength * sectionLevelBarLengthRate;
        float barFillAmount = Mathf.Clamp01(startFillAmount + sectionDist);

        distanceBar.fillAmount = barFillAmount;
        // The marker rides the bar's fill edge: fill × bar width in pixels.
        distanceBarActualDistanceMarker.anchoredPosition = new Vector2(distanceBar.fillAmount * distanceBarLength, 0);

        // Update fuel 
        float fuelAmount = Mathf.Clamp(fuelHandLeftRightAngle[0] - fuelAngleUnit * LevelController.Instance.carController.fuelAmount, fuelHandLeftRightAngle[1], fuelHandLeftRightAngle[0]);
        // The hand angle is [0] minus degrees-per-unit times the current fuel, clamped into [[1],
        // [0]]. Example: angles 90 and -90 with maxFuel 100 give a unit of 1.8°, so 25 fuel puts
        // the hand at 90 − 45 = 45°.
        fuelHand.rotation = Quaternion.Euler(0, 0, fuelAmount);

        // Update speed
        float speed = Mathf.Clamp(speedHandLeftRightAngle[0] - speedAngleUnit * (LevelController.Instance.carController._rigidbody2D.velocity.magnitude * 2.2f), speedHandLeftRightAngle[1], speedHandLeftRightAngle[0]);
        // Speed is the rigidbody velocity magnitude scaled by 2.2, the same factor the result
        // screen applies for its km/h figures. With angles 90 and -90 the unit is 1.5° per scaled
        // unit, so a magnitude of 20 reads 44 and the hand sits at 90 − 66 = 24°.
        speedHand.rotation = Quaternion.Euler(0, 0, speed);

        // Update turbo
        if (LevelController.Instance.carController.turbo.activeInHierarchy)
        {
            // The turbo hand is only driven while the car's turbo object is active. Otherwise it
            // stays where SetDashboard parked it at [0].
            float turboAmount = Mathf.Clamp(turboHandLeftRightAngle[0] - turboAngleUnit * LevelController.Instance.carController.turboAmount, turboHandLeftRightAngle[1], turboHandLeftRightAngle[0]);
            turboHand.rotation = Quaternion.Euler(0, 0, turboAmount);
        }
    }

    /// <summary>
    /// Unity calls this on both gaining and losing focus, so either change opens the pause menu
    /// unless the result screen is showing.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        // Pause when application focus changes
        if (!resultScreenWindow.gameObject.activeInHierarchy)
        {
            CallPauseMenu();
        }
    }

    /// <summary>
    /// The component is enabled only at the end. This ensures LateUpdate never runs with
    /// sectionLength or the angle units still unset, because it divides by sectionLength.
    /// </summary>
    public void Init()
    {
        // These read LevelController.Instance.carController and GameData, so the car and level ids
        // must already be in place when Init is called.
        SetDistanceBar();
        SetDashboard();
        SetPauseWindow();

        // Turbo button logic
        if (LevelController.Instance.carController.turbo.activeInHierarchy)
            turboButton.SetActive(true);
        else
            turboButton.SetActive(false);

        // Bullet counter logic
        if (LevelController.Instance.carController.gun.gameObject.activeInHierarchy)
        {
            bulletBar.SetActive(true);
            // Pushes the gun's starting bullet count through LevelController so the counter text
            // is correct from the first frame.
            LevelController.Instance.UpdateBulletCounter(LevelController.Instance.carController.gun.bullets);
        }
        else
            bulletBar.SetActive(false);

        this.gameObject.SetActive(true);

        // Show turbo max tutorial if need
        bool showTurboTutorial = false;
        // A missing key leaves the flag false, so the tutorial shows only when some other code has
        // stored true under this key.
        if(PlayerPrefs.HasKey("showTurboTutorial"))
        {
            showTurboTutorial = PlayerPrefsX.GetBool("showTurboTutorial");
        }
        if(showTurboTutorial)
        {
            // With the tutorial, the fader darkens to 0.75 alpha after 1.5 s and stays up until
            // CloseTutorialWindow fades it out. The tutorial window slides to the centre at the
            // same moment.
            Color transformColor = fader.GetComponent<Image>().color;
            transformColor.a = 0.75f;
            FadeOutImage(fader, transformColor, 1.5f, () => { });

            turboTutorialWindow.gameObject.SetActive(true);
            LeanTween.move(turboTutorialWindow, Vector2.zero, 0.3f).setDelay(1.5f);

            // Cleared right away so the tutorial appears only once.
            PlayerPrefsX.SetBool("showTurboTutorial", false);
        }
        else
        {
            Color transformColor = fader.GetComponent<Image>().color;
            transformColor.a = 0.0f;
            // Without the tutorial, the fader clears to alpha 0 after 1.5 s and is then
            // deactivated so it no longer covers the HUD.
            FadeOutImage(fader, transformColor, 1.5f, () => { fader.gameObject.SetActive(false); });
        }

        this.enabled = true;
    }

    // Init the distance baar
    private void SetDistanceBar()
    {
        // GameData ids are 1-based, while the stage and section distance lookups here take 0-based
        // indices.
        int levelId = GameData.ActualLevelId - 1;
        int sectionId = GameData.ActualSectionId - 1;
        float stageDistance = GameData.GetStageDistance(levelId);
        distanceBarLength = distanceBar.GetComponent<RectTransform>().rect.width;
        // Pixels per meter for the whole stage. Example: a 600 px bar and a 3000 m stage give 0.2
        // px/m.
        float meterLength = distanceBarLength / stageDistance;

        distanceBar.fillAmount = 0;
        distanceBarActualDistanceMarker.anchoredPosition = Vector2.zero;

        // Drawing tent section
        for (int i = 0; i < distanceBarTents.Length; i++)
        {
            float position = 0;
            if (i == 0)
            {
                position = meterLength * GameData.GetSectionDistance(levelId, i);
            }
            else
            {
                // Tents are laid out cumulatively from the previous tent's position. Example:
                // sections of 1000, 1200 and 800 m at 0.2 px/m put tents at 200, 440 and 600 px.
                position = distanceBarTents[i - 1].anchoredPosition.x + meterLength * GameData.GetSectionDistance(levelId, i);
            }

            distanceBarTents[i].anchoredPosition = new Vector2(position, 0);
        }

        // Calculating for the actual section
        sectionLength = GameData.GetSectionDistance(levelId, sectionId);
        float distance = 0;
        // Only section ids 0 to 2 are handled. Each case takes the section's pixel span between
        // tents and the fill fraction at its start. Example: section id 1 with tents at 200 and
        // 440 on 600 px gives a span of 240 px and a start fill of 0.333.
        if (sectionId == 0)
        {
            distance = distanceBarTents[0].anchoredPosition.x;
            startFillAmount = 0;
        }
        else if (sectionId == 1)
        {
            distance = distanceBarTents[1].anchoredPosition.x - distanceBarTents[0].anchoredPosition.x;
            startFillAmount = distanceBarTents[0].anchoredPosition.x / distanceBarLength;
        }
        else if (sectionId == 2)
        {
            distance = distanceBarTents[2].anchoredPosition.x - distanceBarTents[1].anchoredPosition.x;
            startFillAmount = distanceBarTents[1].anchoredPosition.x / distanceBarLength;
        }
        distanceBar.fillAmount = startFillAmount;
        // The rate is the section span over the bar width (240 / 600 = 0.4). sectionMeterLength is
        // pixels per meter inside the section (240 / 1200 = 0.2).
        sectionLevelBarLengthRate = distance / distanceBarLength;
        float sectionMeterLength = distance / sectionLength;
        distanceBarActualDistanceMarker.anchoredPosition = new Vector2(distanceBar.fillAmount * distanceBarLength, 0);

        // Setting up best distance marker
        float bestDist = GameData.GetBestDistance(GameData.ActualLevelId, GameData.ActualSectionId);
        // The best-distance marker is offset from the section's start position by the stored best
        // distance in section pixels. Example: best 500 m at 0.2 px/m puts it 100 px past the
        // start marker.
        bestDistanceMarker.anchoredPosition = new Vector2(distanceBarActualDistanceMarker.anchoredPosition.x + bestDist * sectionMeterLength, 0);


        // Logs the world-space distance between the start and finish transforms.
        print("section length: " + (LevelController.Instance.finishPosition.position.x - LevelController.Instance.startPosition.position.x));
    }

    // Setting up fuel and speed indicator
    private void SetDashboard()
    {
        // Each sweep is the sum of the absolute end angles. Dividing a sweep by the car's maximum
        // gives degrees per unit, so a full tank or full turbo lands exactly on angle [1].
        float fuelAng = Mathf.Abs(fuelHandLeftRightAngle[0]) + Mathf.Abs(fuelHandLeftRightAngle[1]);
        float turboAng = Mathf.Abs(turboHandLeftRightAngle[0]) + Mathf.Abs(turboHandLeftRightAngle[1]);
        float speedAng = Mathf.Abs(speedHandLeftRightAngle[0]) + Mathf.Abs(speedHandLeftRightAngle[1]);

        fuelAngleUnit = fuelAng / LevelController.Instance.carController.maxFuelAmount;
        turboAngleUnit = turboAng / LevelController.Instance.carController.maxTurboAmount;
        // The speed gauge's full sweep covers 120 scaled speed units. Afterwards the hands are
        // parked: turbo at full ([1]) when fitted, else at empty ([0]); speed at zero ([0]); fuel
        // at full ([1]).
        speedAngleUnit = speedAng / 120;

        // Set turbo hand position
        if (LevelController.Instance.carController.turbo.activeInHierarchy)
            turboHand.rotation = Quaternion.Euler(0, 0, turboHandLeftRightAngle[1]);
        else
            turboHand.rotation = Quaternion.Euler(0, 0, turboHandLeftRightAngle[0]);

        // Set speed hand position
        speedHand.rotation = Quaternion.Euler(0, 0, speedHandLeftRightAngle[0]);

        // Set fuel hand position
        fuelHand.rotation = Quaternion.Euler(0, 0, fuelHandLeftRightAngle[1]);
    }

    /// <summary>
    /// btnBgs[0] is the background for an enabled setting and btnBgs[1] the one for a disabled
    /// setting, in both toggles.
    /// </summary>
    private void SetPauseWindow()
    {
        musicOffIcon.SetActive(!GameData.IsMusicEnabled);
        soundOffIcon.SetActive(!GameData.IsSoundsEnabled);

        if (GameData.IsMusicEnabled)
            musicButtonBg.sprite = btnBgs[0];
        else
            musicButtonBg.sprite = btnBgs[1];

        if (GameData.IsSoundsEnabled)
            soundButtonBg.sprite = btnBgs[0];
        else
            soundButtonBg.sprite = btnBgs[1];
    }

    /// <summary>
    /// The current state is read before toggling: enabled means the music is stopped, disabled
    /// means it is started. The stored setting is then flipped, and the sprite and icon are set
    /// from the new value.
    /// </summary>
    public void MusicButtonPressed()
    {
        if (GameData.IsMusicEnabled)
        {
            musicButtonBg.sprite = btnBgs[0];
            LevelController.Instance.levelMusicController.StopBackgroundMusic();
        }
        else
        {
            musicButtonBg.sprite = btnBgs[1];
            LevelController.Instance.levelMusicController.PlayBackgroundMusic();
        }

        GameData.EnableMusic(!GameData.IsMusicEnabled);
        LevelController.Instance.levelMusicController.PlayClickSound();

        if (GameData.IsMusicEnabled)
            musicButtonBg.sprite = btnBgs[0];
        else
            musicButtonBg.sprite = btnBgs[1];

        musicOffIcon.SetActive(!GameData.IsMusicEnabled);
    }

    /// <summary>
    /// The setting is flipped first, and the sprite and off-icon are then set from the new value.
    /// </summary>
    public void SoundButtonPressed()
    {
        GameData.EnableSounds(!GameData.IsSoundsEnabled);
        LevelController.Instance.levelMusicController.PlayClickSound();

        if (GameData.IsSoundsEnabled)
            soundButtonBg.sprite = btnBgs[0];
        else
            soundButtonBg.sprite = btnBgs[1];

        soundOffIcon.SetActive(!GameData.IsSoundsEnabled);
    }

    public void UpdateBulletCounterText(int bullets)
    {
        bulletCounterText.text = bullets.ToString();
    }

    #region Dashboard buttons

    /// <summary>
    /// Each dashboard button handler only forwards to the car controller of the same name.
    /// </summary>
    public void GasDown()
    {
        LevelController.Instance.carController.GasDown();
    }

    public void GasUp()
    {
        LevelController.Instance.carController.GasUp();
    }

    public void TurboDown()
    {
        LevelController.Instance.carController.TurboDown();
    }

    public void TurboUp()
    {
        LevelController.Instance.carController.TurboUp();
    }

    public void TurnLeft()
    {
        LevelController.Instance.carController.TurnLeft();
  }

    public void TurnRight()
    {
        LevelController.Instance.carController.TurnRight();
    }

    public void TurnUp()
    {
        LevelController.Instance.carController.TurnUp();
    }
    #endregion Dashboard buttons

    #region Result screen
    /// <summary>
    /// Skipping first makes the counts final. Both buttons are then dimmed and locked so they
    /// cannot be pressed again while the rewarded ad shows.
    /// </summary>
    public void OnAdsButtonClick()
    {
        LevelController.Instance.levelMusicController.PlayClickSound();
        SkipResultScreenAnimation();
        resScrn_garageButton.interactable = false;
        Color temp = resScrn_garageButtonText.color;
        temp.a = 0.5f;
        resScrn_garageButtonText.color = temp;
        // The ad button stays locked after this. Only the garage button is unlocked again, in
        // SetResultAfterAd.
        resScrn_adButton.interactable = false;
        resScrn_adButtonCG.alpha = 0.5f;
        unityAds.ShowRewardedAd();
    }

    /// <summary>
    /// Every 2 s, repeating forever, the glare slides to the mirror of its start position (−start)
    /// over 0.85 s and then snaps back. The start is captured here, so the glare must be at rest
    /// when this is called.
    /// </summary>
    public void StartAdBtnAnimation()
    {
        adButtonGlareRT.gameObject.SetActive(true);
        adBtnGlareStartPos = adButtonGlareRT.anchoredPosition;

        // The delayed call and the move are both tied to the glare's GameObject, which lets
        // LeanTween.cancel on that object in StopAdBtnAnimation stop the loop.
        LeanTween.delayedCall(adButtonGlareRT.gameObject, 2.0f, 
            () => 
            {
                LeanTween.move(adButtonGlareRT, -adBtnGlareStartPos, 0.85f).setOnComplete(
                    () => 
                    {
                        adButtonGlareRT.anchoredPosition = adBtnGlareStartPos;
                    });
            }).setRepeat(-1);
    }

    /// <summary>
    /// Cancels the loop, returns the glare to its captured start and hides it.
    /// </summary>
    public void StopAdBtnAnimation()
    {
        LeanTween.cancel(adButtonGlareRT.gameObject);
        adButtonGlareRT.anchoredPosition = adBtnGlareStartPos;
        adButtonGlareRT.gameObject.SetActive(false);
    }

    /// <summary>
    /// Doubles the on-screen total. Example: 150 coins counts the total from 150 to 300 and the ad
    /// reward from +150 to +0 over 1 s, both after a 0.5 s delay.
    /// </summary>
    public void SetResultAfterAd()
    {
        StopAdBtnAnimation();

        // Set before the tweens so a skip during this animation jumps to the doubled total.
        isAfterAd = true;
        resScrn_garageButton.interactable = true;
        Color temp = resScrn_garageButtonText.color;
        temp.a = 1f;
        resScrn_garageButtonText.color = temp;

        LeanTween.value(totalCoins, totalCoins * 2, 1.0f).setOnUpdate((float ttlCoins) =>
        {
            resScrn_totalCoinsText.text = (int)ttlCoins + TextManager.coinTMP;
        }).setDelay(0.5f);

        LeanTween.value(totalCoins, 0, 1.0f).setOnUpdate((float ttlCoins) =>
        {
            resScrn_adRewardText.text = "+" + (int)ttlCoins + TextManager.coinTMP;
        }).setDelay(0.5f);

        // 20 coins fly from the ad reward to the total, starting with the same 0.5 s delay as the
        // counters.
        AdCoinAnimation(0.5f, 20);
    }

    /// <summary>
    /// Fills the result fields first. Then, after 1 s, the fader darkens to 0.75 alpha over 0.4 s
    /// before the window slides in.
    /// </summary>
    public void SectionFinishedRC()
    {
        SetResultScreen();

        resScrn_headerText.text = TextManager.stageCompletedText;

        Color transformColor = fader.GetComponent<Image>().color;
        transformColor.a = 0.75f;
        FadeInImage(fader, transformColor, 1.0f, () => { ResultScreenIn(); });
    }

    public void GameLostRC()
    {
        SetResultScreen();

        // The header shows the stage text with the 1-based level and section, e.g. "3-2".
        resScrn_headerText.text = TextManager.stageText + " " + GameData.ActualLevelId + "-" + GameData.ActualSectionId;

        Color transformColor = fader.GetComponent<Image>().color;
        transformColor.a = 0.75f;
        FadeInImage(fader, transformColor, 1.0f, () => { ResultScreenIn(); });
    }

    /// <summary>
    /// The window moves to the centre over 0.35 s, and counting starts only once it arrives.
    /// </summary>
    private void ResultScreenIn()
    {
        resultScreenWindow.gameObject.SetActive(true);
        resultScreenSkipGO.SetActive(true);
        LeanTween.move(resultScreenWindow, Vector2.zero, 0.35f).setOnComplete(() => { AnimateResultScreen(); });
    }

    /// <summary>
    /// Resets every result text to zero and works out the diff signs and colors before the window
    /// is shown. AnimateResultScreen later counts up from these values.
    /// </summary>
    private void SetResultScreen()
    {
        float barLength = resScrn_distanceBar.GetComponent<RectTransform>().rect.width;
        // The result bar is scaled to the current section only. Example: 400 px for a 1000 m
        // section gives 0.4 px/m, so a best of 600 m puts the marker at 240 px.
        float meterUnit = barLength / sectionLength;

        float bestDistance = LevelController.bestDistance;
        Vector2 bestDistMarkerBgPos = new Vector2(bestDistance * meterUnit, 0);

        resScrn_bestDistanceMarker.anchoredPosition = bestDistMarkerBgPos;

        resScrn_distanceBar.fillAmount = 0;
        resScrn_distanceText.text = "0 m";
        resScrn_distanceCoinsText.text = "0" + TextManager.coinTMP;
        resScrn_zombiesHitText.text = "0";
        resScrn_zombiesHitCoinsText.text = "0" + TextManager.coinTMP;
        resScrn_averageSpeedText.text = " km/h";
        resScrn_averageSpeedCoinsText.text = "0" + TextManager.coinTMP;
        resScrn_totalCoinsText.text = "0" + TextManager.coinTMP;
        resScrn_adRewardText.text = "0" + TextManager.coinTMP;

        // The differences are taken here from LevelController's raw values, before
        // AnimateResultScreen converts averageSpeed; the speed's is converted to km/h as its row is.
        distanceDiff = LevelController.distance - LevelController.bestDistance;
        zombiesHitDiff = LevelController.zombiesHit - LevelController.mostZombiesHit;
        // Zero differences keep the neutral color and an empty prefix.
        avgSpeedDiff = (LevelController.averageSpeed - LevelController.bestAverageSpeed) * 2.2f;

        if (distanceDiff < 0)
        {
            resScrn_distanceDiffText.color = negativeColor;
        }
        else if (distanceDiff > 0)
        {
            resScrn_distanceDiffText.color = positiveColor;
            distDiffPrefix = "+";
        }
        else // 0
        {
            resScrn_distanceDiffText.color = neutralColor;
        }

        if (zombiesHitDiff < 0)
        {
            resScrn_zombiesHitDiffText.color = negativeColor;
        }
        else if (zombiesHitDiff > 0)
        {
            resScrn_zombiesHitDiffText.color = positiveColor;
            zombiesHitPrefix = "+";
        }
        else // 0
        {
            resScrn_zombiesHitDiffText.color = neutralColor;
        }

        if (avgSpeedDiff < 0)
        {
            resScrn_averageSpeedDiffText.color = negativeColor;
        }
        else if (avgSpeedDiff > 0)
        {
            resScrn_averageSpeedDiffText.color = positiveColor;
            avgSpeedPrefix = "+";
        }
        else // 0
        {
            resScrn_averageSpeedDiffText.color = neutralColor;
        }

        // The ad block is hidden when no ad is ready at this point.
        if (!UnityAds.IsAdReady())
        {
            resScrn_adGO.SetActive(false);
        }
    }

    private void AnimateResultScreen()
    {
        float barLength = resScrn_distanceBar.GetComponent<RectTransform>().rect.width;
        float meterUnit = barLength / sectionLength;
        // meterUnit cancels out, so the fill is distance / sectionLength. Example: 600 m of 1000 m
        // gives 0.6, which is also each stage's duration in seconds.
        distBarfillAmount = LevelController.distance * meterUnit / barLength;

        float delay = 0.0f;
        // The stages run one after another. With a fill of 0.6: bar 0–0.6 s, distance row 0.6–1.2
        // s, zombies row 1.2–1.8 s, speed row 1.8–2.4 s, total 2.4–3.3 s (1.5× longer). A distance
        // of 0 gives zero-length stages that all finish at once.
        LeanTween.value(0, distBarfillAmount, distBarfillAmount).setOnUpdate((float fill) =>
        {
            resScrn_distanceBar.fillAmount = fill;
        });

        delay += distBarfillAmount;

        LeanTween.value(0, LevelController.distance, distBarfillAmount).setOnUpdate((float distance) =>
        {
            resScrn_distanceText.text = (int)distance + " m";
        }).setDelay(delay);

        LeanTween.value(0, distanceDiff, distBarfillAmount).setOnUpdate((float distDiff) =>
        {
            resScrn_distanceDiffText.text = distDiffPrefix + (int)distDiff + " m";
        }).setDelay(delay);

        // Distance coins are distance × per-meter unit × doubler × the car's bonus coefficient,
        // truncated to int.
        distanceCoins = (int)(LevelController.distance * CoinManager.distanceCoinUnit * CoinManager.coinDoubler *
            CoinManager.carCoinsCoef[LevelController.carIndexForBonus]);

        LeanTween.value(0, distanceCoins, distBarfillAmount).setOnUpdate((float coins) =>
        {
            resScrn_distanceCoinsText.text = (int)coins + TextManager.coinTMP;
            // Runs every frame of the count, so the coin sound plays on any frame whose shown
            // value is a multiple of 8, including 0 at the start.
            if ((int)coins % 8 == 0)
                LevelController.Instance.levelMusicController.PlayCoinSound();
        }).setDelay(delay);

        delay += distBarfillAmount;

        LeanTween.value(0, LevelController.zombiesHit, distBarfillAmount).setOnUpdate((float hits) =>
        {
            resScrn_zombiesHitText.text = "" + (int)hits;
        }).setDelay(delay);

        LeanTween.value(0, zombiesHitDiff, distBarfillAmount).setOnUpdate((float zombiesDiff) =>
        {
            resScrn_zombiesHitDiffText.text = zombiesHitPrefix + (int)zombiesDiff;
        }).setDelay(delay);

        // Zombie coins come precomputed from LevelController and are only scaled by the doubler
        // and the car coefficient.
        zombieCoins = (int)(LevelController.zombieCoins * CoinManager.coinDoubler * CoinManager.carCoinsCoef[LevelController.carIndexForBonus]);

        LeanTween.value(0, zombieCoins, distBarfillAmount).setOnUpdate((float coins) =>
        {
            resScrn_zombiesHitCoinsText.text = (int)coins + TextManager.coinTMP;
            if ((int)coins % 4 == 0)
                LevelController.Instance.levelMusicController.PlayCoinSound();
        }).setDelay(delay);

        delay += distBarfillAmount;

        // Scales the static average speed in place. From here on it holds the km/h figure, which
        // the speed coins and the skip path both read.
        LevelController.averageSpeed *= 2.2f;
        LeanTween.value(0, LevelController.averageSpeed, distBarfillAmount).setOnUpdate((float avgSpeed) =>
        {
            resScrn_averageSpeedText.text = (int)avgSpeed + " km/h";
        }).setDelay(delay);

        LeanTween.value(0, avgSpeedDiff, distBarfillAmount).setOnUpdate((float avgSpdDiff) =>
        {
            resScrn_averageSpeedDiffText.text = avgSpeedPrefix + (int)avgSpdDiff + " km/h";
        }).setDelay(delay);

        averageSpeedCoins = (int)(LevelController.averageSpeed * CoinManager.averageSpeedCoinUnit * CoinManager.coinDoubler *
            CoinManager.carCoinsCoef[LevelController.carIndexForBonus]);

        LeanTween.value(0, averageSpeedCoins, distBarfillAmount).setOnUpdate((float avgSpeedCoins) =>
        {
            resScrn_averageSpeedCoinsText.text = (int)avgSpeedCoins + TextManager.coinTMP;
            if ((int)avgSpeedCoins % 4 == 0)
                LevelController.Instance.levelMusicController.PlayCoinSound();
        }).setDelay(delay);

        delay += distBarfillAmount;

        // The total is stored under "menuAdReward" and credited through CoinManager at once,
        // before its count-up is shown. A later skip does not credit it again.
        totalCoins = distanceCoins + zombieCoins + averageSpeedCoins;
        PlayerPrefs.SetInt("menuAdReward", totalCoins);

        // The ad reward text counts up alongside the total. When the count finishes, the garage
        // and ad buttons are unlocked, the skip button hides and the glare loop starts.
        LeanTween.value(0, totalCoins, distBarfillAmount * 1.5f).setOnUpdate((float ttlCoins) =>
        {
            resScrn_totalCoinsText.text = (int)ttlCoins + TextManager.coinTMP;
            resScrn_adRewardText.text = "+" + (int)ttlCoins + TextManager.coinTMP;
            if ((int)ttlCoins % 4 == 0)
                LevelController.Instance.levelMusicController.PlayCoinSound();
        }).setOnComplete(() => 
        {
            Color temp = resScrn_garageButtonText.color;
            temp.a = 1f;
            resScrn_garageButtonText.color = temp;
            resScrn_garageButton.interactable = true;

            resultScreenSkipGO.SetActive(false);
            resScrn_adButtonCG.alpha = 1f;
            resScrn_adButton.interactable = true;
            StartAdBtnAnimation();
        }).setDelay(delay);

        CoinManager.AddCoins(totalCoins);

        // Set only after every value above is computed, so a skip from here on has final numbers
        // to write.
        canSkip = true;
    }

    // Result screen skip button function
    public void SkipResultScreenAnimation()
    {
        // Does nothing before AnimateResultScreen has run, including during the window's slide-in.
        if (!canSkip)
            return;

        resScrn_adButton.interactable = true;
        resScrn_adButtonCG.alpha = 1f;

        resScrn_garageButton.interactable = true;
        Color temp = resScrn_garageButtonText.color;
        temp.a = 1f;
        resScrn_garageButtonText.color = temp;

        // This cancels every tween, including the glare loop, which is why StartAdBtnAnimation is
        // called again at the end. A running glare is put back to its start first.
        if (LeanTween.isTweening(adButtonGlareRT.gameObject))
            StopAdBtnAnimation();
        LeanTween.cancelAll();

        // After the ad, only the totals change. Stopping the coroutines halts the flying coins,
        // and hiding their parent hides any coins already spawned.
        if (isAfterAd)
        {
            resScrn_totalCoinsText.text = (totalCoins * 2) + TextManager.coinTMP;
            resScrn_adRewardText.text = "+" + 0 + TextManager.coinTMP;
            StopAllCoroutines();
            resScrn_coinAnimParent.gameObject.SetActive(false);
        }
        else
        {
            // Without the ad, every row is written with the final values the tweens were heading
            // to.
            resScrn_distanceBar.fillAmount = distBarfillAmount;

            resScrn_distanceText.text = (int)LevelController.distance + " m";
            
            resScrn_distanceDiffText.text = distDiffPrefix + (int)distanceDiff + " m";

            resScrn_distanceCoinsText.text = distanceCoins + TextManager.coinTMP;

            resScrn_zombiesHitText.text = "" + LevelController.zombiesHit;
            resScrn_zombiesHitDiffText.text = zombiesHitPrefix + "" + zombiesHitDiff;
            resScrn_zombiesHitCoinsText.text = zombieCoins + TextManager.coinTMP;

            resScrn_averageSpeedText.text = (int)LevelController.averageSpeed + " km/h";
            resScrn_averageSpeedDiffText.text = avgSpeedPrefix + (int)avgSpeedDiff + " km/h";
            resScrn_averageSpeedCoinsText.text = averageSpeedCoins + TextManager.coinTMP;

            resScrn_totalCoinsText.text = totalCoins + TextManager.coinTMP;
            resScrn_adRewardText.text = "+" + totalCoins + TextManager.coinTMP;
        }

        // The skip button hides and the glare loop starts again, because cancelAll above removed
        // it.
        resultScreenSkipGO.SetActive(false);
        StartAdBtnAnimation();
    }

    /// <summary>
    /// The target is activated only when the tween starts, after the delay, so it stays hidden
    /// until then. The color change always lasts 0.4 s; the delay parameter only postpones the
    /// start.
    /// </summary>
    private void FadeInImage(RectTransform transformToFade, Color colorToFade, float delay, System.Action OnTweenEnd)
    {
        LeanTween.color(transformToFade, colorToFade, 0.4f).setOnStart(() =>
        {
            transformToFade.gameObject.SetActive(true);
        }).setOnComplete(OnTweenEnd).setDelay(delay);
    }

    /// <summary>
    /// Unlike FadeInImage, the target is activated at once, so it stays visible through the delay
    /// before fading.
    /// </summary>
    private void FadeOutImage(RectTransform transformToFade, Color colorToFade, float delay, System.Action OnTweenEnd)
    {
        transformToFade.gameObject.SetActive(true);
        LeanTween.color(transformToFade, colorToFade, 0.4f).setOnComplete(OnTweenEnd).setDelay(delay);
    }
    #endregion Result screen

    #region PAUSE MENU
    /// <summary>
    /// The click sound plays before tweens and time are frozen.
    /// </summary>
    public void CallPauseMenu()
    {
        LevelController.Instance.levelMusicController.PlayClickSound();
        // Existing tweens are paused and time is stopped. The pause window's own tweens are
        // started after pauseAll.
        LeanTween.pauseAll();
        Time.timeScale = 0;

        // Engine and turbo sounds are only stopped when sounds are on, matching ContinuePlay,
        // which only restarts them in that case.
        if (GameData.IsSoundsEnabled)
        {
            LevelController.Instance.carController.StopEngineSound();
            LevelController.Instance.carController.StopTurboSound();
        }
        PauseMenuIn();
    }

    private void PauseMenuIn()
    {
        Color transformColor = fader.GetComponent<Image>().color;
        transformColor.a = 0.75f;

        FadeInImage(fader, transformColor, 0, () => { });
        pauseWindow.gameObject.SetActive(true);
        // The window slides to the centre over 0.25 s after a 0.1 s delay while the fader darkens
        // to 0.75 alpha.
        LeanTween.move(pauseWindow, Vector2.zero, 0.25f).setDelay(0.1f);
    }

    /// <summary>
    /// The turbo sound resumes only if turbo was engaged when the game was paused.
    /// </summary>
    public void ContinuePlay()
    {
        LevelController.Instance.levelMusicController.PlayClickSound();

        if (GameData.IsSoundsEnabled)
        {
            LevelController.Instance.carController.PlayEngineSound();
            if (LevelController.Instance.carController.isTurboEnabled)
                LevelController.Instance.carController.PlayTurboSound();
        }
        PauseMenuOut();       
    }

    private void PauseMenuOut()
    {
        Color transformColor = fader.GetComponent<Image>().color;
        transformColor.a = 0;
        FadeOutImage(fader, transformColor, 0.1f, () => { fader.gameObject.SetActive(false); });
        // Tweens and time resume only once the window has slid off to y −1550, so play does not
        // restart under the closing menu.
        LeanTween.move(pauseWindow, new Vector2(0,-1550), 0.35f).setOnComplete(() => 
        {
            pauseWindow.gameObject.SetActive(false);
            LeanTween.resumeAll();
            Time.timeScale = 1;
        });
    }

    /// <summary>
    /// Both buttons are restored and the window slides out. Meanwhile the fader goes fully opaque
    /// after 0.25 s, and its completion loads the menu scene.
    /// </summary>
    public void BackToGarageFromResultScreen()
    {
        LevelController.Instance.levelMusicController.PlayClickSound();
        LevelController.Instance.levelMusicController.StopBackgroundMusic();

        resScrn_adButton.interactable = true;
        resScrn_adButtonCG.alpha = 1f;

        resScrn_garageButton.interactable = true;
        Color temp = resScrn_garageButtonText.color;
        temp.a = 1f;
        resScrn_garageButtonText.color = temp;

        LeanTween.move(resultScreenWindow, new Vector2(0, -1550), 0.35f).setOnComplete(() =>
        {
            resultScreenWindow.gameObject.SetActive(false);
            LeanTween.resumeAll();
            Time.timeScale = 1;
        }).setDelay(0);


        Color transformColor = fader.GetComponent<Image>().color;
        transformColor.a = 1f;
        FadeInImage(fader, transformColor, 0.25f, () => 
        {
            SceneController.LoadScene("menu", SceneController.LoadingScene.GameToMenu);
        });
    }

    /// <summary>
    /// Same exit as from the result screen, except that it starts from the pause window and also
    /// silences the car.
    /// </summary>
    public void BackToGarage()
    {
        LevelController.Instance.levelMusicController.PlayClickSound();
        LevelController.Instance.levelMusicController.StopBackgroundMusic();

        if (GameData.IsSoundsEnabled)
        {
            LevelController.Instance.carController.StopEngineSound();
            LevelController.Instance.carController.StopTurboSound();
        }

        // The slide-out resumes tweens and time, because the pause menu froze them.
        LeanTween.move(pauseWindow, new Vector2(0, -1550), 0.35f).setOnComplete(() => 
        {
            pauseWindow.gameObject.SetActive(false);
            LeanTween.resumeAll();
            Time.timeScale = 1;
        });

        Color transformColor = fader.GetComponent<Image>().color;
        transformColor.a = 1f;
        FadeInImage(fader, transformColor, 0.25f, () =>
        {
            SceneController.LoadScene("menu", SceneController.LoadingScene.GameToMenu);
        });
    }

    /// <summary>
    /// Cancelling all tweens first removes the frozen pause tweens, so only the exit tweens created
    /// below remain.
    /// </summary>
    public void RestartGame()
    {
        LeanTween.cancelAll();

        LevelController.Instance.levelMusicController.PlayClickSound();
        LevelController.Instance.levelMusicController.StopBackgroundMusic();

        if (GameData.IsSoundsEnabled)
        {
            LevelController.Instance.carController.StopEngineSound();
            LevelController.Instance.carController.StopTurboSound();
        }

        LeanTween.move(pauseWindow, new Vector2(0, -1550), 0.35f).setOnComplete(() =>
        {
            pauseWindow.gameObject.SetActive(false);
            Time.timeScale = 1;
        });

        Color transformColor = fader.GetComponent<Image>().color;
        transformColor.a = 1f;
        FadeInImage(fader, transformColor, 0.25f, () =>
        {
            // Reloads the current scene by its build index, which restarts the level from scratch.
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        });
    }
    #endregion PAUSE MENU

    /// <summary>
    /// The fader clears after 0.1 s while the tutorial slides off to y −1550 and is then
    /// deactivated.
    /// </summary>
    public void CloseTutorialWindow()
    {
        LevelController.Instance.levelMusicController.PlayClickSound();

        Color transformColor = fader.GetComponent<Image>().color;
        transformColor.a = 0;
        FadeOutImage(fader, transformColor, 0.1f, () => { fader.gameObject.SetActive(false); });
        LeanTween.move(turboTutorialWindow, new Vector2(0, -1550), 0.35f).setOnComplete(() =>
        {
            turboTutorialWindow.gameObject.SetActive(false);
        });
    }

    #region Warning text
    /// <summary>
    /// The ids passed to ShowWarningText are 1 for fuel, 2 for turbo and 3 for too slow.
    /// </summary>
    public void ShowNoFuelText()
    {
        if (isFuelWarningOnScreen)
            return;

        isFuelWarningOnScreen = true;
        ShowWarningText(1);
    }

    public void ShowNoTurboText()
    {
        if (isTurboWarningOnScreen)
            return;

        isTurboWarningOnScreen = true;
        ShowWarningText(2);
    }

    public void ShowTooSlowText()
    {
        if (isSlowSpeedWarningOnScreen)
            return;

        isSlowSpeedWarningOnScreen = true;
        ShowWarningText(3);
    }

    /// <summary>
    /// Clears the flag so the next ShowTooSlowText can show the warning again.
    /// </summary>
    public void HideTooSlowText()
    {
        isSlowSpeedWarningOnScreen = false;

        // Its fades are cancelled, so they cannot hide a later warning that reuses the slot.
        LeanTween.cancel(warningTexts[tooSlowTextId].gameObject);
        warningTexts[tooSlowTextId].gameObject.SetActive(false);
        Color textColor = warningTexts[tooSlowTextId].color;
        textColor.a = 0;
        warningTexts[tooSlowTextId].color = textColor;
    }

    /// <summary>
    /// Warnings are dropped once the game is over.
    /// </summary>
    private void ShowWarningText(int warningId)
    {
        if (LevelController.isGameover)
            return;

        // Uses the first inactive text slot. If every slot is busy, nothing is shown.
        for (int i = 0; i < warningTexts.Length; i++)
        {
            if (!warningTexts[i].gameObject.activeInHierarchy)
            {
                // Set text
                Color textColor = warningTexts[i].color;
                textColor.a = 0;

                // Only the too-slow warning records its slot, because HideTooSlowText has to reach
                // it before its timed fade ends.
                if (warningId == 1)
                    warningTexts[i].text = TextManager.outOfFuelText;
                else if (warningId == 2)
                    warningTexts[i].text = TextManager.outOfTurboText;
                else if (warningId == 3)
                {
                    warningTexts[i].text = TextManager.tooSlowText;
                    tooSlowTextId = i;
                }
                warningTexts[i].color = textColor;

                //fade text
                warningTexts[i].gameObject.SetActive(true);
                // Fades in over 0.2 s, holds for 2.5 s and fades out over 0.2 s. The closures
                // share i and textColor; the break below keeps i at the chosen slot.
                LeanTween.value(warningTexts[i].gameObject, 0, 1, 0.2f).setOnUpdate((float alpha) => 
                {
                    textColor.a = alpha;
                    warningTexts[i].color = textColor;
                }).setOnComplete(() => 
                {
                    // If the game ends during the fade-in, no fade-out is scheduled, so the text
                    // stays at full alpha and its flag stays set.
                    if (!LevelController.isGameover)
                    {
                        LeanTween.value(warningTexts[i].gameObject, 1, 0, 0.2f).setOnUpdate((float alpha) =>
                        {
                            textColor.a = alpha;
                            warningTexts[i].color = textColor;
                        }).setOnComplete(() =>
                        {
                            warningTexts[i].gameObject.SetActive(false);

                            if (warningId == 1)
                                isFuelWarningOnScreen = false;
                            else if (warningId == 2)
                                isTurboWarningOnScreen = false;
                            else if (warningId == 3)
                                isSlowSpeedWarningOnScreen = false;
                        }).setDelay(2.5f); // show time
                    }
                }); // fadein time

                // Stops the search so one warning takes only one slot and i keeps its value for
                // the closures.
                break;
            }
        }
    }
    #endregion Warning text

    /// <summary>
    /// Spawns the coins at the ad reward position, each starting 0.05 s after the previous one.
    /// Example: 20 coins with a 0.5 s delay start at 0.5, 0.55 … 1.45 s.
    /// </summary>
    private void AdCoinAnimation(float delay, int coins)
    {
        for (int i = 0; i < coins; i++)
        {
            GameObject coinToAnimateGO = Instantiate(animationCoinGO, resScrn_coinAnimParent);
            coinToAnimateGO.transform.position = resScrn_adCoinAnimPos.transform.position;
            // Each coin's motion runs in its own coroutine on this component, so StopAllCoroutines
            // in the skip path halts all of them.
            StartCoroutine(AdCoinAnimationEnumerator(coinToAnimateGO, (i * 0.05f) + delay));
        }
    }

    /// <summary>
    /// Moves one coin from the ad reward to the total over 0.2 s, dipping it along the curve, then
    /// plays a coin sound and destroys it.
    /// </summary>
    private System.Collections.IEnumerator AdCoinAnimationEnumerator(GameObject coinToAnimateGO, float delay)
    {
        // WaitForSeconds uses scaled time, so the staggered starts depend on Time.timeScale.
        yield return new WaitForSeconds(delay);
        coinToAnimateGO.SetActive(true);
        Vector3 v3 = Vector3.zero;
        float t = 0;

        while (t < 1)
        {
            // Progress advances by 1 / 0.2 s per second, so the trip takes about 0.2 s whatever
            // the frame rate.
            t += Time.deltaTime / 0.2f;
            // The curve value times −10 is added to y, pushing the coin down by up to 10 world
            // units along its path.
            v3.y = coinAnimCurve.Evaluate(t) * -10f;
            // The lerp reads both anchor positions every frame, so the path follows them if they
            // move. The lerp clamps t, so the last frame lands on the total.
            coinToAnimateGO.transform.position = Vector3.Lerp(resScrn_adCoinAnimPos.transform.position, resScrn_totalCoinAnimPos.transform.position, t);
            coinToAnimateGO.transform.position += v3;
            yield return null;
        }

        LevelController.Instance.levelMusicController.PlayCoinSound();
        // The coin is destroyed only after a full trip. Coins stopped midway by a skip stay under
        // the hidden parent.
        Destroy(coinToAnimateGO);
    }
}
