/// <summary>
/// Receiver of a buff that raises attack, as a flat amount or a percent.
/// </summary>
public interface IAddAttack
{
    void AddAttack(int damage);
    void AddAttackDone(int damage);
    void AddAttackPercent(float percent);
    void AddAttackPercentDone(float percent);
}
