/*
 * Spins this object about the world up axis from one-finger horizontal drags, then keeps it
 * turning with a per-frame decaying speed while no finger touches the screen.
 */
using UnityEngine;
using RenreTo.Gestures;

public class GameObjectRotation : MonoBehaviour
{
    public enum Spin { Clockwise, Counterclockwise, Off }

    private GestureSystem gestureSystem;

    public float initialAngle = 130;
    public float inertia = 0.9f;
    public float minRotationSpeed = 0.2f;
    public float maxRotationSpeed = 15.0f;
    public Spin inicialSpin = Spin.Off;

    private Vector2 lastDragDelta = Vector2.zero;
    private float degPerScreen;

    void Awake()
    {
        // One full screen-width drag maps to 360 degrees; on a 1080 pixel wide screen, each pixel
        // is about 0.33 degrees.
        degPerScreen = 360f / Screen.width;
        gestureSystem = GestureSystem.SharedInstance;
        gestureSystem.OnDrag += OnDrag;

        // A starting spin seeds the delta at the minimum speed, which inertia does not decay, so
        // the object turns steadily until dragged.
        if (inicialSpin == Spin.Clockwise) {
            lastDragDelta = new Vector2(-minRotationSpeed, -minRotationSpeed);
        } else if (inicialSpin == Spin.Counterclockwise) {
            lastDragDelta = new Vector2(minRotationSpeed, minRotationSpeed);
        }
    }

    void OnDestroy()
    {
        gestureSystem.OnDrag -= OnDrag;
    }

    void Update()
    {
        if(gestureSystem.TouchCount == 0)
        {
            DoInertia();
        }
    }

    void DoInertia()
    {
        // Decay stops once both components are at or below minRotationSpeed, so the object keeps
        // turning at the remaining speed. For example, 10 with inertia 0.9 becomes 9, then 8.1,
        // one step per frame.
        if(Mathf.Abs(lastDragDelta.x) > minRotationSpeed || Mathf.Abs(lastDragDelta.y) > minRotationSpeed)
        {
            lastDragDelta *= inertia;
        }

        Rotate(lastDragDelta);
    }

    void Rotate(Vector2 delta)
    {
        transform.Rotate(Vector3.up, -delta.x, Space.World);
    }

    void OnDrag(DragEvent e)
    {
        if(gestureSystem.TouchCount != 1)
        {
            return;
        }

        // Drags with more than one finger were rejected above. Each component is clamped to plus
        // or minus maxRotationSpeed, and only x turns the object.
        lastDragDelta = e.Touch.DeltaPosition * degPerScreen;

        if(Mathf.Abs(lastDragDelta.x) > maxRotationSpeed || Mathf.Abs(lastDragDelta.y) > maxRotationSpeed)
        {
            lastDragDelta = new Vector2(Mathf.Clamp(lastDragDelta.x, -maxRotationSpeed, maxRotationSpeed), Mathf.Clamp(lastDragDelta.y, -maxRotationSpeed, maxRotationSpeed));
        }

        Rotate(lastDragDelta);
    }

    public void ResetRotation()
    {
        transform.eulerAngles = new Vector3(0, initialAngle, 0);
    }
}
