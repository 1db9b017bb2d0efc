/*
 * Destroys its own game object as soon as the component wakes.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
  private void Awake()
  {
    DestroyObject(this.gameObject);
  }
}
