using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of every screen: the back key, click sound, music and scene changes.
/// Subclasses declare their own Awake/Update/OnDestroy, so this class relies only on
/// Start, OnEnable and OnDisable; the back key is polled by a separate helper object.
/// </summary>
public class UIScene : MonoBehaviour
{
    // Screens that can take the back key, in the order they were enabled.
    private static readonly List<UIScene> keyBackScenes = new List<UIScene>();
    private static KeyBackPoller poller;

    // The scene the Loading screen loads asynchronously; static because it is set in another scene.
    protected static string asySceneName;

    // Sound of a plain button press.
    public AudioClip btnPressSound;

    private AudioSource ownAudioSource;

    /// <summary>
    /// This screen's AudioSource, added when the object has none.
    /// </summary>
    protected AudioSource audioSource
    {
        get
        {
            if (ownAudioSource == null)
            {
                ownAudioSource = GetComponent<AudioSource>();
                if (ownAudioSource == null)
                {
                    ownAudioSource = gameObject.AddComponent<AudioSource>();
                }
            }
            return ownAudioSource;
        }
    }

    /// <summary>
    /// The music player kept across scenes (object "BgmControl"), or null when there is none.
    /// </summary>
    protected BGMControl bgm
    {
        get
        {
            GameObject go = GameObject.Find("BgmControl");
            return go != null ? go.GetComponent<BGMControl>() : null;
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
        // The latest enabled screen is asked first.
        keyBackScenes.Remove(this);
        keyBackScenes.Add(this);
        if (poller == null)
        {
            GameObject go = new GameObject("KeyBackPoller");
            DontDestroyOnLoad(go);
            poller = go.AddComponent<KeyBackPoller>();
        }
    }

    protected virtual void OnDisable()
    {
        keyBackScenes.Remove(this);
    }

    /// <summary>
    /// Back key handler; true means the key was used and lower screens are not asked.
    /// </summary>
    protected virtual bool KeyBackHandler()
    {
        return false;
    }

    // Offers the back key to the screens, latest enabled first, until one uses it.
    private static void DispatchKeyBack()
    {
        List<UIScene> scenes = new List<UIScene>(keyBackScenes);
        for (int i = scenes.Count - 1; i >= 0; i--)
        {
            UIScene scene = scenes[i];
            if (scene == null)
            {
                keyBackScenes.Remove(scene);
                continue;
            }
            if (!scene.enabled || !scene.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (scene.KeyBackHandler())
            {
                return;
            }
        }
    }

    protected void PlayBackgroundMusic()
    {
        BGMControl control = bgm;
        if (control != null)
        {
            control.PlayBGM();
        }
    }

    /// <summary>
    /// Plays the click on the music object's source when there is one, so the sound is not cut
    /// when this screen is destroyed or the scene changes right after.
    /// </summary>
    protected void PlayCommonBtnPressSound()
    {
        BGMControl control = bgm;
        AudioSource source = control != null ? control.GetComponent<AudioSource>() : null;
        if (source == null)
        {
            source = audioSource;
        }
        MusicAndSound.Instance().PlaySound(source, btnPressSound);
    }

    protected void GotoMapRoomScene()
    {
        SceneManager.LoadScene("MapRoom");
    }

    /// <summary>
    /// The battle is loaded through the Loading scene, which reads asySceneName.
    /// </summary>
    protected void GotoFightScene()
    {
        asySceneName = "Fight";
        SceneManager.LoadScene("Loading");
    }

    /// <summary>
    /// Shows the confirm popup; callers set its text and add their OK handler.
    /// </summary>
    public static CommonPopup ShowCommonPopup()
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/CommonPopup");
        GameObject go = Instantiate(prefab);
        return go.GetComponent<CommonPopup>();
    }

    /// <summary>
    /// Kept across scenes; checks the back key once per frame (Update runs at timeScale 0 too).
    /// </summary>
    private class KeyBackPoller : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                DispatchKeyBack();
            }
        }
    }
}
