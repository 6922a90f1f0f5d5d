/// <summary>
/// Receiver of a buff that widens a tower's range by a percent.
/// </summary>
public interface IAddRange
{
    void AddRange(float percent);
    void AddRangeDone(float percent);
}
