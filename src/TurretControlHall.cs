/*
 * Tower that keeps up to three spawned units alive around a rally point. Start finds the rally
 * point with GetBornPosition and starts a staggered spawn for every slot. While isAttackAble,
 * Update counts time for each empty slot and respawns it once produceCoolDown has passed. Each
 * unit gets its own spot around targetPoint from GetFinalPositionByIndex, and SetConstratedPoint
 * moves the rally point and re-sends every living unit. Selecting the tower opens a TowerOperation
 * panel, and destroying the tower destroys its units.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurretControlHall : TurretControl
{
    [Header("自有属性：")]
    [Tooltip("生产单位冷却时间")]
    public float produceCoolDown;
    [Tooltip("生产单位预设")]
    public GameObject minBingPrefab;
    [Tooltip("开门动画")]
    public string openDoorAniName;
    [Tooltip("关门动画")]
    public string closeDoorAniName;

    /// <summary>
    /// minBingArray and timeCounters are parallel arrays indexed by this slot number, 0 to 2.
    /// </summary>
    const int maxMinBingNum = 3;
    [Tooltip("生产单位活动范围")]
    public float range = 5.0f;
    Vector3 targetPoint;
    GameObject[] minBingArray = new GameObject[maxMinBingNum];
    /// <summary>
    /// Advances only while its slot is empty, and restarts from 0 when a respawn begins.
    /// </summary>
    float[] timeCounters = new float[maxMinBingNum];
    // Use this for initialization
    void Start()
    {
        InitSpine();
        // Must be set before spawning, since each unit's spot is derived from targetPoint.
        targetPoint = GetBornPosition();
        for (int i = 0; i < maxMinBingNum; i++)
        {
            ProduceMinBingDelay(i);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!isAttackAble)
        {
            return;
        }
        for (int i = 0; i < maxMinBingNum; i++)
        {
            // Unity's == null is also true for destroyed objects, so a unit that has been
            // destroyed frees its slot.
            if (minBingArray[i] == null)
            {
                timeCounters[i] += Time.deltaTime;
                // The slot stays null until the coroutine instantiates, so the counter is reset
                // here to stop it firing again every frame.
                if (timeCounters[i] >= produceCoolDown)
                {
                    timeCounters[i] = 0.0f;
                    ProduceMinBingDelay(i);
                }
            }
        }
    }

    public override void TurretSelect()
    {
        GameObject prefOpera = Resources.Load<GameObject>("Prefabs/TowerOperation");
        GameObject go = Instantiate(prefOpera, canvas.transform);
        // Puts the panel six places from the end of the canvas children, counting itself, or first
        // when there are fewer; for example, with 10 children it goes to index 4.
        go.transform.SetSiblingIndex(canvas.transform.childCount - 6 >= 0 ? canvas.transform.childCount - 6 : 0);
        go.transform.localScale = gameObject.transform.localScale;

        BoxCollider bc = GetComponent<BoxCollider>();
        // Anchors the panel at the top of the tower's box collider, converted to screen space.
        Vector3 pos = gameObject.transform.position + new Vector3(0, bc.bounds.extents.y, 0);
        go.transform.position = Camera.main.WorldToScreenPoint(pos);

        TowerOperation to = go.GetComponent<TowerOperation>();
        to.Tower = gameObject;
        to.SetConstratedBtnVisible(true);
        to.UpdateRange();
    }

    /// <summary>
    /// 选取出生位置，以炮塔为中心，攻击范围为半径的大球体与地面碰撞点（找不到取（0,0,0））
    /// </summary>
    Vector3 GetBornPosition()
    {
        // Mask 1 << 12 limits the cast to layer 12. Distance is measured to each hit collider's
        // transform, not to the hit point.
        int layerMask = 1 << 12;
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, attackDistance, Vector3.forward, float.PositiveInfinity, layerMask);
        Vector3 bornPos = Vector3.zero;
        float minDis = float.MaxValue;
        foreach(var hit in hits)
        {
            float dis = Vector3.Distance(transform.position, hit.collider.gameObject.transform.position);
            if (dis < minDis)
            {
                minDis = dis;
                bornPos = hit.collider.gameObject.transform.position;
            }
        }
        return bornPos;
    }

    void ProduceMinBingDelay(int index)
    {
        if (index >= maxMinBingNum)
        {
            return;
        }
        StartCoroutine(ProduceMinBing(index));
    }

    /// <summary>
    /// Places the three spots 0.5 units from targetPoint, 120 degrees apart. Slot 0 goes straight
    /// up, and slots 1 and 2 go along (∓1, -tan 30°), whose length is about 1.155, giving offsets
    /// of about (∓0.433, -0.25). Any index above 1 uses the slot 2 spot.
    /// </summary>
    Vector3 GetFinalPositionByIndex(int index)
    {
        Vector3 point;
        if (index == 0)
        {
            point = Vector3.MoveTowards(targetPoint, targetPoint + new Vector3(0, 1, 0), 0.5f);
        }
        else if (index == 1)
        {
            point = Vector3.MoveTowards(targetPoint, targetPoint + new Vector3(-1, -Mathf.Tan(30 * Mathf.Deg2Rad), 0), 0.5f);
        }
        else
        {
            point = Vector3.MoveTowards(targetPoint, targetPoint + new Vector3(1, -Mathf.Tan(30 * Mathf.Deg2Rad), 0), 0.5f);
        }
        return point;
    }

    /// <summary>
    /// 设置锁定的点
    /// </summary>
    /// <param name="newPoint">中间点</param>
    /// <param name="dirSet">是否改变兵的移动方向</param>
    public void SetConstratedPoint(Vector3 newPoint, bool dirSet)
    {
        // Only living units are re-sent. A unit still waiting in ProduceMinBing reads the new
        // targetPoint once it spawns.
        targetPoint = newPoint;
        for (int i = 0; i < maxMinBingNum; i++)
        {
            var go = minBingArray[i];
            if (go != null)
            {
                Vector3 final = GetFinalPositionByIndex(i);
                MinBingControl con = go.GetComponent<MinBingControl>();
                con.SetConstratedPoint(final, dirSet);
            }
        }
    }

    IEnumerator ProduceMinBing(int index)
    {
        // Staggers spawns by 0, 0.3 and 0.6 seconds for slots 0 to 2, and the slot stays empty
        // while waiting.
        yield return new WaitForSeconds(index * 0.3f);
        Vector3 final = GetFinalPositionByIndex(index);
        int layerMask = 1 << 11;//炮塔基座层
        GameObject bing;
        // A rally point above the tower spawns the unit at z 0 on top of the layer 11 collider
        // found by a forward cast from one unit behind the tower, or on top of the tower's own box
        // collider if nothing is hit. Otherwise the door opens and the unit appears at the tower's
        // position.
        if (targetPoint.y > transform.position.y)
        {
            RaycastHit hitinfo;
            //水平方向发射球形检测
            if (Physics.SphereCast(transform.position + Vector3.back, 0.1f, Vector3.forward, out hitinfo, float.PositiveInfinity, layerMask))
            {
                bing = Instantiate(minBingPrefab, new Vector3(hitinfo.collider.bounds.center.x, hitinfo.collider.bounds.max.y, 0), Quaternion.identity);
            }
            else
            {
                BoxCollider bc = GetComponent<BoxCollider>();
                bing = Instantiate(minBingPrefab, new Vector3(transform.position.x, bc.bounds.max.y, transform.position.z), Quaternion.identity);
            }
        }
        else
        {
            OpenDoor();
            bing = Instantiate(minBingPrefab, transform.position, Quaternion.identity);
        }
        minBingArray[index] = bing;
        MinBingControl con = bing.GetComponent<MinBingControl>();
        if (con != null)
        {
            con.SetConstratedPoint(final, true);
            con.MoveOri = gameObject.transform.position;
            // Example: with range 5, MoveRange is 6.5, so a chase is given up beyond 9.5 units from the tower.
            con.MoveRange = range + 1.5f;// minBing和自身的大概安全距离（直径）为1
        }
    }

    /// <summary>
    /// Units are destroyed with the tower, so none outlive it.
    /// </summary>
    void OnDestroy()
    {
        foreach (var item in minBingArray)
        {
            if (item != null)
            {
                Destroy(item);
            }
        }
    }

    void OpenDoor()
    {
        // Runs only with a Spine component and a set animation name; the close animation is
        // started 0.5 seconds later through Invoke.
        if (spine != null && !string.IsNullOrEmpty(openDoorAniName))
        {
            spine.AnimationState.SetAnimation(0, openDoorAniName, false);
            Invoke("CloseDoor", 0.5f);
        }
    }

    void CloseDoor()
    {
        if (spine != null && !string.IsNullOrEmpty(closeDoorAniName))
        {
            spine.AnimationState.SetAnimation(0, closeDoorAniName, false);
        }
    }
}
