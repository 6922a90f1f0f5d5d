// Stand-in for the grid path finder (Pathfinding2D) that the game's PlayerControl and MinBingControl derive from.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Synchronous A* over a grid laid on the play area (x -16..16, y -10..10, cells of 0.25,
/// 8 neighbours, no corner cutting). Cells under the bounds of active "Wall" colliders are
/// blocked. Defines no Awake/Start/Update: the subclasses have their own.
/// </summary>
public class Pathfinding2D : MonoBehaviour
{
    /// <summary>Waypoints still to walk, front first; the last one is the goal.</summary>
    public List<Vector3> Path = new List<Vector3>();

    private const float CellSize = 0.25f;
    private const float MinX = -16f;
    private const float MinY = -10f;
    private const int Cols = 128;
    private const int Rows = 80;

    /// <summary>
    /// Replaces Path with a route from start to end. Waypoints keep the mover's z (start.z)
    /// except the last, which is exactly end. Path is left empty when end lies in a wall or
    /// cannot be reached.
    /// </summary>
    public void FindPath(Vector3 start, Vector3 end)
    {
        Path.Clear();
        List<Bounds> walls = WallBounds();
        foreach (Bounds b in walls)
        {
            if (end.x >= b.min.x && end.x <= b.max.x && end.y >= b.min.y && end.y <= b.max.y)
            {
                return;
            }
        }
        bool[] blocked = BlockedCells(walls);
        int s = CellOf(start);
        int e = CellOf(end);
        // The mover's own cell and the goal cell (outside any wall) are always open.
        blocked[s] = false;
        blocked[e] = false;
        if (s == e)
        {
            Path.Add(end);
            return;
        }
        List<int> cells = AStar(blocked, s, e);
        if (cells == null)
        {
            return;
        }
        // Straighten: a cell is kept only where the line of sight from the last kept point to the
        // following point breaks.
        Vector3 anchor = start;
        for (int i = 1; i < cells.Count - 1; i++)
        {
            Vector3 next = i + 1 == cells.Count - 1 ? end : CellCenter(cells[i + 1], start.z);
            if (!LineIsClear(blocked, anchor, next))
            {
                anchor = CellCenter(cells[i], start.z);
                Path.Add(anchor);
            }
        }
        Path.Add(end);
    }

    private static List<Bounds> WallBounds()
    {
        List<Bounds> list = new List<Bounds>();
        foreach (GameObject wall in GameObject.FindGameObjectsWithTag("Wall"))
        {
            BoxCollider box = wall.GetComponent<BoxCollider>();
            if (box != null && box.enabled)
            {
                list.Add(box.bounds);
            }
        }
        return list;
    }

    private static bool[] BlockedCells(List<Bounds> walls)
    {
        bool[] blocked = new bool[Cols * Rows];
        foreach (Bounds b in walls)
        {
            int c0 = ClampCol(Floor((b.min.x - MinX) / CellSize));
            int c1 = ClampCol(Floor((b.max.x - MinX) / CellSize));
            int r0 = ClampRow(Floor((b.min.y - MinY) / CellSize));
            int r1 = ClampRow(Floor((b.max.y - MinY) / CellSize));
            for (int r = r0; r <= r1; r++)
            {
                for (int c = c0; c <= c1; c++)
                {
                    blocked[r * Cols + c] = true;
                }
            }
        }
        return blocked;
    }

    private static List<int> AStar(bool[] blocked, int start, int goal)
    {
        int n = Cols * Rows;
        float[] g = new float[n];
        int[] parent = new int[n];
        bool[] closed = new bool[n];
        for (int i = 0; i < n; i++)
        {
            g[i] = float.MaxValue;
            parent[i] = -1;
        }
        PriorityQueue<int, float> open = new PriorityQueue<int, float>();
        g[start] = 0;
        open.Enqueue(start, Heuristic(start, goal));
        while (open.Count > 0)
        {
            int cur = open.Dequeue();
            if (closed[cur])
            {
                continue;
            }
            if (cur == goal)
            {
                List<int> cells = new List<int>();
                for (int c = goal; c != -1; c = parent[c])
                {
                    cells.Add(c);
                }
                cells.Reverse();
                return cells;
            }
            closed[cur] = true;
            int cx = cur % Cols;
            int cy = cur / Cols;
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    if (dx == 0 && dy == 0)
                    {
                        continue;
                    }
                    int nx = cx + dx;
                    int ny = cy + dy;
                    if (nx < 0 || ny < 0 || nx >= Cols || ny >= Rows)
                    {
                        continue;
                    }
                    int next = ny * Cols + nx;
                    if (blocked[next] || closed[next])
                    {
                        continue;
                    }
                    // A diagonal step needs both side cells open, so paths never clip a wall corner.
                    if (dx != 0 && dy != 0 && (blocked[cy * Cols + nx] || blocked[ny * Cols + cx]))
                    {
                        continue;
                    }
                    float cost = g[cur] + (dx != 0 && dy != 0 ? 1.41421356f : 1f);
                    if (cost < g[next])
                    {
                        g[next] = cost;
                        parent[next] = cur;
                        open.Enqueue(next, cost + Heuristic(next, goal));
                    }
                }
            }
        }
        return null;
    }

    // Octile distance in cells.
    private static float Heuristic(int a, int b)
    {
        int dx = System.Math.Abs(a % Cols - b % Cols);
        int dy = System.Math.Abs(a / Cols - b / Cols);
        return System.Math.Max(dx, dy) + 0.41421356f * System.Math.Min(dx, dy);
    }

    // Samples the segment every quarter cell; clear when no sample falls in a blocked cell.
    private static bool LineIsClear(bool[] blocked, Vector3 a, Vector3 b)
    {
        float dx = b.x - a.x;
        float dy = b.y - a.y;
        float length = Mathf.Sqrt(dx * dx + dy * dy);
        int steps = (int)(length / (CellSize * 0.25f)) + 1;
        for (int i = 0; i <= steps; i++)
        {
            float t = (float)i / steps;
            if (blocked[CellOf(new Vector3(a.x + dx * t, a.y + dy * t, 0))])
            {
                return false;
            }
        }
        return true;
    }

    // Points outside the play area map to the nearest border cell.
    private static int CellOf(Vector3 p)
    {
        int c = ClampCol(Floor((p.x - MinX) / CellSize));
        int r = ClampRow(Floor((p.y - MinY) / CellSize));
        return r * Cols + c;
    }

    private static Vector3 CellCenter(int cell, float z)
    {
        return new Vector3(MinX + (cell % Cols + 0.5f) * CellSize, MinY + (cell / Cols + 0.5f) * CellSize, z);
    }

    private static int Floor(float v)
    {
        return (int)System.Math.Floor(v);
    }

    private static int ClampCol(int c)
    {
        return c < 0 ? 0 : (c >= Cols ? Cols - 1 : c);
    }

    private static int ClampRow(int r)
    {
        return r < 0 ? 0 : (r >= Rows ? Rows - 1 : r);
    }
}
