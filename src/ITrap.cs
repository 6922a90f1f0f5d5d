/// <summary>
/// Receiver of a trap debuff: trapped units cannot act until TrapDone.
/// </summary>
public interface ITrap
{
    void Trap();
    void TrapDone();
}
