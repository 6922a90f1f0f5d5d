/// <summary>
/// Receiver of a stun debuff: stunned units cannot act until StunDone.
/// </summary>
public interface IStun
{
    void Stun();
    void StunDone();
}
