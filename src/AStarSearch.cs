/*
 * Expands from the start the open node with the lowest f, its cost so far (g) plus its
 * straight-line distance to the goal, and stops when the goal itself is picked, then follows the
 * from links back. Nodes that Open rejects are never entered, and expanded nodes go to closed and
 * are not revisited.
 */
using System.Collections.Generic;
using UnityEngine;

// A* search over the pathnode graph (rooms or the pathnodes inside them); locked nodes are walls unless told otherwise.
public class AStarSearch
{
    readonly Pathnode _start, _goal;
    readonly bool _avoidLocked;

    public AStarSearch(Pathnode start, Pathnode goal, bool avoidLocked = true)
    {
        _start = start;
        _goal = goal;
        _avoidLocked = avoidLocked;
    }

    bool Open(Pathnode n)
    {
        return n != null && !(_avoidLocked && n.GetLocked());
    }

    // The nodes from start to goal, both included; empty when the goal cannot be reached.
    public List<Pathnode> GetPath()
    {
        var path = new List<Pathnode>();
        // The start is not checked by Open, so a locked start still searches when the goal is
        // open; start equal to goal gives a one-node path.
        if (_start == null || !Open(_goal)) return path;
        Vector3 goalPos = _goal.GetPosition();
        var g = new Dictionary<Pathnode, float> { { _start, 0f } };
        var from = new Dictionary<Pathnode, Pathnode>();
        var closed = new HashSet<Pathnode>();
        var open = new List<Pathnode> { _start };
        var f = new Dictionary<Pathnode, float> { { _start, Vector3.Distance(_start.GetPosition(), goalPos) } };
        while (open.Count > 0)
        {
            int best = 0;
            for (int i = 1; i < open.Count; i++)
                if (f[open[i]] < f[open[best]]) best = i;
            Pathnode cur = open[best];
            if (cur == _goal)
            {
                for (Pathnode n = cur; n != null; n = from.TryGetValue(n, out var p) ? p : null) path.Add(n);
                path.Reverse();
                return path;
            }
            open.RemoveAt(best);
            closed.Add(cur);
            Vector3 curPos = cur.GetPosition();
            foreach (Pathnode n in cur.neighbours)
            {
                if (closed.Contains(n) || !Open(n)) continue;
                float cost = g[cur] + Vector3.Distance(curPos, n.GetPosition());
                // Only a strictly cheaper route replaces a known cost: a node reached at 5 and
                // then at 4 takes the second parent, and a node already in g is not added to open
                // twice.
                if (g.TryGetValue(n, out float old) && cost >= old) continue;
                if (!g.ContainsKey(n)) open.Add(n);
                g[n] = cost;
                f[n] = cost + Vector3.Distance(n.GetPosition(), goalPos);
                from[n] = cur;
            }
        }
        return path;
    }
}
