/*
 * Holds every menu and game string as static fields, filled in upper case from
 * LocalizationManager. InitLanguage picks the language from the saved "languageIdx" preference, or
 * from the device language when none is saved, and then loads all strings. ChangeLanguage reloads
 * the strings for an index into the same six-name list. languageIdx is saved only by
 * SaveLanguageIdx. Labels copy these fields, so they must copy them again after a reload.
 */
using UnityEngine;

public class TextManager : MonoBehaviour
{
    /// <summary>
    /// Eight upgrade names and descriptions, read from ids "UPG_0" to "UPG_7" and "UPG_0_DESC" to
    /// "UPG_7_DESC".
    /// </summary>
    public static string[] upgradeNameTexts = new string[8];
    public static string[] upgradeInfoTexts = new string[8];

    public static int languageIdx = 0;
    /// <summary>
    /// Appended to prices so TextMeshPro draws the first sprite of its sprite asset after a space.
    /// </summary>
    public static string coinTMP = " <sprite=0>";

    /// <summary>
    /// The order gives each index its meaning, from 0 English to 5 Portuguese, matching
    /// GetLanguageIndex. Each name is a key that LocalizationManager maps to a code.
    /// </summary>
    private static string[] languages = { "English", "German", "Spanish", "French", "Italian", "Portuguese" };


    public static string playText;
    public static string mapText;
    public static string stageText;
    public static string maxText;
    public static string settingsText;
    public static string quitText;
    public static string quitQuestionText;
    public static string yesText;
    public static string noText;
    public static string garageText;
    public static string rateUsText;
    public static string likeItText;
    public static string giveUs5Text;
    public static string introText;
    public static string outroText;
    public static string skipText;
    public static string endGameText;
    public static string endText;
    public static string nextinText;
    public static string dailyBonusNotificationText;
    public static string dontMissTheChanceText;
    public static string dailyBonusText;
    public static string walletOfCoinText;
    public static string bagOfCoinText;
    public static string loadOfCoinText;
    public static string coinDoublerText;
    public static string coinDoublerDescriptionText;
    public static string shopText;
    public static string collectText;
    public static string purchasedText;
    public static string turboWindow1Text;
    public static string turboWindow2Text;
    public static string turboWindow3Text;
    public static string stageCompletedText;
    public static string distanceText;
    public static string zombiesHitsText;
    public static string averageSpeedText;
    public static string totalCoinsText;
    public static string adText;
    public static string pauseText;
    public static string restartText;
    public static string resumeText;
    public static string outOfFuelText;
    public static string outOfTurboText;
    public static string tooSlowText;

    public static void InitLanguage()
    {
        if (PlayerPrefs.HasKey("languageIdx"))
        {
            // The saved index must lie between 0 and 5, the bounds of languages.
            languageIdx = PlayerPrefs.GetInt("languageIdx");
            LocalizationManager.Instance.init(languages[languageIdx]);
        }
        else
        {
            // The device language name, such as "French", sets both the loaded strings and index
            // 3. Any name not in the list gives English strings and index 0.
            LocalizationManager.Instance.init(LocalizationManager.GetApplicationSystemLanguage().ToString());
            languageIdx = GetLanguageIndex(LocalizationManager.GetApplicationSystemLanguage().ToString());
        }
        LoadTexts();
    }

    private static int GetLanguageIndex(string language)
    {
        // Unmatched names, including "English" and "Unknown", fall through to 0.
        int languageIdx = 0;
        if (language == "German")
        {
            languageIdx = 1;
        }
        else if (language == "Spanish")
        {
            languageIdx = 2;
        }
        else if (language == "French")
        {
            languageIdx = 3;
        }
        else if (language == "Italian")
        {
            languageIdx = 4;
        }
        else if (language == "Portuguese")
        {
            languageIdx = 5;
        }
        return languageIdx;
    }

    public static void SaveLanguageIdx()
    {
        PlayerPrefs.SetInt("languageIdx", languageIdx);
    }

    private static string GetText(string id)
    {
        // Every looked-up string is upper-cased, and a missing id stays an empty string.
        return LocalizationManager.Instance.GetText(id).ToUpper();
    }

    public static void ChangeLanguage(int languageId)
    {
        // Only the strings change here; languageIdx and the saved preference keep their values.
        LocalizationManager.Instance.init(languages[languageId]);
        LoadTexts();
    }

    private static void LoadTexts()
    {
        playText = GetText(LString.PLAY);
        mapText = GetText(LString.MAP);
        stageText = GetText(LString.STAGE);
        // MAX, YES and NO are fixed English text and are not looked up.
        maxText = "MAX";
        settingsText = GetText(LString.SETTINGS);
        quitText = GetText(LString.QUIT);
        quitQuestionText = GetText(LString.AREYOUSURE);
        yesText = "YES";
        noText = "NO";
        garageText = GetText(LString.GARAGE);
        // Both upgrade arrays have length 8, so one loop fills both.
        for (int i = 0; i < upgradeInfoTexts.Length;i++)
        {
            upgradeNameTexts[i] = GetText("UPG_" + i);
            upgradeInfoTexts[i] = GetText("UPG_" + i + "_DESC");
        }
        
        rateUsText = GetText(LString.RATEUS);
        likeItText = GetText(LString.LIKEIT);
        giveUs5Text = GetText(LString.GIVEUS5);
        introText = GetText(LString.INTRO);
        outroText = GetText(LString.OUTRO);
        skipText = GetText(LString.SKIP);
        endGameText = GetText(LString.ENDGAME);
        endText = GetText(LString.END);
        nextinText = GetText(LString.NEXTIN); 
        dailyBonusNotificationText = GetText(LString.DAILYBONUSNOTIFICATION);
        dontMissTheChanceText = GetText(LString.DONTMISSTHECHANCE);
        dailyBonusText = GetText(LString.DAILYBONUS);
        walletOfCoinText = GetText(LString.WALLETOFCOIN);
        bagOfCoinText = GetText(LString.BAGOFCOIN);
        loadOfCoinText = GetText(LString.LOADOFCOIN); 
        coinDoublerText = GetText(LString.COINDOUBLER);
        coinDoublerDescriptionText = GetText(LString.COINDOUBLERDESCRIPTION);
        shopText = GetText(LString.SHOP);
        collectText = GetText(LString.COLLECT);
        purchasedText = GetText(LString.PURCHASED);
        turboWindow1Text = GetText(LString.TURBO_INSTR_1);
        turboWindow2Text = GetText(LString.TURBO_INSTR_2);
        turboWindow3Text = GetText(LString.TURBO_INSTR_3);
        stageCompletedText = GetText(LString.STAGE_COMPLETED);
        distanceText = GetText(LString.RESULT_1);
        zombiesHitsText = GetText(LString.RESULT_2);
        averageSpeedText = GetText(LString.RESULT_3);
        totalCoinsText = GetText(LString.RESULT_4);
        adText = GetText(LString.VIEWADTORECEIVEREWARD);
        pauseText = GetText(LString.PAUSE);
        restartText = GetText(LString.RESTART);
        resumeText = GetText(LString.RESUME);
        outOfFuelText = GetText(LString.FAIL_1);
        outOfTurboText = GetText(LString.FAIL_2);
        tooSlowText = GetText(LString.FAIL_3);
    }
}
