// Starts the game as the example does, through the same scenes and commands; one test at a time,
// since the engine's state is static.
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>A fresh start on a machine in the given language; past the intro and the
    /// tutorial unless it is a new game.</summary>
    public static void Start(bool newGame = false, string culture = "en-US")
    {
        Host.Reset();
        GameController.isLevelUp = false;
        CoinManager.coinDoubler = 1;
        UnityIAP.cashDoublerPurchased = false;
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        if (!newGame)
        {
            GameData.SetIntro(false);
            GameData.SetShowTutorial(false);
        }
        Commands.Start();
    }

    /// <summary>Runs the example's commands, one a line.</summary>
    public static string Run(string commands) =>
        string.Concat(commands.Split('\n').Select(line => Commands.Execute(line.Trim())));

    /// <summary>The text on the named object.</summary>
    public static string Text(string name) => Host.Objects<TMP_Text>().First(t => t.name == name).text;

    public static bool Active(string name) => Host.Objects<Transform>().First(t => t.name == name).gameObject.activeInHierarchy;
}
