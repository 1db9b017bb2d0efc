/*
 * Awake subscribes to VehicleSelectedEvent, finds the InterfaceManager, and records a bitmask for
 * the "AirPlay" layer and this camera's starting culling mask. Each frame, if airplayCam is set,
 * it is moved to this camera's position and rotation. The first VehicleSelectedEvent unsubscribes
 * the handler.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GarageAirPlay : MonoBehaviour
{
    private InterfaceManager interfaceManager;

    private Transform airplayCam;

    private int garageLayers;

    private int airplayLayer;

    private void Awake()
    {
        EventBus.Instance.Subscribe<VehicleSelectedEvent>(this);

        interfaceManager = FindObjectOfType(typeof(InterfaceManager)) as InterfaceManager;
        // Shifting 1 by the layer index gives that layer's culling-mask bit; for example, layer 8
        // gives 256.
        airplayLayer = 1 << LayerMask.NameToLayer("AirPlay");
        garageLayers = camera.cullingMask;
    }
    // Update is called once per frame
    private void Update()
    {
        if (airplayCam != null)
        {
            airplayCam.position = transform.position;
            airplayCam.rotation = transform.rotation;
        }
    }

    private void OnVehicleSelectedEvent(object source, VehicleSelectedEvent e)
    {
        EventBus.Instance.Unsubscribe<VehicleSelectedEvent>(this);
    }
}
