/*
 * Holds an ordered path of waypoints that belongs to a parent Router, along with its name and
 * whether it is two-way. A vehicle takes a private copy of a route through the copy constructor.
 * It then calls Orientate to start from the nearer end and shift onto a lane. UpdateWaypoint moves
 * the vehicle along the path, and Forward and Right give steering directions at a waypoint.
 */
using System;
using UnityEngine;

public class Route
{
    #region Constructor

    /// <summary>
    /// Keeps the caller's array itself, so Reverse and Orientate on this instance also change that
    /// array.
    /// </summary>
    public Route(string name, bool twoWay, Vector3[] waypoints, Router parent)
    {
        Name = name;
        TwoWay = twoWay;
        Waypoints = waypoints;
        Parent = parent;
    }

    public Route(Route other)
    {
        Name = other.Name;
        TwoWay = other.TwoWay;
        // Clones the waypoints so reversing or offsetting the copy leaves the source route
        // untouched; Parent stays shared.
        Waypoints = new Vector3[other.Waypoints.Length];
        Array.Copy(other.Waypoints, Waypoints, other.Waypoints.Length);
        Parent = other.Parent;
    }

    #endregion


    #region Properties

    public string Name { get; private set; }
    public bool TwoWay { get; private set; }
    public Vector3[] Waypoints { get; private set; }
    public Router Parent { get; private set; }

    public bool IsEmpty 
    {
        get
        {
            return Waypoints == null || Waypoints.Length == 0;
        }
    }

    public Vector3 First
    {
        get
        {
            // An empty route reports Vector3.zero, so distance checks treat it as lying at the
            // world origin.
            return IsEmpty ? Vector3.zero : Waypoints[0];
        }
    }

    public Vector3 Last
    {
        get
        {
            return IsEmpty ? Vector3.zero : Waypoints[Waypoints.Length - 1];
        }
    }

    #endregion


    #region Public Methods

    public void Reverse()
    {
        Array.Reverse(Waypoints);
    }

    public void Orientate(Transform transform)
    {
        // Reverses when the last waypoint is nearer, so the path always starts at the end closest
        // to the transform.
        if ((Last - transform.position).sqrMagnitude < (First - transform.position).sqrMagnitude)
        {
            Reverse();
        }

        // Now stagger it randomly so lines have a bit of natural irregularity
        var laneOffset = (TwoWay ? TrafficController.Instance.StreetWidth * 0.25f : 0);
        var randomOffset = laneOffset + TrafficController.Instance.StreetWidth * UnityEngine.Random.Range(-0.125f, 0.125f);
        for (int i = 0; i < Waypoints.Length; ++i)
        {
            Waypoints[i] += Right(i) * (randomOffset + TrafficController.Instance.StreetWidth * UnityEngine.Random.Range(-0.05f, 0.05f));
        }
    }

    public int UpdateWaypoint(Vector3 position, int waypointIndex)
    {
        // The last index has no next waypoint, so it and any out-of-range index come back
        // unchanged.
        if (waypointIndex < 0 || waypointIndex >= Waypoints.Length - 1)
        {
            return waypointIndex;
        }

        var d1 = (position - Waypoints[waypointIndex]).sqrMagnitude;
        var d2 = (position - Waypoints[waypointIndex + 1]).sqrMagnitude;

        // Advances by one only when within a quarter street width of the current waypoint; width 8
        // gives radius 2, compared as a squared distance of 4.
        var maxSqrD = TrafficController.Instance.StreetWidth * 0.25f;
        maxSqrD *= maxSqrD;

        return d1 < maxSqrD ? waypointIndex + 1 : waypointIndex;
    }

    public Vector3 Forward(int index)
    {
        if (Waypoints.Length <= 1 || index < 0 || index >= Waypoints.Length)
            return Vector3.forward;
        // The final waypoint reuses the direction of the segment that leads into it.
        if (index == Waypoints.Length -1)
            index--;
        return (Waypoints[index + 1] - Waypoints[index]).normalized;
    }

    public Vector3 Forward(Vector3 position, int index)
    {
        if (Waypoints.Length <= 1 || index < 0 || index >= Waypoints.Length)
            return Vector3.forward;
        // Unlike Forward(index), this points from the given position toward the waypoint, not
        // along a segment.
        return (Waypoints[index] - position).normalized;
    }

    public Vector3 Right(int index)
    {
        var f = Forward(index);
        // Swapping to (z, y, -x) turns the horizontal direction 90 degrees right; forward (0,0,1)
        // becomes (1,0,0).
        return new Vector3(f.z, f.y, -f.x);
    }

    public Vector3 Right(Vector3 position, int index)
    {
        var f = Forward(position, index);
        return new Vector3(f.z, f.y, -f.x);
    }

    public Route[] GetNextRoutes()
    {
        return Parent.GetNextRoutes(this);
    }

    public override bool Equals(object obj)
    {
        var other = obj as Route;
        // Compares parent and name only, so a reversed copy still equals its source route.
        return other != null && other.Parent.Equals(Parent) && other.Name.Equals(Name);
    }

    #endregion
}
