/// <summary>
/// The fruit game's sound pools (AudioManager.GetRandomSound).
/// </summary>
public enum SoundCategory
{
    None,
    FruitSmash,
    BombExplode,
    ArrowFire,
    CannonFire,
    GunFire
}
