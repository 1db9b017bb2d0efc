/*
 * Builds a graph of track paths from the route string of the race stored in the session, and
 * measures each waypoint's driving distance forward to the start waypoint. Awake parses the route,
 * optionally reversed, then builds Waypoint arrays for each named child path with BuildRaceGraph
 * and BuildWaypoints and records the next and previous paths of each. CalculateDistances then
 * walks backward from the start. The getters and the isPrevious and isNextOrEqual checks read
 * these dictionaries, so they need Awake to have found a race.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PathFinder : MonoBehaviour
{
    #region Singleton
    
    private static PathFinder instance = null;
    public static PathFinder Instance
    {
        get
        {
            // Finds the scene's PathFinder lazily; OnDestroy clears it so a later scene's instance
            // is found again.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(PathFinder)) as PathFinder;
            }

            return instance;
        }
    }
    
    #endregion
    
    public class Waypoint
    {
        public int index;
        public string path;
        /// <summary>
        /// Driving distance forward from this waypoint to the start waypoint, filled in by
        /// CalculateDistances.
        /// </summary>
        public float distance;
        public Vector3 position;
        public Vector3 forward;
        public Vector3 right;
        public float streetWidth;
        /// <summary>
        /// How many waypoints follow this one on its path; the last one has 0.
        /// </summary>
        public int endCount;
        
        public override string ToString ()
        {
            return string.Format ("{0}[{1}]({2},{3},{4})", this.path, this.index, this.endCount, this.distance, this.streetWidth);
        }

        public override bool Equals (object obj)
        {
            if(obj != null && obj is Waypoint)
            {
                Waypoint w = obj as Waypoint;
                // Two waypoints are equal when path name and index match, whatever their
                // positions.
                return w.path.Equals(this.path) && w.index == this.index;
            }
            
            return false;
        }
        
        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }
    }

    private struct DataPath
    {
        public bool invert;
        public int countWaypoint;
    }

    private string racePath;
    private Waypoint startWaypoint;
    private string startPath;
    private int startIndex;
    private bool isInverted;
    private Dictionary<string, Waypoint[]> raceData;
    private Dictionary<string, string[]> nextPaths;
    private Dictionary<string, string[]> prevPaths;
    private Dictionary<string, string> defaultPath;
    
    public string RacePath { get { return racePath; } }

    void Awake()
    {
        Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
        
        if(race == null)
        {
            return;
        }
        
        racePath = race.Route;
        
        // A leading '-' marks a reversed route: the sign is dropped and the order of the segments
        // after the first is reversed.
        isInverted = racePath.StartsWith("-");
        
        if(isInverted)
        {
            racePath = ReversePath(racePath.Substring(1));
        }
        
        raceData = new Dictionary<string, Waypoint[]>();
        nextPaths = new Dictionary<string, string[]>();
        prevPaths = new Dictionary<string, string[]>();
        defaultPath = new Dictionary<string, string>();

        // The first '(' and ')' hold the start index. The text before '(' names the start path,
        // and removing the parentheses leaves the plain comma list for BuildRaceGraph. For
        // example, "A(3),B,C|D" gives start path A, index 3 and the list "A,B,C|D".
        int index = racePath.IndexOf("(");
        int positionIndex = racePath.IndexOf(")");
        startPath = racePath.Substring(0, index);
        string path = racePath.Remove(index, positionIndex - index + 1);

        Dictionary<string, Transform[]> nodes = new Dictionary<string, Transform[]>();
        BuildRaceGraph(path, startPath, ref nodes);

        startIndex = int.Parse(racePath.Substring(index + 1, positionIndex - index - 1));
        
        // An out-of-range index falls back to 0. On a reversed route the index is mirrored, so
        // index 10 on a 50 waypoint path becomes 39.
        if(startIndex >= raceData[startPath].Length)
        {
            startIndex = 0;
        }
        
        if(isInverted)
        {
            startIndex = raceData[startPath].Length - 1 - startIndex;
        }
        
        startWaypoint = raceData[startPath][startIndex];
        // Distances accumulate backward from the start along previous paths, so this must run
        // after the whole graph is built.
        CalculateDistances (startPath, startIndex);
    }

    void OnDestroy()
    {
        instance = null;
    }
    
    public List<string> GetPathNames()
    {
        return new List<string>(raceData.Keys);
    }
    
    public int GetPathLength(string path)
    {
        return raceData.ContainsKey(path) ? raceData[path].Length : -1;
    }
    
    public string GetDefaultPath(string path)
    {
        return defaultPath.ContainsKey(path) ? defaultPath[path] : null;
    }
    
    public Waypoint GetWaypoint(string path, int index)
    {
        if(!raceData.ContainsKey(path))
        {
            return null;
        }
        
        Waypoint[] waypoints = raceData[path];
        
        if(index >= 0 && index < waypoints.Length)
        {
            return waypoints[index];
        }
        
        return null;
    }
    
    public Waypoint[] GetWaypoints(string path)
    {
        return raceData[path];
    }
    
    public string[] GetNextPaths(string path)
    {
        return nextPaths[path];
    }
    
    public string[] GetBackPaths(string path)
    {
        return prevPaths[path];
    }
    
    public Waypoint GetStartWaypoint()
    {
        return startWaypoint;
    }
    
    public Vector3 GetStartWaypointDirection()
    {
        Vector3 start;
        
        // Takes the direction from the previous waypoint when the start is the last on its path or
        // the route is reversed; otherwise it points toward the next one. Index 0 always uses the
        // next.
        if(startIndex > 0 && ((raceData[startPath].Length - 1) == startIndex || isInverted))
        {
            start = Vector3.Normalize(startWaypoint.position - raceData[startPath][startIndex - 1].position);
        }
        else
        {
            start = Vector3.Normalize(raceData[startPath][startIndex + 1].position - startWaypoint.position);
        }
        
        return start;
    }
    
    public float GetRaceLength()
    {
        // The start waypoint gets a distance only when CalculateDistances comes back round to the
        // start path through previous paths, which makes it the length of a full lap.
        return GetStartWaypoint().distance;
    }
    
    public bool IsInverted { get { return isInverted; } }
    
    public bool isPrevious(Waypoint w1, Waypoint w2)
    {
        // w1 comes before w2 if it is earlier on the same path, or if its path leads directly into
        // w2's path. w2's path must be known, since the dictionary indexer throws for an unknown
        // key.
        return (w1.path.Equals(w2.path) && w1.index < w2.index)
            || Array.IndexOf(GetBackPaths(w2.path), w1.path) >= 0;
    }
    
    public bool isNextOrEqual(Waypoint w1, Waypoint w2)
    {
        // w1 is next or equal if it is on the same path at an equal or later index, or on a path
        // directly following w2's.
        return (w1.path.Equals(w2.path) && w1.index >= w2.index)
            || Array.IndexOf(GetNextPaths(w2.path), w1.path) >= 0;
    }
    
    private Waypoint BuildWaypoint(int waypointIndex, Transform currentWaypoint, Transform nextWaypoint, string path, float streetWidth, int endCount)
    {
        Waypoint waypoint = new Waypoint();
        Vector3 forward = nextWaypoint.position - currentWaypoint.position;
        forward.Normalize();
        
        waypoint.index = waypointIndex;
        waypoint.path = path;
        waypoint.forward = forward;
        // right is horizontal and perpendicular to forward, taken from the cross product with
        // world up.
        waypoint.right = Vector3.Cross(Vector3.up, forward).normalized;
        waypoint.position = currentWaypoint.position;
        waypoint.distance = 0;
        waypoint.streetWidth = streetWidth;
        waypoint.endCount = endCount;
        
        return waypoint;
    }
    
    private string ReversePath(string allPaths)
    {
        string[] paths = allPaths.Split(',');

        // Only routes with more than two segments change: "A(0),B,C,D" becomes "A(0),D,C,B",
        // keeping the start segment first.
        if(isInverted && paths.Length > 2)
        {
            string path = paths[0];
            
            for (int i = paths.Length - 1; i >= 1; i--)
            {
                path += "," + paths[i];
            }

            return path;
        }
        
        return allPaths;
    }
    
    private Transform[] ReadPath(string path)
    {
        // The path object is looked up by name under this object; a missing one gives an empty
        // path.
        Transform trans = transform.Find(path);
        if(trans == null)
        {
            return new Transform[0];
        }
        
        Transform[] data = trans.GetComponentsInChildren<Transform>();
        List<Transform> list = new List<Transform>(data);
        // Drops the path object itself, which GetComponentsInChildren returns first. On a reversed
        // route the order flips, so the waypoints run the other way.
        list.RemoveAt(0);
        
        if(isInverted)
        {
            list.Reverse();
        }

        return list.ToArray();
    }

    /// <summary>
    /// Consumes the comma list from its end. All '|' alternatives in the last segment lead into
    /// next, and each alternative then recurses with the rest of the list as its own next. For
    /// "A,B,C|D" from start A: C and D lead to A, B leads to C and D, and A leads to B, so the
    /// graph loops. A path's waypoints are built only the first time it is seen, with that first
    /// successor as its default path; later visits only add links.
    /// </summary>
    private void BuildRaceGraph(string racePath, string next, ref Dictionary<string, Transform[]> nodes)
    {
        if(string.IsNullOrEmpty(racePath))
        {
            return;
        }
        
        int lastIndex = racePath.LastIndexOf(",");
        string actual = lastIndex < 0 ? racePath : racePath.Substring(lastIndex + 1);
        racePath = lastIndex < 0 ? string.Empty : racePath.Substring(0, lastIndex);
        
        string[] adjs = actual.Split('|');

        // nodes caches each path's transforms, so every path is read from the hierarchy once.
        if(!nodes.ContainsKey(next))
        {
            nodes.Add(next, ReadPath(next));
        }
        
        foreach (var adj in adjs)
        {
            if(!defaultPath.ContainsKey(adj))
            {
                defaultPath.Add(adj, next);
                BuildWaypoints(adj, next, ref nodes);
            }
            
            AddNextPath(adj, next);
            AddPrevPath(next, adj);
            
            BuildRaceGraph(racePath, adj, ref nodes);
        }
    }

    private void BuildWaypoints(string path, string defaultPath, ref Dictionary<string, Transform[]> nodes)
    {
        if(!nodes.ContainsKey(path))
        {
            nodes.Add(path, ReadPath(path));
        }
        
        if(!nodes.ContainsKey(defaultPath))
        {
            nodes.Add(defaultPath, ReadPath(defaultPath));
        }
        
        Transform[] current = nodes[path];
        Transform[] nextWaypoints = nodes[defaultPath];
        int count = 0;
        
        List<Waypoint> next = new List<Waypoint>();

        // Walks backward and inserts at the front, so the array keeps forward order while count
        // gives each waypoint its endCount, 0 for the last. The last waypoint aims at the first
        // waypoint of the default next path.
        for (int i = current.Length - 1; i >= 0; i--)
        {
            Transform currentWaypoint = current[i];
            Transform nextWaypoint = (i == current.Length - 1) ? nextWaypoints[0] : current[i + 1];
            
            int lastIndex = currentWaypoint.name.LastIndexOf("_");
            // Street width comes from the name after the last underscore, so a name ending "_12.5"
            // gives 12.5; without an underscore the width is 20.
            float width = (lastIndex > 0) ? float.Parse(currentWaypoint.name.Substring(lastIndex + 1)) : 20;
            
            Waypoint w = BuildWaypoint(i, currentWaypoint, nextWaypoint, path, width, count++);
            next.Insert(0, w);
        }

        raceData.Add(path, next.ToArray());
    }
    
    private void CalculateDistances(string path, int index)
    {
        Waypoint[] waypoints = raceData[path];
        // A negative index means start from the last waypoint. Otherwise the walk starts just
        // before the given index, leaving that waypoint at 0 for now.
        index = index >= 0 ? index - 1 : waypoints.Length - 1;
        
        for (int i = index; i >= 0; i--)
        {
            Waypoint current = waypoints[i];
        
            // Stops at a waypoint already measured, so shared paths and loops are not walked
            // twice.
            if(current.distance > 0)
            {
                return;
            }
        
            // A path's last waypoint continues into the first waypoint of its default next path.
            // Each distance is the next waypoint's distance plus the gap between them.
            Waypoint next = (i == waypoints.Length - 1) ? raceData[defaultPath[path]][0] : waypoints[i + 1];
            current.distance = next.distance + (next.position - current.position).magnitude;
        }
        
        // Then every path leading into this one is measured from its own end.
        foreach (string prev in prevPaths[path])
        {
            CalculateDistances(prev, -1);
        }
    }

    private void AddNextPath(string path, string next)
    {
        List<string> paths;
        
        if(nextPaths.ContainsKey(path))
        {
            // The stored array is rebuilt with the new entry, skipping duplicates, and replaced in
            // the dictionary.
            paths = new List<string>(nextPaths[path]);
        }
        else
        {
            paths = new List<string>();
        }
        
        if(!paths.Contains(next))
        {
            paths.Add(next);
        }
        
        nextPaths.Remove(path);
        nextPaths.Add(path, paths.ToArray());
    }
    
    private void AddPrevPath(string path, string prev)
    {
        List<string> paths;
        
        if(prevPaths.ContainsKey(path))
        {
            paths = new List<string>(prevPaths[path]);
        }
        else
        {
            paths = new List<string>();
        }
        
        if(!paths.Contains(prev))
        {
            paths.Add(prev);
        }
        
        prevPaths.Remove(path);
        prevPaths.Add(path, paths.ToArray());
    }

    private void OnDrawGizmos()
    {
        // Editor gizmos: red spheres for children whose names start with "Waypoint" and yellow for
        // "_Waypoint". Once the graph exists, a 2 unit line is also drawn along each built
        // waypoint's forward.
        Transform[] transforms = GetComponentsInChildren<Transform>();
        
        foreach (var transform in transforms)
        {
            if(transform.name.StartsWith("Waypoint"))
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(transform.position, 0.3f);
            }
            else if(transform.name.StartsWith("_Waypoint"))
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(transform.position, 0.3f);
            }

            Gizmos.color = Color.red;
            
            if(raceData != null)
            {
                foreach (var wps in raceData.Values)
                {
                    foreach (var wp in wps)
                    {
                        Gizmos.DrawLine(wp.position, wp.position + 2 * wp.forward);
                    }
                }
            }
        }
    }
}
