/*
 * Pairs one wheel's transform and collider with ground-contact data exposed through Hit and
 * IsGrounded; IsGrounded starts false.
 */
using UnityEngine;

[System.Serializable]
public class WheelInfo
{
	public Transform transform;
	public WheelCollider collider;

    private WheelHit hit;
	private bool isGrounded;
	private Transform wheel;

    #region Getters/Setters
    public WheelHit Hit
    {
        get { return hit; }
        set { hit = value; }
    }

    public bool IsGrounded
    {
        get { return isGrounded; }
        set { isGrounded = value; }
    }

    public Transform Wheel
    {
        get
        {
            // Found on first use as the child named Wheel under the transform's first child, then
            // cached. It stays null while transform is null.
            if (wheel == null && transform != null)
                wheel = transform.GetChild(0).Find("Wheel");

            return wheel;
        }
        private set
        {
            wheel = value;
        }
    }
    #endregion

	public WheelInfo() : this(null, null) {
	}

	public WheelInfo(Transform transform, WheelCollider collider) {
		this.transform = transform;
		this.collider = collider;
		this.isGrounded = false;
	}
}
