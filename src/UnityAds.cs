/*
 * Shows the "rewardedVideo" placement and pays out on the result callback. inMenu chooses the
 * path: in the menu, the reward is the larger of CoinManager.menuAdReward and the saved
 * "menuAdReward", and the menu buttons are refreshed. On the level result screen, the level's
 * totalCoins is added once more. A skipped or failed ad gives nothing; the menu button is
 * refreshed, or the result-screen ad button is disabled.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class UnityAds : MonoBehaviour {

    private LevelController levelController;
    private MenuController menuController;

    /// <summary>
    /// Must be set before OnEnable, which only finds MenuController when it is true.
    /// </summary>
    public bool inMenu = false;

    public void OnEnable() {
        if (inMenu) {
            menuController = GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>();   
        }
    }

    /// <summary>
    /// Static, so callers can check readiness without an instance.
    /// </summary>
    public static bool IsAdReady() {

        if (Advertisement.IsReady("rewardedVideo")) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// When the ad is not ready, nothing is shown and HandleShowResult never runs, so no UI
    /// changes.
    /// </summary>
    public void ShowRewardedAd() {

        if (Advertisement.IsReady("rewardedVideo")) {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }

    }

    void HandleShowResult(ShowResult result) {
        switch (result) {

            //Watched and ad, give reward
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");

                //Menu reward
                if (inMenu) {

                    AnalyticsEvent.Custom("garage_ad", new Dictionary<string, object>{
                                    {"coinsBeforeAd", CoinManager.coins },
                                    {"levelnumber", GameData.ActualLevelId },
                                    {"sectionnumber", GameData.ActualSectionId },
                                               });

                    // Takes the larger value, e.g. a default of 100 and a saved 150 pay 150.
                    int reward = CoinManager.menuAdReward;
                    if (PlayerPrefs.HasKey("menuAdReward")) {
                        int saveAdReward = PlayerPrefs.GetInt("menuAdReward");
                        if (saveAdReward > reward)
                            reward = saveAdReward;
                    }

                    CoinManager.AddCoins(reward);

                    menuController.CoinTextAfterAdAnimation();
                    menuController.SetAdButton();
                }
                //end Menu reward


                //Level reward               
                else {

                    // Logs twice totalCoins, the amount after the payout below.
                    AnalyticsEvent.Custom("coinsAfterAd", new Dictionary<string, object>{
                                    {"coinsAfterAd", LevelController.Instance.levelUIController.totalCoins * 2 },
                                                });

                    // Adds totalCoins a second time; SetResultAfterAd then updates the result
                    // screen.
                    CoinManager.AddCoins(LevelController.Instance.levelUIController.totalCoins);
                    LevelController.Instance.levelUIController.SetResultAfterAd();
                }
                //end Level reward

                break;

            //Skipped the ad, no reward
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");

                //Menu UI
                if (inMenu) {

                    menuController.SetAdButton();
                }

                //Level results UI
                else {
                    // Disables the result-screen ad button, so the ad cannot be retried there.
                    LevelController.Instance.levelUIController.resScrn_adButton.interactable = false;
                }

                break;
            
            //Ad not loaded
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");

                //Menu UI
                if (inMenu) {

                    menuController.SetAdButton();
                }

                //Level results UI
                else {
                    LevelController.Instance.levelUIController.resScrn_adButton.interactable = false;
                }

                break;
        }
    }
}
