using UnityEngine;

/// <summary>
/// Show vector.
/// </summary>
[ExecuteInEditMode]
public class ShowVector : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Empty even though the component runs in edit mode, so nothing is drawn.
	/// </summary>
	private void OnDrawGizmos()
	{
	}
}
