/*
 * Destroys its own GameObject autoRemoveTime seconds after Start by scheduling a delayed Remove
 * call.
 */
using UnityEngine;

public class AutoRemove : MonoBehaviour {
    public float autoRemoveTime = 1f;
	// Use this for initialization
	void Start () {
        Invoke("Remove", autoRemoveTime);
	}
	void Remove()
    {
        Destroy(gameObject);
    }
}
