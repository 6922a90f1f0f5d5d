/*
 * Shows the fight tutorial only once while the stored flag stays set. Start reads the
 * FightHelpShow PlayerPrefs value, and if it is not above 0, CheckHelp spawns CanvasFightHelp1 and
 * sets the flag.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
public class FightHelp : MonoBehaviour
{
    bool isFightHelpShow;
    // Use this for initialization
    void Start()
    {
        isFightHelpShow = PlayerPrefs.GetInt("FightHelpShow", 0) > 0 ? true : false;
        CheckHelp();
    }
    void Update()
    {

    }

    void CheckHelp()
    {
        if (isFightHelpShow)
        {
            return;
        }
        GameObject go = Resources.Load<GameObject>("Prefabs/CanvasFightHelp1");
        Instantiate<GameObject>(go);
        isFightHelpShow = true;
        // The flag is saved when the help appears, not when the player finishes it.
        PlayerPrefs.SetInt("FightHelpShow", 1);
    }
}
