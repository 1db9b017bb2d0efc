/*
 * Keeps a physics prop frozen at its starting local pose until a trigger-layer collider touches
 * it, then lets it move while that contact lasts. It puts the prop back when reset or disabled,
 * and a reset requested during contact waits until the trigger exits. Hitting a destroy-layer
 * collider whose root carries the player name plays a one-shot sound.
 */
using UnityEngine;

public class IndestructibleObject : MonoBehaviour, IRepositionableObject
{
    public LayerMask layerTrigger;
    public LayerMask layerDestroy;
	
	public AudioClip audioClip;
	
	public float autoDestroyTime;
	
	private Vector3 _Position  = Vector3.zero;
    private Quaternion _Rotation = Quaternion.identity;
	private bool collisionStay = false;
	private bool delayedReset = false;
	
    public Vector3 OriginalPosition
    {
        get
        {
            return _Position;
        }
    }

    public Quaternion OriginalRotation
    {
        get
        {
            return _Rotation;
        }
    }

    public void ResetTransform()
    {
		// The reset is deferred, and OnTriggerExit replays it once the contact ends.
		if(collisionStay)
		{
			delayedReset = true;
			return;
		}	
		
        if(rigidbody != null)
		{
			rigidbody.isKinematic = true;
			rigidbody.Sleep();
		}
        
        transform.localPosition = OriginalPosition;
        transform.localRotation = OriginalRotation;
    }
	
	private void Awake()
	{
		_Position = transform.localPosition;
		_Rotation = transform.localRotation;
		
		if(rigidbody != null)
		{
			rigidbody.isKinematic = true;
			rigidbody.Sleep();
		}
		
        // GetComponentInChildren also searches this object itself, and only the first Light found
        // is removed.
        Light light = GetComponentInChildren<Light>();

        if(light != null)
		{
			Destroy(light);
		}	
	}
	private void OnDisable()
	{
		ResetTransform();
	}
	
	private void OnTriggerEnter(Collider collider)
	{
		// This is exact equality, not a mask test. Layer 8 gives 256, which matches a mask holding
		// only layer 8 but not one that also holds layer 9 (768).
		if((1 << collider.gameObject.layer) == layerTrigger.value)
		{
			collisionStay = true;
			rigidbody.isKinematic = false;
			rigidbody.WakeUp();
		}
	}
	private void OnTriggerExit(Collider collider)
	{	
		if((1 << collider.gameObject.layer) == layerTrigger.value)
		{
			// The body is frozen again only when its collisions are disabled; otherwise it keeps
			// simulating after the exit.
			if(!rigidbody.detectCollisions)
			{
				rigidbody.isKinematic = true;
				rigidbody.Sleep();
			}
			
			collisionStay = false;
			
			if(delayedReset)
			{
				delayedReset = false;
				ResetTransform();
			}
		}
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		if((1 << collision.gameObject.layer) == layerDestroy.value && collision.transform.root.name.Equals(Constants.PLAYER_GO_NAME))
		{
			AudioFXs.Instance.PlayOneShot(audioClip);
		}
	}
}
