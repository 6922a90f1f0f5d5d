/// <summary>
/// Armor or resistance level, from none to high (the spelling "Hight" is kept as used in Combat).
/// </summary>
public enum ArmorValueType
{
    None,
    Low,
    Medium,
    Hight
}
