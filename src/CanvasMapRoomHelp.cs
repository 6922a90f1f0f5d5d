/*
 * First map-room help page. It pops the panel in over 0.6s, and BtnNext shrinks it over 0.3s, then
 * destroys it and spawns the CanvasMapRoomHelp1 prefab as the next page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class CanvasMapRoomHelp : UIScene
{
    public GameObject bg;

    protected override void Start()
    {
        base.Start();
        bg.transform.localScale = Vector3.zero;
        bg.transform.DOScale(1.0f, 0.6f);
    }

    public void BtnNext()
    {
        bg.transform.DOScale(0, 0.3f).OnComplete(
            () =>
            {
                // Destroy takes effect only after the frame, so the load and instantiate below
                // still run.
                GameObject.Destroy(gameObject);
                var canvasMapRoomHelp = Resources.Load<GameObject>("Prefabs/CanvasMapRoomHelp1");
                GameObject.Instantiate(canvasMapRoomHelp);
            }
            );
    }
    protected override bool KeyBackHandler()
    {
        return true;
    }
}
