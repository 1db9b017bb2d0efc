/*
 * Turns single-finger gestures on a GUI widget into edits of the Customizer's active layer.
 * InstallEvents hooks touch-began, touch-ended and drag. A touch claims its finger, and if a
 * camera ray hits the target layer, the hit's texture coordinate is recorded and editing starts.
 * Each drag re-casts the ray and applies the current mode, then renders: move follows the change
 * in texture coordinate, while rotate and scale follow horizontal finger travel. Lifting the
 * claimed finger ends editing and renders once more. Destroyer destroys its GameObject on the
 * first Update after destroyNow is set.
 */
using UnityEngine;
using RenreTo.Gestures;
using RenreTo.GUI;

public class CustomizerController : MonoBehaviour
{
    public enum CustomizationMode
    {

        None,
        Move,
        Rotate,
        ScaleX,
        ScaleY,
        ScaleXY
    }

    public LayerMask layer;

    private CustomizationMode mode = CustomizationMode.None;

    /// <summary>
    /// Changing mode drops any gesture in progress, so the next touch has to start a new one.
    /// </summary>
    public CustomizationMode Mode
    {
        get
        {
            return mode;
        }

        set
        {

            mode = value;
            isEditing = false;
            touchId = -1;
        }
    }

    private Customizer customizer;

    /// <summary>
    /// Assigning a customizer also drops the gesture in progress.
    /// </summary>
    public Customizer Customizer
    {
        get
        {
            return customizer;
        }

        set
        {

            customizer = value;
            isEditing = false;
            touchId = -1;

        }
    }

    private RaycastHit hit;

    /// <summary>
    /// Texture coordinate of the previous hit; (-1,-1) marks that the last drag missed.
    /// </summary>
    private Vector2 lastUV;

    private Vector2 lastScreenPosition;

    private bool isEditing = false;

    public bool IsEditing
    {
        get
        {
            return isEditing;
        }
    }

    private Widget gestureWidget;

    /// <summary>
    /// Null is ignored; the widget is kept so UninstallEvents can unhook the same handlers.
    /// </summary>
    public void InstallEvents(Widget w)
    {

        if (w != null)
        {
            gestureWidget = w;
            gestureWidget.OnTouchBegan += OnTouchBegan;
            gestureWidget.OnTouchEnded += OnTouchEnded;
            gestureWidget.OnDrag += OnDrag;
        }
    }

    public void UninstallEvents(Widget w)
    {
        if (gestureWidget == null)
        {
            return;
        }


        gestureWidget.OnTouchBegan -= OnTouchBegan;
        gestureWidget.OnTouchEnded -= OnTouchEnded;
        gestureWidget.OnDrag -= OnDrag;
    }

    public float moveSpeed = 0.01f;

    public float rotationSpeed = 10;

    public float scaleSpeed = 0.1f;

    public float minScale = 0.01f;

    public float maxScale = 5.0f;

    /// <summary>
    /// Finger being followed, or -1 when none is.
    /// </summary>
    private int touchId = -1;

    public void OnTouchBegan(TouchBeganEvent e)
    {

        if (touchId >= 0 || mode == CustomizationMode.None)
        {
            return;
        }

        // The finger is claimed before the raycast. A touch that misses therefore still blocks
        // other fingers until it ends, while its drags are ignored because isEditing stays false.
        touchId = e.Touch.FingerId;
        // Touch y is flipped against the screen height for ScreenPointToRay, whose origin is
        // bottom-left.
        Vector2 cursorPosition = new Vector2(
            e.Touch.Position.x,
            GUIManager.GetScreenHeight() - e.Touch.Position.y);

        if (Physics.Raycast(camera.ScreenPointToRay(cursorPosition), out hit, float.PositiveInfinity, 1 << (int) layer))
        {
            lastScreenPosition = e.Touch.Position;
            lastUV = hit.textureCoord;
            isEditing = true;
        }

    }

    public void OnTouchEnded(TouchEndedEvent e)
    {

        if (touchId != e.Touch.FingerId)
        {
            return;
        }

        isEditing = false;
        touchId = -1;
        customizer.Render();
    }

