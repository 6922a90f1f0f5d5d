using UnityEngine;

/// <summary>
/// DebuffTrap effect holding only the duration given to the constructor.
/// </summary>
public class BuffDebuffLiWeiTan : DebuffTrap {
    public BuffDebuffLiWeiTan(float time)
    {
        lastedTime = time;
    }
}
