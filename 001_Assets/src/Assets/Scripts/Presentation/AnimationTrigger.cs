/*
 * Plays a one-time animation and sound when the player's car enters this object's trigger
 * collider, then removes the trigger object. Awake forces the collider into trigger mode, turns
 * off automatic and looping playback, and subscribes to PauseEvent so the sound pauses and resumes
 * with the game while the player is inside.
 */
using UnityEngine;

public class AnimationTrigger : MonoBehaviour
{
    public Animation myanimation;

    public AudioSource audioSource;

    public string animationName;

    private bool isOnTrigger;

    private void Awake()
    {
        collider.isTrigger = true;
        myanimation.playAutomatically = false;
        myanimation[animationName].wrapMode = WrapMode.Once;
        audioSource.playOnAwake = false;
        audioSource.loop = false;
        EventBus.Instance.Subscribe<PauseEvent>(this);
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Compares the name of the colliding object's root, so a hit on any child collider of the
        // player car counts.
        if (Constants.PLAYER_GO_NAME.Equals(collider.transform.root.gameObject.name))
        {
            isOnTrigger = true;
            myanimation.Play();
            audioSource.Play();
            // The animation and audio objects are destroyed only after the clip's length so they
            // can finish; this trigger's own GameObject is destroyed at once.
            Destroy(myanimation.gameObject, audioSource.clip.length);
            Destroy(audioSource.gameObject, audioSource.clip.length);
            Destroy(this, audioSource.clip.length);
            Destroy(gameObject);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        isOnTrigger = false;
    }

    private void OnPauseEvent(object source, PauseEvent evt)
    {
        if (isOnTrigger && audioSource != null)
        {
            if (evt.PausedGame)
            {
                audioSource.Pause();
            }
            else
            {
                audioSource.Play();
            }
        }
    }
}
