/*
 * Tracks a vehicle's progress round the track defined by the children of the scene object named
 * "_Waypoints". Each frame, Update compares the distances to the current and next waypoint. It
 * steps the index forward when the vehicle is nearer the next one while moving with the path, or
 * back while moving against it. It also counts laps, raising OnLapFinished at each finished lap.
 * ChangePath swaps in another path such as a shortcut, and the remaining members place, start or
 * stop the car and expose the tracking state.
 */
using System;
using UnityEngine;

public class FollowWaypoints : MonoBehaviour
{
    public event LapFinished OnLapFinished;
    public delegate void LapFinished(GameObject vehicle, int lap);
    
    public Transform[] MainPath { get { return mainPath; } }
    public Transform[] CurrentPath { get { return currentPath; } }
    public bool IsOnAShortCut { get { return isOnAShortCut; } }
    public bool IsRightDirection { get { return rightDirection; } }
    public int CurrentWaypointIndex { get { return currentWaypointIndex; } }
    
    // Compute percentage from 0 to 100
    public int RunningPercentage {
        get
        {
            if(currentPath == null)
            {
                return 0;
            }
            
            // On a shortcut, the index saved by ChangePath is measured against the main path
            // length. Integer division truncates, so index 37 of 150 gives 24.
            if(isOnAShortCut)
            {
                return previousWaypointIndex * 100 / mainPath.Length;
            }
            else
            {
                return currentWaypointIndex * 100 / currentPath.Length;
            }
        }
    }
    
    public int LapCount { get { return lapCount; } }
    
    public Vector3 CurrentWaypoint { get { return currentWaypoint; } }
    public Vector3 Direction { get { return direction; } }
    
    public int WaypointCount { get { return mainPath.Length; } }

    private Transform[] currentPath;
    private Transform[] mainPath;
    private Rigidbody rigidbodyVehicle;
    private Vector3 nextWaypoint;
    private Vector3 currentWaypoint;
    private Vector3 direction;
    private int currentWaypointIndex;
    private int previousWaypointIndex;
    /// <summary>
    /// Net steps taken backward; a lap only finishes once the same number of forward steps have
    /// cancelled them.
    /// </summary>
    private int backCountIndex;
    /// <summary>
    /// Starts at 1. Stepping back past the start drops it to 0, and the next forward step restores
    /// it to 1 without raising the event.
    /// </summary>
    private int lapCount = 1;
    private bool isOnAShortCut;
    /// <summary>
    /// Set on reaching the second-to-last waypoint, so crossing index 0 counts as a lap only after
    /// most of the path was driven.
    /// </summary>
    private bool completeLap;
    private bool rightDirection = true;
    private CarPhysics carController;

    void Awake()
    {
        GetWaypoints();
        rigidbodyVehicle = transform.root.rigidbody;
        carController = GetComponent<CarPhysics>();
        currentWaypointIndex = 0;
        rightDirection = true;
    }

    void Update()
    {
        if(currentPath == null)
        {
            return;
        }
        
        // Is that a Waypoint down there ?
        if(currentWaypoint.magnitude > nextWaypoint.magnitude && rightDirection)
        {
            currentWaypointIndex++;
            
            if(backCountIndex > 0)
            {
                backCountIndex--;
            }
            
            if(lapCount >= 1 && currentWaypointIndex == currentPath.Length - 2)
            {
                completeLap = true;
            }
            
            currentWaypointIndex = GetIndexWaypoint(currentWaypointIndex);
            
            // Finish lap
            if(lapCount >= 1 && currentWaypointIndex == 0 && mainPath == currentPath && backCountIndex == 0 && completeLap)
            {
                lapCount ++;
                completeLap = false;
                
                if(OnLapFinished != null)
                {
                    OnLapFinished(gameObject, lapCount);
                }
            }
            
            if(lapCount < 1)
            {
                lapCount ++;
            }
        }
        else if(currentWaypoint.magnitude < nextWaypoint.magnitude && !rightDirection)
        {
            if(currentWaypointIndex == 0)
            {
                // Stepping back from index 0 crosses the start line backwards, so the lap count
                // goes down.
                lapCount --;
            }
            
            currentWaypointIndex --;
            
            currentWaypointIndex = GetIndexWaypoint(currentWaypointIndex);
            
            backCountIndex ++;
        }
        
        UpdateWaypointPositions();
        
        // A positive velocity component along the segment toward the next waypoint counts as the
        // right direction.
        rightDirection = Vector3.Dot(rigidbodyVehicle.velocity, direction) > 0;
    }
    
