/*
 * Runs one upgrade button in the garage. It draws the level bars and price of upgrade upgradeIndex
 * for the current car and toggles a selected background when clicked. Clicks are passed on to
 * MenuController, which also decides whether they are accepted. The price's alpha follows whether
 * the player's coins cover the cost.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Globalization;

public class UpgradeUIObject : MonoBehaviour
{
    [Space(15)]
    [Header("Obj Elements")]
    [Space(5)]
    public int upgradeIndex;
    public Image[] upgradeBarImgs;
    public Image backgroundImg;
    public TextMeshProUGUI upgradePriceText;

    [Space(5)]
    public Sprite[] barSprites;
    public Sprite[] backgroundSprites;

    [Space(15)]
    [Header("Menu Controller")]
    [Space(5)]
    public MenuController menuController;

    private bool isActive;
    /// <summary>
    /// Groups thousands with a space, so 12500 becomes "12 500".
    /// </summary>
    private NumberFormatInfo nfi = new NumberFormatInfo() { NumberGroupSeparator = " ", NumberDecimalSeparator = "." };

    public void SetUpgradeUIObject()
    {
        //Set bar imgs
        int level = GameData.GetCarUpgradeLevel(GameData.ActualCarIndex, upgradeIndex);
        int maxLevel = GameData.GetMaxUpdateLevel(upgradeIndex);
        // Level 2 of 5 gives two bars with barSprites[0] and three with barSprites[1].
        // upgradeBarImgs needs at least maxLevel entries.
        for (int i = 0; i < maxLevel; i++)
        {
            if (i < level && level != 0)
            {
                upgradeBarImgs[i].sprite = barSprites[0];
            }
            else
            {
                upgradeBarImgs[i].sprite = barSprites[1];
            }
        }

        //Set upgrade price text
        if (!GameData.CanUpgradeCar(GameData.ActualCarIndex, upgradeIndex))
        {
            // A maxed upgrade shows MAX at half alpha instead of a price.
            upgradePriceText.text = TextManager.maxText;
            Color temp = upgradePriceText.color;
            temp.a = 0.5f;
            upgradePriceText.color = temp;
        }
        else {
            int price = GameData.GetUpgradePrice(GameData.ActualCarIndex, upgradeIndex);
            upgradePriceText.text = price.ToString("N0", nfi) + TextManager.coinTMP;
            SetUpgradePriceColor();
        }
    }

    public void SetUpgradePriceColor() {
        if (!GameData.CanUpgradeCar(GameData.ActualCarIndex, upgradeIndex))
        {
            Color temp = upgradePriceText.color;
            temp.a = 0.5f;
            upgradePriceText.color = temp;
            return;
        }
        int price = GameData.GetUpgradePrice(GameData.ActualCarIndex, upgradeIndex);
        // The price is dimmed to half alpha while it exceeds the coin count; coins equal to the
        // price are enough.
        if (price > CoinManager.coins)
        {
            Color temp = upgradePriceText.color;
            temp.a = 0.5f;
            upgradePriceText.color = temp;
        }
        else
        {
            Color temp = upgradePriceText.color;
            temp.a = 1f;
            upgradePriceText.color = temp;
        }
    }

    private void ChangeBackground()
    {
        if (isActive)
        {
            // backgroundSprites[0] marks the selected state.
            backgroundImg.sprite = backgroundSprites[0];
        }
        else
        {
            backgroundImg.sprite = backgroundSprites[1];
        }
    }

    public void DeactivateUpgrade() {
        if (!isActive)
        {
            return;
        }
        isActive = false;
        ChangeBackground();
    }

    public void OnClick()
    {
        // Clicks are ignored while the info window or the play button is tweening, while upgrade
        // clicks are locked, and during the tutorial for every upgrade except index 4.
        if (LeanTween.isTweening(menuController.upgradeInfoWindow) ||
            LeanTween.isTweening(menuController.playButton) ||
            (GameData.ShowTutorial && upgradeIndex != 4) || !menuController.canClickOnUpgrades)
        {
            return;
        }

        menuController.musicController.PlayClickSound();

        // The tutorial's upgrade click locks further upgrade clicks and hides the tutorial arrows.
        if (GameData.ShowTutorial && upgradeIndex == 4 && menuController.canClickOnUpgrades) {
            menuController.canClickOnUpgrades = false;
            menuController.upgradeTutorialArrowsParenth.SetActive(false);
        }

        // Each accepted click flips the selected state before the menu controller is told which
        // upgrade was pressed.
        isActive = !isActive;
        ChangeBackground();
        menuController.UpgradeUIObjPressed(upgradeIndex);
    }
}
