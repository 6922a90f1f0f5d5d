/// <summary>
/// Tower kinds, in the order of the battle deck tabs.
/// </summary>
public enum TowerType
{
    Archery,
    Bombard,
    Hall,
    Magic
}
