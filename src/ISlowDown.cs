/// <summary>
/// Receiver of a slow debuff (sent by SendMessage); the same percent is passed to undo it.
/// </summary>
public interface ISlowDown
{
    void SlowDown(float slowPercent);
    void SlowDownDone(float slowPercent);
}
