/*
 * Runs the shop screen: a daily bonus with a 24-hour cooldown, coin pack labels, and the cash
 * doubler button. The last claim time is kept in the PlayerPrefs key "playDate", and its absence
 * means a claim is available. When a claim is pending, OnEnable and SetClaimButtonText start the
 * TimeText countdown, which re-enables the claim button once a day has passed. ClaimBonus stamps
 * the date, raises "bonusDays" and schedules a reminder notification. The Buy methods only forward
 * to UnityIAP.Instance, which credits coins and updates this script's labels.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Assets.SimpleAndroidNotifications;
using System.Globalization;

public class ShopController : MonoBehaviour {

    public MenuController menuController;

    //Window values
    [Space(10), Header("Window values"), Space(5)]
    public int dailyBonusCoins;
    public int smallPackCoins;
    public int mediumPackCoins;
    public int largePackCoins;

    //Button Texts
    [Space(10), Header("Button Texts"), Space(5)]
    public TextMeshProUGUI claimBtnText;
    public TextMeshProUGUI walletOfCashBtnText;
    public TextMeshProUGUI bagOfCashBtnText;
    public TextMeshProUGUI loadOfCashBtnText;
    public TextMeshProUGUI cashDoublerBtnText;

    //Window Texts
    [Space(10), Header("Window Texts"), Space(5)]
    public TextMeshProUGUI claimWindowText;
    public TextMeshProUGUI walletOfCashWindowText;
    public TextMeshProUGUI bagOfCashWindowText;
    public TextMeshProUGUI loadOfCashWindowText;

    //Notifacation Icons
    [Space(10), Header("Notifacation Icons"), Space(5)]
    public GameObject menuNotificationIcon;
    public GameObject shopNotificationIcon;

    //Buttons
    [Space(10), Header("Buttons"), Space(5)]
    public Button claimButton;
    public Button cashDoublerButton;

    //Others
    [Space(10), Header("Others"), Space(5)]
    public UnityIAP unityIAP;
    public Color purchasedColor;
    public Color buttonColor;
    public TextMeshProUGUI nextInText;

    /// <summary>
    /// Groups thousands with a space, e.g. 1500 with "N0" gives "1 500".
    /// </summary>
    NumberFormatInfo nfi = new NumberFormatInfo() { NumberGroupSeparator = " ", NumberDecimalSeparator = "." };

	/// <summary>
	/// After the first claim, the reward is bonusDays times 250, e.g. 3 gives 750; with no stored
	/// count it uses 500 and stores 2; before any claim the inspector value stays.
	/// </summary>
	void Start () {
        if (PlayerPrefs.HasKey("firstDailyBonusClaimed")){
            if (PlayerPrefs.HasKey("bonusDays")){
                dailyBonusCoins = PlayerPrefs.GetInt("bonusDays") * 250;
            }else{
                dailyBonusCoins = 500;
                PlayerPrefs.SetInt("bonusDays", 2);
            }
        }
        //Setting window texts, in init because we will change texts by user progress
        claimWindowText.text = "+ " + dailyBonusCoins.ToString("N0", nfi) + TextManager.coinTMP;
        walletOfCashWindowText.text = "+ " + smallPackCoins.ToString("N0", nfi) + TextManager.coinTMP;
        bagOfCashWindowText.text = "+ " + mediumPackCoins.ToString("N0", nfi) + TextManager.coinTMP;
        loadOfCashWindowText.text = "+ " + largePackCoins.ToString("N0", nfi) + TextManager.coinTMP;

        nextInText.text = TextManager.nextinText + ":";
	}

    /// <summary>
    /// Shows the ready state when nothing was ever claimed; otherwise the countdown decides when
    /// the button opens.
    /// </summary>
    void OnEnable() {

        //did the player play the game 24h ago?
        if (!PlayerPrefs.HasKey("playDate")) {
            menuNotificationIcon.SetActive(true);
            shopNotificationIcon.SetActive(true);

            claimButton.interactable = true;
            claimBtnText.text = TextManager.collectText;
            claimButton.interactable = true;

            nextInText.gameObject.SetActive(false);

        } else {
            nextInText.gameObject.SetActive(true);
            claimButton.interactable = false;
            StartCoroutine(TimeText());

        }

    }

    /// <summary>
    /// Stops the countdown so that re-enabling starts a single fresh one.
    /// </summary>
    void OnDisable() {
        StopAllCoroutines();
    }

    /// <summary>
    /// Reads the static flag set by UnityIAP; the unpurchased branch keeps the price label that
    /// UnityIAP wrote and only resets color and tilt.
    /// </summary>
    public void SetCashDoublerButton() {

        if (UnityIAP.cashDoublerPurchased) {
            cashDoublerButton.interactable = false;
            cashDoublerBtnText.text = TextManager.purchasedText;
            cashDoublerBtnText.color = purchasedColor;
            cashDoublerBtnText.transform.rotation = Quaternion.Euler(0, 0, 14);

        } else {
            cashDoublerButton.interactable = true;
            cashDoublerBtnText.color = buttonColor;
            cashDoublerBtnText.transform.rotation = Quaternion.Euler(0, 0, 0);
        }

    }

    /// <summary>
    /// Reads "playDate" in the same invariant format that ClaimBonus writes; if the key is missing,
    /// it stores now, so the wait is a full day.
    /// </summary>
    IEnumerator TimeText() {

        nextInText.gameObject.SetActive(true);
        claimButton.interactable = false;

        string stringPlayDate;
        if (!PlayerPrefs.HasKey("playDate")) {
            stringPlayDate = PlayerPrefs.GetString("playDate", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture));
            PlayerPrefs.SetString("playDate", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture));

        } else {
            stringPlayDate = PlayerPrefs.GetString("playDate");
        }

        System.DateTime oldDate = System.DateTime.ParseExact(stringPlayDate, "MM/dd/yy H:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        System.TimeSpan dateDifference = System.DateTime.Now.Subtract(oldDate);
        TimeSpan oneDay = new TimeSpan(1, 0, 0, 0);
        TimeSpan timeToReward = oneDay.Subtract(dateDifference);

        // Runs until the remaining time turns negative, at most about a second after 24 hours, and
        // re-reads the clock on each pass.
        while (timeToReward.TotalHours >= 0) {
            // Hours come from whole total minutes divided by 60, so there is no day part, e.g. a
            // claim at 10:00:00 checked at 13:30:15 shows 20:29:45.
            claimBtnText.text = ((int)timeToReward.TotalMinutes / 60).ToString("D2") + ":" + timeToReward.Minutes.ToString("D2")
                + ":" + timeToReward.Seconds.ToString("D2");

            dateDifference = System.DateTime.Now.Subtract(oldDate);
            timeToReward = oneDay.Subtract(dateDifference);

            yield return new WaitForSeconds(1f);
        }

        //Set free reward notification
        menuNotificationIcon.SetActive(true);
        shopNotificationIcon.SetActive(true);

        nextInText.gameObject.SetActive(false);
        claimBtnText.text = TextManager.collectText;
        claimButton.interactable = true;
    }

    /// <summary>
    /// Same choice as OnEnable, for callers outside the enable cycle.
    /// </summary>
    public void SetClaimButtonText() {

        if (!PlayerPrefs.HasKey("playDate")) {
            menuNotificationIcon.SetActive(true);
            shopNotificationIcon.SetActive(true);

            claimButton.interactable = true;
            claimBtnText.text = TextManager.collectText;
            claimButton.interactable = true;

            nextInText.gameObject.SetActive(false);

        } else {
            nextInText.gameObject.SetActive(true);
            claimButton.interactable = false;
            StartCoroutine(TimeText());
        }

    }

    public void ClaimBonus() {

        //add bonus
        CoinManager.coins += dailyBonusCoins;
        // Index 0 is the daily bonus; UnityIAP uses 1 to 3 for the packs.
        menuController.ShopCoinAnimation(0);

        claimButton.interactable = false;

        // Stamped before TimeText starts, so the countdown reads this claim's time.
        PlayerPrefs.SetString("playDate", DateTime.Now.ToString("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture));

        //reward notification
        menuNotificationIcon.SetActive(false);
        shopNotificationIcon.SetActive(false);
        SetRewardNotification();

        nextInText.gameObject.SetActive(true);
        StartCoroutine(TimeText());


        // A missing count becomes 1 after the increment.
        int bonusDay = 0;
        if (PlayerPrefs.HasKey("bonusDays"))
            bonusDay = PlayerPrefs.GetInt("bonusDays");

        bonusDay++;
        PlayerPrefs.SetInt("bonusDays", bonusDay);

        // The first claim sets the next reward to 250, which matches what Start computes after a
        // restart with bonusDays 1; later claims use the new count, e.g. 3 gives 750.
        if (!PlayerPrefs.HasKey("firstDailyBonusClaimed")) {
            dailyBonusCoins = 250;
            claimWindowText.text = "+ " + dailyBonusCoins.ToString("N0", nfi) + TextManager.coinTMP;
            PlayerPrefsX.SetBool("firstDailyBonusClaimed", true);
        } else {
            dailyBonusCoins = bonusDay * 250;
            claimWindowText.text = "+ " + dailyBonusCoins.ToString("N0", nfi) + TextManager.coinTMP;
        }
    }

    //IAPs
    public void BuyWalletOfCash() {
        UnityIAP.Instance.BuySmallPack();
    }

    public void BuyBagOfCash() {
        UnityIAP.Instance.BuyMediumPack();
    }

    public void BuyLoadOfCash() {
        UnityIAP.Instance.BuyLargePack();
    }

    public void BuyCashDoubler() {
        UnityIAP.Instance.BuyCashDoubler();
    }

    /// <summary>
    /// Cancels id 1 before scheduling, so only one reminder is pending; its 24-hour delay matches
    /// the claim cooldown.
    /// </summary>
    void SetRewardNotification() {

        NotificationManager.Cancel(1);

        var notificationParams = new NotificationParams {
            Id = 1,
            Delay = TimeSpan.FromHours(24f),
            Title = TextManager.dailyBonusNotificationText.ToLowerInvariant(),
            Message = TextManager.dontMissTheChanceText.ToLowerInvariant(),
            Ticker = string.Empty,
            Sound = false,
            Vibrate = true,
            Light = true,
            SmallIcon = NotificationIcon.Bell,
            SmallIconColor = new Color(0, 0.5f, 0.5f),
            LargeIcon = "app_icon"
        };

        NotificationManager.SendCustom(notificationParams);

    }
}
