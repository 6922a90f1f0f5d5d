using UnityEngine;

/// <summary>
/// A UIScene whose Start only runs the base setup.
/// </summary>
public class CancasPauseNativeAd : UIScene {

	protected override void Start () {
		base.Start ();
	}
}
