/// <summary>
/// What a unit is. Bit values shared with AttackType: a unit can be hit when
/// ((int)characterType & (int)attackType) > 0.
/// </summary>
public enum CharacterType
{
    Ground = 1,
    Sky = 2     // flying unit (对空)
}
