/*
 * Empty component that requires an UpsightAds component on the same GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(UpsightAds))]
public class UpsightListener : MonoBehaviour {

}
