using System;
using UnityEngine;

/// <summary>
/// Camera that chases its target from behind, within a distance range and at a height.
/// </summary>
public class ChaseCam : MonoBehaviour
{
    [Serializable]
    public class Range
    {
        public float min = 5f;
        public float max = 7f;
    }

    public Range distanceLimits = new Range();
    public float height = 2f;
    public float damping = 6f;

    public Transform Target { get; set; }

    /// <summary>
    /// Runs in LateUpdate, after the target has moved for this frame; with no target the camera
    /// stays where it is.
    /// </summary>
    void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }

        Vector3 behind = transform.position - Target.position;
        // Height is ignored, so only the horizontal gap is clamped to the distance range; with the
        // defaults, a gap of 10 becomes 7 and a gap of 3 becomes 5.
        behind.y = 0;
        float distance = Mathf.Clamp(behind.magnitude, distanceLimits.min, distanceLimits.max);
        Vector3 wanted = Target.position - Target.forward * distance + Vector3.up * height;
        // At 60 fps the camera covers 1/60 × 6 = 10% of the gap each frame; Clamp01 stops slow
        // frames from overshooting.
        transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(Time.deltaTime * damping));
        transform.LookAt(Target.position);
    }
}
