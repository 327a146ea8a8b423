/// <summary>
/// The game names that play time and scores are grouped by; each is also the game's text key.
/// </summary>
public static class ScoreType
{
    public const string OlynpicArchery = "OlynpicArchery";
    public const string HareHunt = "HareHunt";
    public const string PheasuntHunt = "PheasuntHunt";
    public const string WolfHunt = "WolfHunt";
    public const string LevelDuckHunter = "LevelDuckHunter";
    public const string LevelWildAttack = "LevelWildAttack";
    public const string FruitExpert = "FruitExpert";
}
