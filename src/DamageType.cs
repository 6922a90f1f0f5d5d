/// <summary>
/// Kind of damage; physical damage is reduced by armor, magic damage by magic resistance.
/// </summary>
public enum DamageType
{
    Physics,
    Magic
}
