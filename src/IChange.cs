/// <summary>
/// Receiver of the transform debuff (the unit is turned into a chicken until ChangeDone).
/// </summary>
public interface IChange
{
    void Change();
    void ChangeDone();
}
