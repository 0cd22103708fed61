// The PlayerPrefs keys of the player's saved data.
public static class GameEnums
{
    public const string Distance = "Distance";
    public const string Coins = "CoinsAvalaibleInGame";
    public const string Keys = "Keys";
    public const string missionsUnlocked = "UnloackedLevelsCount";
}
