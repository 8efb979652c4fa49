/// <summary>
/// Weapon types; None is the only value.
/// </summary>
public enum WeaponType
{
    None
}
