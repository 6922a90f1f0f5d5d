using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Small helpers shared by the battle and menu scripts.
/// </summary>
public static class MyUtility
{
    /// <summary>
    /// Distance on the XY plane; z is ignored.
    /// </summary>
    public static float Distance2D(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        return Mathf.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Direction from one point to another in degrees, counter-clockwise from +x, in [0, 360).
    /// </summary>
    public static float AngleFromTo(Vector3 from, Vector3 to)
    {
        float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360f;
        }
        if (angle >= 360f)
        {
            angle -= 360f;
        }
        return angle;
    }

    /// <summary>
    /// The tower prefab "Prefabs/BuiltTower{id}", or null when there is no such tower.
    /// </summary>
    public static GameObject GetTowerByID(int id)
    {
        GameObject go = Resources.Load<GameObject>("Prefabs/BuiltTower" + id);
        if (go == null || go.GetComponent<TurretControl>() == null)
        {
            return null;
        }
        return go;
    }

    /// <summary>
    /// The tower icon prefab "Prefabs/TowerIcon/BuiltTower{id}" (carries a SpriteRenderer), or null.
    /// </summary>
    public static GameObject GetTowerIconByID(int id)
    {
        GameObject go = Resources.Load<GameObject>("Prefabs/TowerIcon/BuiltTower" + id);
        if (go == null || go.GetComponent<SpriteRenderer>() == null)
        {
            return null;
        }
        return go;
    }

    /// <summary>
    /// True when a UI graphic of the canvas lies under the screen point.
    /// </summary>
    public static bool IsPointerOverUIObject(Canvas canvas, Vector3 screenPosition)
    {
        GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(screenPosition.x, screenPosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        raycaster.Raycast(eventData, results);
        return results.Count > 0;
    }
}
