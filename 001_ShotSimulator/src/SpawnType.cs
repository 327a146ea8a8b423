/// <summary>
/// Which projectile an ArrowBehavior prefab is: the bow's arrow or the gun's bullet.
/// </summary>
public enum SpawnType
{
    arrow,
    bullet
}
