/// <summary>
/// Receiver of damage over time; called once per tick with the debuff that deals it.
/// </summary>
public interface IDotDamage
{
    void DotDamage(DebuffDot debuff);
}
