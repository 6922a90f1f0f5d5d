/// <summary>
/// Tower rarity. The int value indexes card backgrounds and glow colours, so the order matters.
/// </summary>
public enum TowerQuality
{
    Gray,
    Green,
    Blue,
    Orange,
    Purple
}
