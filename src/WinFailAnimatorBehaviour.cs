/*
 * AnimationFinish sets Time.timeScale to zero, which stops scaled game time.
 */
using UnityEngine;

public class WinFailAnimatorBehaviour : MonoBehaviour {
	public void AnimationFinish() {
		Time.timeScale = 0f;
	}
}
