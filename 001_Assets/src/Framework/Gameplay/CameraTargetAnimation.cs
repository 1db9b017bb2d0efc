/*
 * Sways the object's rotation around its starting angles. The x and y axes each ease toward a
 * random angle within plus or minus maximumAngleOfRotation of the start, and when a segment's time
 * runs out, a new random target is picked starting from the angle reached. The two axes keep
 * separate timers, so they can have different periods. Nothing moves until startTime seconds after
 * Awake.
 */
using UnityEngine;

public class CameraTargetAnimation: MonoBehaviour
{
    public Vector2 maximumAngleOfRotation;
    /// <summary>
    /// Seconds per sway segment on each axis; both components must be non-zero because elapsed time
    /// is divided by them.
    /// </summary>
    public Vector2 rotationTime = Vector3.one;
    public float startTime;

    private Vector2 targetAngle;
    private Vector2 originalTargetAngle;
    /// <summary>
    /// Start angle of the current segment on each axis.
    /// </summary>
    private Vector3 eulerTemp;
    private Vector3 currentEuler;

    /// <summary>
    /// A value of -1 in an axis timer means the next frame starts a new segment on that axis.
    /// </summary>
    private float initialTimeX, initialTimeY, initialTime;
	
	void Awake()
	{
        //get the current x and y angle of rotation
         originalTargetAngle.x = transform.eulerAngles.x;
         originalTargetAngle.y = transform.eulerAngles.y;
         
         //random target on the x and y axes
         targetAngle.x = Random.Range(originalTargetAngle.x - maximumAngleOfRotation.x, originalTargetAngle.x + maximumAngleOfRotation.x);
         targetAngle.y = Random.Range(originalTargetAngle.y - maximumAngleOfRotation.y, originalTargetAngle.y + maximumAngleOfRotation.y); 
         
         //set up some initial value
         initialTimeX = -1;
         initialTimeY = -1;
         eulerTemp.x = originalTargetAngle.x;
         eulerTemp.y = originalTargetAngle.y;

         initialTime = Time.time;
	}

    void Update()
    {
        if (Time.time - initialTime < startTime)
        {
            return;
        }

        // Read back every frame so the z angle is kept as it is.
        currentEuler = transform.eulerAngles;

        if (initialTimeX < 0)
        {
            initialTimeX = Time.time;
        }

        if (initialTimeY < 0)
        {
            initialTimeY = Time.time;
        }
        
        //rotation in the x axis
        float time = Time.time - initialTimeX;
        // E.g. rotationTime.x of 2 with 1 second elapsed gives 0.5, halfway from the segment start
        // to the target; LerpAngle takes the shorter way around 360 degrees.
        float percentage = time / rotationTime.x;
        if (percentage > 1.0f) { percentage = 1.0f; } //clamp percentage
        currentEuler.x = Mathf.LerpAngle(eulerTemp.x, targetAngle.x, percentage);
        if (time >= rotationTime.x)
        {
            eulerTemp.x = currentEuler.x;
            targetAngle.x = Random.Range(originalTargetAngle.x - maximumAngleOfRotation.x, originalTargetAngle.x + maximumAngleOfRotation.x);

          initialTimeX = -1;
        }

        //rotation in the y axis
        time = Time.time - initialTimeY;
        percentage = time / rotationTime.y;
        if (percentage > 1.0f) { percentage = 1.0f; } //clamp percentage
        currentEuler.y = Mathf.LerpAngle(eulerTemp.y, targetAngle.y, percentage);
        if (time >= rotationTime.y)
        {
            eulerTemp.y = currentEuler.y;
            targetAngle.y = Random.Range(originalTargetAngle.y - maximumAngleOfRotation.y, originalTargetAngle.y + maximumAngleOfRotation.y);
          
          initialTimeY = -1;
        }

        transform.eulerAngles = currentEuler; //apply rotation we have calculated
    }
}
