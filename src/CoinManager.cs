using UnityEngine;

/// <summary>
/// The player's coins, kept in PlayerPrefs, and the numbers that coin rewards are made of.
/// </summary>
public static class CoinManager
{
    /// <summary>
    /// A new game starts with enough for the tutorial's first buy (the engine, 200).
    /// </summary>
    private const int startCoins = 300;

    public static int menuAdReward = 100;
    /// <summary>
    /// 1, or 2 once the coin doubler is bought; GameController reads it back from "coinDoubler".
    /// </summary>
    public static int coinDoubler = 1;
    public static float distanceCoinUnit = 0.5f;
    public static float averageSpeedCoinUnit = 2f;
    /// <summary>
    /// Coin factor of each car, by car index.
    /// </summary>
    public static float[] carCoinsCoef = { 1f, 1.5f, 2f, 2.5f };

    public static int coins
    {
        get { return PlayerPrefs.GetInt("coins", startCoins); }
        set { PlayerPrefs.SetInt("coins", value); }
    }

    public static void AddCoins(int amount)
    {
        coins += amount;
    }

    public static void Buy(int price)
    {
        coins -= price;
    }

    public static bool IsEnoughtCoinsToBuy(int price)
    {
        return coins >= price;
    }
}
