/// <summary>
/// Kinds of fruit the FruitMaster cannon fires; each special kind triggers its own bonus when hit.
/// </summary>
public enum FruitType
{
    Normal,
    Bomb,
    FrozenBanana,
    RainbowApple,
    ComboPomegranate
}