    private void GetWaypoints()
    {
        GameObject pathObject = GameObject.Find("_Waypoints");
        
        if(pathObject != null)
        {
            Transform[] pathTransforms = pathObject.GetComponentsInChildren<Transform>();
            // GetComponentsInChildren returns the parent first, so it is skipped and only its
            // descendants become waypoints. Without the object, currentPath stays null and Update
            // does nothing.
            mainPath = new Transform[pathTransforms.Length -1];
            
            for (int i = 1; i < pathTransforms.Length; i++)
            {
                mainPath[i - 1] = pathTransforms[i];
            }
            
            currentPath = mainPath;
        }
    }
    
    private void UpdateWaypointPositions()
    {
        int nextWaypointIndex = GetIndexWaypoint(currentWaypointIndex + 1);
        Vector3 p1 = currentPath[nextWaypointIndex].position;
        Vector3 p0 = currentPath[currentWaypointIndex].position;
        
        // Waypoints are flattened to the vehicle's height before conversion, so height differences
        // don't affect the distance check. The direction below keeps the full world difference.
        nextWaypoint = transform.InverseTransformPoint(new Vector3(p1.x, transform.position.y, p1.z));
        currentWaypoint = transform.InverseTransformPoint(new Vector3(p0.x, transform.position.y, p0.z));
        
        direction = currentPath[nextWaypointIndex].transform.position - currentPath[currentWaypointIndex].transform.position;
    }
    
    /// <summary>
    /// Get Array Index Circular
    /// </summary>
    /// <returns>The waypoint.</returns>
    /// <param name="index">Index.</param>
    private int GetIndexWaypoint(int index)
    {
        if(currentPath == null)
        {
            return 0;
        }
            
        // Wraps the index into the path. With 10 waypoints, 12 gives 2, -3 gives 7, and -10 gives
        // 10, which recurses to 0.
        if(index >= 0)
        {
            return index % currentPath.Length;
        }
    
        return GetIndexWaypoint(currentPath.Length - (Mathf.Abs(index) % currentPath.Length));
    }
    
    public void ChangePath(Transform[] newPath, int intersectionWaypoint)
    {
        // The previous index is kept for RunningPercentage while the new path is active. A path
        // whose first transform differs from the main path's first counts as a shortcut, and
        // newPath must not be empty.
        currentPath = newPath;
        
        previousWaypointIndex = currentWaypointIndex;
        
        currentWaypointIndex = intersectionWaypoint;
        
        isOnAShortCut = !newPath[0].Equals(mainPath[0]);
    }
    
    public void Restart()
    {
        // Moving forward, the car is reset onto the current waypoint; moving backward, onto the
        // next one. In both cases it faces that waypoint's forward.
        if(rightDirection)
        {
            transform.position = currentPath[currentWaypointIndex].position;
            transform.forward = currentPath[currentWaypointIndex].forward;    
        }
        else
        {
            int nextWaypointIndex = GetIndexWaypoint(currentWaypointIndex + 1);
            transform.position = currentPath[nextWaypointIndex].position;
            transform.forward = currentPath[nextWaypointIndex].forward;
        }
    }
    
    public void StartCar()
    {
        // This uses the rigidbody on this object, while the direction check in Update reads the
        // root's rigidbody cached in Awake.
        carController.enabled = true;
        rigidbody.WakeUp();
    }
    
    public void Stop()
    {
        carController.enabled = false;
        rigidbody.velocity = Vector3.zero;
        rigidbody.Sleep();
    }
    
    public Transform GetWaypointAt(int index)
    {
        if(currentPath != null)
        {
            return currentPath[GetIndexWaypoint(index)];
        }
        
        return null;
    }
    
    public Vector3 DirectionAtWaypoint()
    {
        return transform.position - GetWaypointAt(currentWaypointIndex).position;
    }
    
    public float WaypointPositionDotFoward()
    {
        // Projects the waypoint-to-vehicle offset onto the waypoint's right axis, giving a signed
        // sideways distance: positive to the right, negative to the left.
        return Vector3.Dot(DirectionAtWaypoint(), GetWaypointAt(currentWaypointIndex).transform.right);
    }
}
