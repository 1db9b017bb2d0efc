/*
 * Toggles the camera between a chase view and a view fixed to the player's car. Awake caches the
 * ChaseCam and subscribes to spawn events so that the player's RusherVehicle is known. Switch()
 * flips to whichever view is not active, and Switch(view) forces one, with AsphaltView and CarView
 * doing the moves. The chase camera's enabled flag is the only record of the current view.
 */
using System;
using UnityEngine;

/// <summary>
/// Allow player to switch camera view between Asphalt and Car views.
/// </summary>
[RequireComponent(typeof (ChaseCam))]
public class CameraSwitch : MonoBehaviour
{
    private ChaseCam chaseCam;
    /// <summary>
    /// Null until a spawn event carries the player object; a switch before that throws inside the
    /// view methods, and Switch(view) reports false.
    /// </summary>
    private RusherVehicle vehicle;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        EventBus.Instance.Subscribe<SpawnEvent>(this);

        chaseCam = GetComponent<ChaseCam>();
    }

    private void OnSpawnEvent(object source, SpawnEvent evt)
    {
        if (evt.SpawnedObejcts.ContainsKey(Constants.PLAYER_GO_NAME))
        {
            GameObject player = evt.SpawnedObejcts[Constants.PLAYER_GO_NAME];

            vehicle = player.GetComponent<RusherVehicle>();
        }
    }

    /// <summary>
    /// Switch the camera view.
    /// </summary>
    /// <returns>
    /// The current camera view.
    /// </returns>
    public SystemInfo.CameraViews Switch()
    {
        try
        {
            if (chaseCam.enabled)
            {
                // An enabled chase camera means the car view is active, so Asphalt is tried; if it
                // fails, the view stays Car.
                return Switch(SystemInfo.CameraViews.Asphalt) ? SystemInfo.CameraViews.Asphalt : SystemInfo.CameraViews.Car;
            }
            else
            {
                return Switch(SystemInfo.CameraViews.Car) ? SystemInfo.CameraViews.Car : SystemInfo.CameraViews.Asphalt;
            }
        }
        catch (Exception)
        {
            return SystemInfo.CameraViews.Car;
        }
    }

    /// <summary>
    /// Force camera view.
    /// </summary>
    /// <param name="cameraView">The desidered camera view.</param>
    public bool Switch(SystemInfo.CameraViews cameraView)
    {
        try
        {
            // The root of the chase target is what the camera is parented to, so it follows the
            // whole car hierarchy.
            Transform car = chaseCam.Target.root;

            if (cameraView == SystemInfo.CameraViews.Asphalt)
            {
                this.AsphaltView(car);
            }
            else
            {
                this.CarView(car);
            }

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private void AsphaltView(Transform car)
    {
        // A disabled MonoBehaviour gets no per-frame callbacks, so the chase camera stops moving
        // the camera while it rides on the car.
        chaseCam.enabled = false;

        this.transform.position = chaseCam.Target.position;
        this.transform.rotation = chaseCam.Target.rotation;
        this.transform.parent = car;

        vehicle.Hide();
    }

    private void CarView(Transform car)
    {
        // Places the camera behind the target at the minimum chase distance before the chase
        // camera resumes; e.g. target at (0,0,10) facing +z with a minimum of 5 gives (0,0,5).
        this.transform.position = chaseCam.Target.position - chaseCam.Target.forward * chaseCam.distanceLimits.min;

        chaseCam.enabled = true;

        vehicle.Show();
    }
}
