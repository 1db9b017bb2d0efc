using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Router : MonoBehaviour
{
    #region Properties

    public Route[] Routes { get; private set; }

    #endregion


    #region Unity Methods

    /// <summary>
    /// Children are grouped by the first letter of their name, and each run of adjacent children
    /// sharing it becomes one route. A third character of 's' (any case) marks the route two-way.
    /// Names shorter than three characters make Substring throw. Non-adjacent runs with the same
    /// letter become separate routes with the same name.
    /// </summary>
    void Awake()
    {
        var tempRoutes = new List<Route>();

        var tempTwoWay = false;
        var tempName = string.Empty;
        var tempList = new List<Transform>();

        for (int i = 0; i < transform.childCount; ++i)
        {
            var t = transform.GetChild(i);

            if (!tempName.Equals(t.name.Substring(0, 1)))
            {
                if (tempList.Count > 0)
                {
                    // Within a group, the waypoint order is the children's name order, not their
                    // order in the hierarchy.
                    tempList.Sort((c1, c2) => c1.name.CompareTo(c2.name));
                    tempRoutes.Add(new Route(tempName, tempTwoWay, tempList.Select(c => c.position).ToArray(), this));
                    tempList.Clear();
                }

                tempName = t.name.Substring(0, 1);
                tempTwoWay = "s".Equals(t.name.Substring(2, 1).ToLower());
            }

            tempList.Add(t);
        }

        // The last group has no following letter change to flush it, so it is added here.
        if (tempList.Count > 0)
        {
            tempList.Sort((c1, c2) => c1.name.CompareTo(c2.name));
            tempRoutes.Add(new Route(tempName, tempTwoWay, tempList.Select(c => c.position).ToArray(), this));
        }

        Routes = tempRoutes.ToArray();
    }

    #endregion


    #region Public Methods

    /// <summary>
    /// Gets the nearest route from the given position.
    /// </summary>
    /// <returns>
    /// The route.
    /// </returns>
    /// <param name='position'>
    /// Vehicle's position.
    /// </param>
    public Route GetRoute(Vector3 position)
    {
        Route route = null;
        var sqrDistance = float.PositiveInfinity;
        foreach (var r in Routes)
        {
            // Check distance to both waypoints (start and end) 
            // and choose the nearest route
            var sqrDistanceA = (r.First - position).sqrMagnitude;
            var sqrDistanceB = (r.Last - position).sqrMagnitude;
            var minSqrDistance = Mathf.Min(sqrDistanceA , sqrDistanceB);
            // The null check makes sure some route is picked. This returns null only when Routes
            // is empty.
            if (route == null || minSqrDistance < sqrDistance)
            {
                route = r;
                sqrDistance = minSqrDistance;
            }
        }
        return route;
    }

    /// <summary>
    /// Gets the two-way routes that can follow the current route.
    /// </summary>
    /// <returns>
    /// The next routes.
    /// </returns>
    /// <param name='currentRoute'>
    /// Current route.
    /// </param>
    public Route[] GetNextRoutes(Route currentRoute)
    {
        if (currentRoute == null || currentRoute.Name == null)
            return null;

        var position = transform.position;
        // if the position is closer to the first waypoint,
        // someone has tried to ask us for the next route which we don't have
        if ((position - currentRoute.First).sqrMagnitude < (position-currentRoute.Last).sqrMagnitude)
        {
            return null;
        }

        var possibleRoutes = new List<Route>();
        foreach (var route in Routes)
        {
            // Only two-way routes with a different name are offered, so a vehicle never takes its
            // own route again.
            if (currentRoute.Name.Equals(route.Name))
            {
                // same route, don't list
            }
            else if (!route.TwoWay)
            {
                // one way, don't list
            }
            else
            {
                possibleRoutes.Add(route);
            }
        }

        // These are the routes the AI can take when it comes to the end of the line
        return possibleRoutes.ToArray();
    }

    #endregion
}
