/// <summary>
/// State machine of enemies, soldiers and the hero. Idle comes first, so an unset state is Idle.
/// </summary>
public enum CharacterState
{
    Idle,
    Moving,
    Fighting,
    FightReady,
    FightMoving,
    Reached,            // an enemy got to the end of its route
    Dead,
    Uncontrol,          // stunned, frozen or trapped
    Change,             // turned into a chicken
    Relive,             // hero only
    UseSkill,           // hero only
    DirectlyGotoTarget  // hero only
}