    public void OnDrag(DragEvent e)
    {
        if (touchId != e.Touch.FingerId || !isEditing || customizer.ActiveLayer < 0)
        {
            return;
        }

        Vector2 cursorPosition = new Vector2(
            e.Touch.Position.x,
            GUIManager.GetScreenHeight() - e.Touch.Position.y);

        if (Physics.Raycast(camera.ScreenPointToRay(cursorPosition), out hit, float.PositiveInfinity, 1 << (int) layer))
        {
            // After a missed frame, restarts from the current hit so Move sees zero change instead
            // of a jump from (-1,-1).
            if (lastUV.x < 0 || lastUV.y < 0)
            {
                lastUV = hit.textureCoord;
            }



            switch (mode)
            {
                case CustomizationMode.None:
                {
                    break;
                }
                case CustomizationMode.Move:
                {

                    Move();
                    break;
                }
                case CustomizationMode.Rotate:
                {
                    Rotate(e.Touch.Position);
                    break;
                }
                case CustomizationMode.ScaleX:
                {
                    ScaleX(e.Touch.Position);
                    break;
                }
                case CustomizationMode.ScaleY:
                {
                    ScaleY(e.Touch.Position);
                    break;
                }
                case CustomizationMode.ScaleXY:
                {
                    ScaleXY(e.Touch.Position);
                    break;
                }

            }

            lastScreenPosition = e.Touch.Position;
            lastUV = hit.textureCoord;
        }
        else
        {
            lastUV = Vector2.one * -1;
        }

    }


    private void Move()
    {
        // Subtracts the texture-coordinate change: dragging from u 0.40 to 0.45 lowers Position.x
        // by 0.05.
        customizer.GetActiveLayer().Position -= hit.textureCoord - lastUV;
        customizer.Render();
    }

    /// <summary>
    /// Only horizontal travel counts, and sign times magnitude is just the negated distance. Moving
    /// 20 pixels right with rotationSpeed 10 and deltaTime 0.02 subtracts 4 from Rotation.
    /// </summary>
    private void Rotate(Vector2 currentScreenPosition)
    {

        float distance = currentScreenPosition.x - lastScreenPosition.x;
        float mod = Mathf.Abs(distance);

        float sign = -Mathf.Sign(distance);

        customizer.GetActiveLayer().Rotation += sign * mod * rotationSpeed * Time.deltaTime;
        customizer.Render();
    }

    /// <summary>
    /// Horizontal travel changes Scale.y, because the step runs along Vector2.up.
    /// </summary>
    private void ScaleX(Vector2 currentScreenPosition)
    {

        float distance = currentScreenPosition.x - lastScreenPosition.x;
        float mod = Mathf.Abs(distance);

        float sign = Mathf.Sign(distance);

        Vector2 val = customizer.GetActiveLayer().Scale + (Vector2.up * sign * mod * scaleSpeed * Time.deltaTime);

        // Clamps the magnitude to [minScale, maxScale] while keeping the sign, so a mirrored layer
        // stays mirrored. For example, -7 becomes -5 and 0.001 becomes 0.01; 0 also becomes 0.01,
        // since Mathf.Sign(0) is 1.
        val.x = Mathf.Sign(val.x) * Mathf.Clamp(Mathf.Abs(val.x), minScale, maxScale);
        val.y = Mathf.Sign(val.y) * Mathf.Clamp(Mathf.Abs(val.y), minScale, maxScale);


        customizer.GetActiveLayer().Scale = val;
        customizer.Render();
    }

    /// <summary>
    /// Same as ScaleX, but the step runs along Vector2.right, changing Scale.x.
    /// </summary>
    private void ScaleY(Vector2 currentScreenPosition)
    {

        float distance = currentScreenPosition.x - lastScreenPosition.x;
        float mod = Mathf.Abs(distance);

        float sign = Mathf.Sign(distance);
        Vector2 val = customizer.GetActiveLayer().Scale + (Vector2.right * sign * mod * scaleSpeed * Time.deltaTime);

        val.x = Mathf.Sign(val.x) * Mathf.Clamp(Mathf.Abs(val.x), minScale, maxScale);
        val.y = Mathf.Sign(val.y) * Mathf.Clamp(Mathf.Abs(val.y), minScale, maxScale);

        customizer.GetActiveLayer().Scale = val;
        customizer.Render();

    }

    private void ScaleXY(Vector2 currentScreenPosition)
    {


        float distance = currentScreenPosition.x - lastScreenPosition.x;
        float mod = Mathf.Abs(distance);

        float sign = Mathf.Sign(distance);

        Vector2 val = customizer.GetActiveLayer().Scale;

        // Steps along the current scale's direction so the aspect ratio holds until a clamp
        // applies: (2, 1) with a 0.1 step becomes about (2.089, 1.045). A zero scale has no
        // direction and is only lifted to (0.01, 0.01) by the clamp.
        val += val.normalized * (sign * mod * scaleSpeed * Time.deltaTime);

        val.x = Mathf.Sign(val.x) * Mathf.Clamp(Mathf.Abs(val.x), minScale, maxScale);
        val.y = Mathf.Sign(val.y) * Mathf.Clamp(Mathf.Abs(val.y), minScale, maxScale);

        customizer.GetActiveLayer().Scale = val;
        customizer.Render();

    }
}

/// <summary>
/// Lets other code remove an object by setting destroyNow; the destroy happens on the next Update.
/// </summary>
public class Destroyer : MonoBehaviour
{
    public bool destroyNow = false;

    private void Update()
    {

        if (destroyNow)
        {
            Destroy(gameObject);
        }

    }
}
