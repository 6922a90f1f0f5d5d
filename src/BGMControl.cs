/*
 * Picks the background clip for one persistent AudioSource and hands it to MusicAndSound for
 * playback. PlayBGM chooses a clip by the active scene's name. The boss, win and fail methods
 * switch clips directly. The audio source is fetched in Start, so the other methods depend on
 * Start having run first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class BGMControl : MonoBehaviour {
    public AudioClip Main;
    public AudioClip Lottery;
    public AudioClip[] FightBgm;
    public AudioClip FightBoss;
    public AudioClip Win;
    public AudioClip Fail;

    private AudioSource audioScource;
    // Use this for initialization
    void Start () {
        // Kept across scene loads so the same source carries the music from scene to scene.
        DontDestroyOnLoad(gameObject);
        audioScource = GetComponent<AudioSource>();
	}
    public void PauseBgm()
    {
        audioScource.Pause();
    }
    public void UnpauseBgm()
    {
        audioScource.UnPause();
    }
    public void PlayBGM()
    {
        Scene curScene = SceneManager.GetActiveScene();
        if (curScene.name == "Fight")
        {
            // Each track covers ten levels: levels 1–10 give index 0, levels 11–20 give index 1,
            // and level 25 gives 24/10 = 2.
            int bgmClipType = (Global.Instance().CurrLevelNumber-1) / 10;
            MusicAndSound.Instance().PlayMusic(audioScource, FightBgm[bgmClipType],true);
        }
        else if(curScene.name == "AfterWin")
        {
            MusicAndSound.Instance().PlayMusic(audioScource, Lottery, true);
        }
        else if(audioScource.clip != Main)
        {
            MusicAndSound.Instance().PlayMusic(audioScource, Main, true);
        }
    }
    public void PlayBossBgm()
    {
        MusicAndSound.Instance().PlayMusic(audioScource, FightBoss, true);
    }
    public void PlayWinBgm()
    {
        MusicAndSound.Instance().PlayMusic(audioScource, Win, false);
    }
    public void PlayFailBgm()
    {
        MusicAndSound.Instance().PlayMusic(audioScource, Fail, false);
    }
}
