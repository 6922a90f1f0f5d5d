/// <summary>
/// What a unit or tower can hit. Bit values shared with CharacterType; All = Ground | Sky.
/// </summary>
public enum AttackType
{
    Ground = 1,
    Sky = 2,
    All = 3
}
