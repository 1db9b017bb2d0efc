/*
 * Contract for objects exposing an original position and rotation, plus ResetTransform.
 */
using UnityEngine;

public interface IRepositionableObject
{
    Vector3 OriginalPosition { get; }
    Quaternion OriginalRotation { get; }
    void ResetTransform();
}
