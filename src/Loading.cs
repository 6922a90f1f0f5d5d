/*
 * Starts an asynchronous load of the scene named by asySceneName and mirrors its progress on a
 * fill bar each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : UIScene {

    private AsyncOperation async;
    public Image bar;

    protected override void Start()
    {
        base.Start();
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        async = SceneManager.LoadSceneAsync(asySceneName);
        yield return async;
    }

    void Update()
    {
        bar.fillAmount = async.progress;
        // The bar is snapped to full from 0.9, where Unity's load progress rests before the scene
        // is activated.
        if (async.progress >= 0.9f)
        {
            bar.fillAmount = 1f;
        }
    }
}
