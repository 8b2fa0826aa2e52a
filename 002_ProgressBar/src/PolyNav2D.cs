using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The level's navigation map: nodes just off the outer corners of the walls (enabled colliders on objects tagged
/// "Wall"), linked where they see each other; paths are searched over them with AStar.
/// </summary>
public class PolyNav2D : MonoBehaviour
{
    /// <summary>The map of the loaded level.</summary>
    public static PolyNav2D current;

    /// <summary>How far the nodes stand off the wall corners.</summary>
    public float radius = 0.1f;

    /// <summary>True once GenerateMap has built the map.</summary>
    public bool hasLoaded;

    private readonly List<PathNode> _nodes = new List<PathNode>();
    private readonly List<(Vector2 min, Vector2 max)> _rects = new List<(Vector2, Vector2)>();
    private List<Collider2D> _walls = new List<Collider2D>();
    private int _checkedFrame = -1;

    void Awake()
    {
        current = this;
    }

    void OnDestroy()
    {
        if (current == this) current = null;
    }

    /// <summary>Builds the navigation nodes from the level's walls and marks the map loaded; false keeps a map already built.</summary>
    public void GenerateMap(bool rebuild)
    {
        if (hasLoaded && !rebuild) return;
        Build(Walls());
        hasLoaded = true;
    }

    /// <summary>True if no wall stands between the two points.</summary>
    public bool CheckLOS(Vector2 from, Vector2 to)
    {
        Refresh();
        return Clear(from, to);
    }

    /// <summary>Searches a path around the walls; calls back once, with its points from start to end or null if there is none.</summary>
    public void FindPath(Vector2 start, Vector2 end, Action<Vector2[]> callback)
    {
        Refresh();
        var all = new List<PathNode>(_nodes);
        PathNode s = new PathNode(start), e = new PathNode(end);
        all.Add(s);
        all.Add(e);
        int ei = all.Count - 1;
        var linked = new List<PathNode>();
        if (Clear(start, end)) s.links.Add(ei);
        for (int i = 0; i < _nodes.Count; i++)
        {
            if (Clear(start, _nodes[i].pos)) s.links.Add(i);
            if (Clear(_nodes[i].pos, end))
            {
                _nodes[i].links.Add(ei);
                linked.Add(_nodes[i]);
            }
        }
        try
        {
            AStar.CalculatePath(s, e, all, callback);
        }
        finally
        {
            // The links to this search's end node are taken off the map again.
            foreach (PathNode n in linked) n.links.RemoveAt(n.links.Count - 1);
        }
    }

    // Once a map is built, the walls are read again once a frame, so walls that come or go later (the tile level
    // loads after GenerateMap) rebuild it.
    private void Refresh()
    {
        if (!hasLoaded || _checkedFrame == Time.frameCount) return;
        _checkedFrame = Time.frameCount;
        List<Collider2D> now = Walls();
        if (!now.SequenceEqual(_walls)) Build(now);
    }

    private static List<Collider2D> Walls()
    {
        var list = new List<Collider2D>();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Wall"))
        {
            foreach (Collider2D c in go.GetComponents<Collider2D>())
            {
                if (c.enabled && !c.isTrigger) list.Add(c);
            }
        }
        return list;
    }

    private void Build(List<Collider2D> walls)
    {
        _walls = walls;
        _rects.Clear();
        _nodes.Clear();
        foreach (Collider2D c in walls)
        {
            Bounds b = c.bounds;
            Vector2 half = new Vector2(b.size.x / 2f, b.size.y / 2f);
            _rects.Add(((Vector2)b.center - half, (Vector2)b.center + half));
        }
        foreach (var r in _rects)
        {
            for (int k = 0; k < 4; k++)
            {
                Vector2 p = new Vector2(k % 2 == 0 ? r.min.x - radius : r.max.x + radius, k < 2 ? r.min.y - radius : r.max.y + radius);
                if (!_rects.Any(o => p.x > o.min.x && p.x < o.max.x && p.y > o.min.y && p.y < o.max.y)) _nodes.Add(new PathNode(p));
            }
        }
        for (int i = 0; i < _nodes.Count; i++)
        {
            for (int j = i + 1; j < _nodes.Count; j++)
            {
                if (!Clear(_nodes[i].pos, _nodes[j].pos)) continue;
                _nodes[i].links.Add(j);
                _nodes[j].links.Add(i);
            }
        }
    }

    private bool Clear(Vector2 a, Vector2 b)
    {
        foreach (var r in _rects)
        {
            float t0 = 0f, t1 = 1f;
            if (Clip(a.x, b.x - a.x, r.min.x, r.max.x, ref t0, ref t1) && Clip(a.y, b.y - a.y, r.min.y, r.max.y, ref t0, ref t1) && t1 - t0 > 1e-5f) return false;
        }
        return true;
    }

    // Narrows [t0, t1] to where a + t * d lies strictly between lo and hi; false if nowhere. Touching a wall's edge
    // or corner does not block.
    private static bool Clip(float a, float d, float lo, float hi, ref float t0, ref float t1)
    {
        if (Math.Abs(d) < 1e-7f) return a > lo && a < hi;
        float ta = (lo - a) / d, tb = (hi - a) / d;
        t0 = Math.Max(t0, Math.Min(ta, tb));
        t1 = Math.Min(t1, Math.Max(ta, tb));
        return t0 < t1;
    }
}
