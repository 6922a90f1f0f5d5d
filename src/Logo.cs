/*
 * Splash scene that switches to the Main scene 0.1 seconds after it starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Logo : MonoBehaviour {



    // Use this for initialization
    void Start () {
        // Invoke locates GotoMain by its name string, so renaming that method breaks the switch.
        Invoke("GotoMain", 0.1f);
        
    }

    private void GotoMain()
    {
        SceneManager.LoadScene("Main");
    }
	
}
