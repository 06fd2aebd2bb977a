/// <summary>
/// Ids of the strings in Resources/localized_texts/text.xml that TextManager reads.
/// </summary>
public static class LString
{
    /// <summary>
    /// Each value is its own name, spelled the same, so it is the id as written in text.xml.
    /// Renaming a constant alone keeps the old id, while changing a value needs the same change in
    /// the XML. As consts, these values are copied into the code that uses them when it is
    /// compiled.
    /// </summary>
    public const string PLAY = "PLAY";
    public const string MAP = "MAP";
    public const string STAGE = "STAGE";
    public const string SETTINGS = "SETTINGS";
    public const string QUIT = "QUIT";
    public const string AREYOUSURE = "AREYOUSURE";
    public const string GARAGE = "GARAGE";
    public const string RATEUS = "RATEUS";
    public const string LIKEIT = "LIKEIT";
    public const string GIVEUS5 = "GIVEUS5";
    public const string INTRO = "INTRO";
    public const string OUTRO = "OUTRO";
    public const string SKIP = "SKIP";
    public const string ENDGAME = "ENDGAME";
    public const string END = "END";
    public const string NEXTIN = "NEXTIN";
    public const string DAILYBONUSNOTIFICATION = "DAILYBONUSNOTIFICATION";
    public const string DONTMISSTHECHANCE = "DONTMISSTHECHANCE";
    public const string DAILYBONUS = "DAILYBONUS";
    public const string WALLETOFCOIN = "WALLETOFCOIN";
    public const string BAGOFCOIN = "BAGOFCOIN";
    public const string LOADOFCOIN = "LOADOFCOIN";
    public const string COINDOUBLER = "COINDOUBLER";
    public const string COINDOUBLERDESCRIPTION = "COINDOUBLERDESCRIPTION";
    public const string SHOP = "SHOP";
    public const string COLLECT = "COLLECT";
    public const string PURCHASED = "PURCHASED";
    /// <summary>
    /// The three turbo instruction ids are whole names, not a prefix plus a number, so a fourth
    /// step needs a new constant and a new XML entry.
    /// </summary>
    public const string TURBO_INSTR_1 = "TURBO_INSTR_1";
    public const string TURBO_INSTR_2 = "TURBO_INSTR_2";
    public const string TURBO_INSTR_3 = "TURBO_INSTR_3";
    public const string STAGE_COMPLETED = "STAGE_COMPLETED";
    /// <summary>
    /// RESULT_1 to RESULT_4 and FAIL_1 to FAIL_3 are likewise separate fixed ids; any code that
    /// picks one by number must stay within these ranges.
    /// </summary>
    public const string RESULT_1 = "RESULT_1";
    public const string RESULT_2 = "RESULT_2";
    public const string RESULT_3 = "RESULT_3";
    public const string RESULT_4 = "RESULT_4";
    public const string VIEWADTORECEIVEREWARD = "VIEWADTORECEIVEREWARD";
    public const string PAUSE = "PAUSE";
    public const string RESTART = "RESTART";
    public const string RESUME = "RESUME";
    public const string FAIL_1 = "FAIL_1";
    public const string FAIL_2 = "FAIL_2";
    public const string FAIL_3 = "FAIL_3";
}
