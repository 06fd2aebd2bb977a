/*
 * Copies the strings held in TextManager into the menu's TextMeshPro labels on Awake. SetTexts can
 * be called again after TextManager reloads the strings for another language. TextManager must
 * already be loaded when Awake runs, or the labels receive null. The stage label also shows the
 * current level and section from GameData, and the shop controller's claim button text is set
 * last.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MenuTextController : MonoBehaviour
{
    public TextMeshProUGUI playText;
    public TextMeshProUGUI mapText;
    public TextMeshProUGUI stageText;
    
    [Space(5)]
    public TextMeshProUGUI quitHeaderText;
    public TextMeshProUGUI quitQuestionText;
    public TextMeshProUGUI quitYesButtonText;
    public TextMeshProUGUI quitNoButtonText;

    [Space(5)]
    public TextMeshProUGUI settingsHeaderText;
    
    [Space(5)]
    public TextMeshProUGUI mapGarageText;
    
    [Space(5)]
    public TextMeshProUGUI rateUsHeaderText;
    public TextMeshProUGUI rateUsLikeItText;
    public TextMeshProUGUI rateUsGiveUs5Text;
    public TextMeshProUGUI rateUsButtonText;

    [Space(5)]
    public TextMeshProUGUI introText;
    public TextMeshProUGUI introSkipButtonText;

    public TextMeshProUGUI outroText;
    public TextMeshProUGUI outroSkipButtonText;

    [Space(5)]
    public TextMeshProUGUI endGameText;

    [Space(5)]
    public TextMeshProUGUI adText;
    
    [Space(5)]
    public TextMeshProUGUI shopWindow1HeaderText;
    public TextMeshProUGUI shopWindow2HeaderText;
    public TextMeshProUGUI shopWindow3HeaderText;
    public TextMeshProUGUI shopWindow4HeaderText;
    public TextMeshProUGUI shopWindow5HeaderText;
    public TextMeshProUGUI shopWindow5Text;
    public TextMeshProUGUI shopWindowHeaderText;
    public TextMeshProUGUI shopButtonText;
    public TextMeshProUGUI nextInText;
    
    public ShopController shopController;

    /// <summary>
    /// Awake runs before any Start method, so the labels are filled before other scripts start
    /// using the menu.
    /// </summary>
    void Awake()
    {
        SetTexts();
    }

    public void SetTexts()
    {
        playText.text = TextManager.playText;
        mapText.text = TextManager.mapText;
        // For example, a stage text of "STAGE" with level 2 and section 3 gives "STAGE 2-3".
        stageText.text = TextManager.stageText + " " + GameData.ActualLevelId + "-" + GameData.ActualSectionId;

        quitHeaderText.text = TextManager.quitText;
        quitQuestionText.text = TextManager.quitQuestionText;
        quitYesButtonText.text = TextManager.yesText;
        quitNoButtonText.text = TextManager.noText;

        settingsHeaderText.text = TextManager.settingsText;

        mapGarageText.text = TextManager.garageText;
        
        rateUsHeaderText.text = TextManager.rateUsText;
        rateUsLikeItText.text = TextManager.likeItText;
        rateUsGiveUs5Text.text = TextManager.giveUs5Text;
        // The rate-us header and its button share one string, as do the two skip buttons below.
        rateUsButtonText.text = TextManager.rateUsText;

        introText.text = TextManager.introText;
        introSkipButtonText.text = TextManager.skipText;

        outroText.text = TextManager.outroText;
        outroSkipButtonText.text = TextManager.skipText;

        endGameText.text = TextManager.endGameText;

        adText.text = TextManager.adText;
        
        // Shop windows 1 to 5 take the daily bonus, wallet, bag and load of coins, and coin
        // doubler headers. The doubler's description goes in shopWindow5Text.
        shopWindow1HeaderText.text = TextManager.dailyBonusText;
        shopWindow2HeaderText.text = TextManager.walletOfCoinText;
        shopWindow3HeaderText.text = TextManager.bagOfCoinText;
        shopWindow4HeaderText.text = TextManager.loadOfCoinText;
        shopWindow5HeaderText.text = TextManager.coinDoublerText;
        shopWindow5Text.text = TextManager.coinDoublerDescriptionText;
        shopWindowHeaderText.text = TextManager.shopText;
        shopButtonText.text = TextManager.shopText;
        nextInText.text = TextManager.nextinText;

        // The claim button label is left to the shop controller's own method, called in the same
        // pass.
        shopController.SetClaimButtonText();
    }
}
