/// <summary>
/// Receiver of a debuff that makes the unit take more damage, as a flat amount or a percent.
/// </summary>
public interface IMoreDamage
{
    void MoreDamage(int damage);
    void MoreDamageDone(int damage);
    void MoreDamagePercent(float addedPercent);
    void MoreDamagePercentDone(float addedPercent);
}
