/// <summary>
/// Receiver of a freeze debuff: frozen units cannot act until FrozenDone.
/// </summary>
public interface IFrozen
{
    void Frozen();
    void FrozenDone();
}
