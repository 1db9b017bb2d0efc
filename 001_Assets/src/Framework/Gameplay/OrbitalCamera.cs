/*
 * Keeps the orbit as yaw, pitch and distance. The gesture handlers attached in OnEnable change
 * these values, and LateUpdate turns them into a camera position each frame. The camera circles a
 * point height units above the tagged vehicle, or above the world origin when there is none. Lock
 * makes the drag and pinch handlers leave the orbit alone, and touching pauses auto rotation
 * during an unlocked touch.
 */
using UnityEngine;
using RenreTo.Gestures;

/// <summary>
/// The garage camera: orbits the garage vehicle (tag "Vehicles"); a drag turns it, a pinch zooms, and it turns
/// slowly by itself when auto rotation is on. Locked, it ignores the touches (a menu page is shown).
/// </summary>
public class OrbitalCamera : MonoBehaviour
{
    public float distance = 6.0f;
    public float minDistance = 4.0f;
    public float maxDistance = 9.0f;
    public float height = 1.0f;
    public float dragSpeed = 0.3f;
    public float autoRotationSpeed = 5.0f;
    public float minPitch = 5.0f;
    public float maxPitch = 60.0f;

    private float yaw = 30.0f;
    private float pitch = 15.0f;
    private bool touching;

    public bool Lock { get; set; }

    public bool AutoRotation { get; set; }

    void Awake()
    {
        AutoRotation = true;
    }

    void OnEnable()
    {
        InstallEvents();
        InstallPinch();
    }

    void OnDisable()
    {
        UninstallEvents();
        UninstallPinch();
    }

    public void InstallEvents()
    {
        // Removing first means repeated calls never attach the same handler twice, because
        // removing an absent handler from a C# event does nothing.
        UninstallEvents();
        GestureSystem.SharedInstance.OnDrag += OnDrag;
        GestureSystem.SharedInstance.OnTouchBegan += OnTouchBegan;
        GestureSystem.SharedInstance.OnTouchEnded += OnTouchEnded;
    }

    public void UninstallEvents()
    {
        GestureSystem.SharedInstance.OnDrag -= OnDrag;
        GestureSystem.SharedInstance.OnTouchBegan -= OnTouchBegan;
        GestureSystem.SharedInstance.OnTouchEnded -= OnTouchEnded;
    }

    public void InstallPinch()
    {
        UninstallPinch();
        GestureSystem.SharedInstance.OnPinch += OnPinch;
    }

    public void UninstallPinch()
    {
        GestureSystem.SharedInstance.OnPinch -= OnPinch;
    }

    public void OnTouchBegan(TouchBeganEvent e)
    {
        // A touch that begins while locked leaves auto rotation running until that touch ends.
        touching = !Lock;
    }

    public void OnTouchEnded(TouchEndedEvent e)
    {
        touching = false;
    }

    public void OnDrag(DragEvent e)
    {
        if (Lock)
        {
            return;
        }
        yaw += e.Touch.DeltaPosition.x * dragSpeed;
        // Example: pitch 15, DeltaPosition.y 20 and dragSpeed 0.3 give 9, and the result stays
        // within 5 to 60.
        pitch = Mathf.Clamp(pitch - e.Touch.DeltaPosition.y * dragSpeed, minPitch, maxPitch);
    }

    private void OnPinch(PinchEvent e)
    {
        if (!Lock)
        {
            // Example: distance 6 and Delta 100 give 5, so a positive Delta brings the camera
            // closer, always within 4 to 9.
            distance = Mathf.Clamp(distance - e.Delta * 0.01f, minDistance, maxDistance);
        }
    }

    void LateUpdate()
    {
        if (AutoRotation && !touching)
        {
            yaw += autoRotationSpeed * Time.deltaTime;
        }

        GameObject vehicle = GameObject.FindGameObjectWithTag("Vehicles");
        Vector3 target = (vehicle != null ? vehicle.transform.position : Vector3.zero) + Vector3.up * height;
        Quaternion rotation = Quaternion.Euler(pitch, yaw, 0);
        // Steps back from the target along the rotated forward axis, so a positive pitch lifts the
        // camera above the target.
        transform.position = target - rotation * Vector3.forward * distance;
        transform.LookAt(target);
    }
}
