/// <summary>
/// Receiver of the invincibility buff (无敌): no damage is taken until WuDiDone.
/// </summary>
public interface IWuDi
{
    void WuDi();
    void WuDiDone();
}
