// Stand-in for the Upsight SDK's UpsightAds component: no ad service here, so it does nothing.
using UnityEngine;

public class UpsightAds : MonoBehaviour {
}
