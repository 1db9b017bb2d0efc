/*
 * Drives the camera's Animation component from gameplay events. Awake checks that each of the four
 * clip names refers to an existing clip, then subscribes to spawn and vehicle-initialized events,
 * and those handlers add subscriptions on specific objects. Once the rush spawner reports the
 * player object, nitro and accelerator start and stop events from that object blend in the nitroIn
 * or nitroOut clip. Once the human vehicle initializes, its collision-enter events blend in the
 * shock clip.
 */
using System;
using DesignByContract;
using UnityEngine;

/// <summary>
/// High level abstraction of the camera animations, use to set animations and blends.
/// </summary>
[RequireComponent(typeof (Animation))]
public class CameraAnimations : MonoBehaviour
{
    public string idle;
    public string shock;
    public string nitroIn;
    public string nitroOut;

    /// <summary>
    /// Set only for the human vehicle and used here as a flag: while it is null, Update leaves the
    /// idle clip's speed alone.
    /// </summary>
    private IRusherVehicleEngine engine;
    
    void Awake()
    {
        Check.Require(
            !String.IsNullOrEmpty(idle) && animation[idle] != null, 
            "Idle animation not found");

        Check.Require(
            !String.IsNullOrEmpty(shock) && animation[shock] != null, 
            "Shock animation not found");

        Check.Require(
            !String.IsNullOrEmpty(nitroIn) && animation[nitroIn] != null, 
            "NitroIn animation not found");

        Check.Require(
            !String.IsNullOrEmpty(nitroOut) && animation[nitroOut] != null, 
            "NitroOut animation not found");

        EventBus.Instance.Subscribe<SpawnEvent>(this);
        EventBus.Instance.Subscribe<VehicleInitializedEvent>(this);
    }

    void OnSpawnEvent(object source, SpawnEvent evt)
    {
        // Only the rush spawner's event is handled, and only when it carries the player object, so
        // other spawns add no nitro or accelerator subscriptions.
        if (evt.Source is RushSpawner && evt.SpawnedObejcts.ContainsKey(Constants.PLAYER_GO_NAME))
        {
            GameObject player = evt.SpawnedObejcts[Constants.PLAYER_GO_NAME];

            EventBus.Instance.Subscribe<NitroStopEvent>(player, this);
            EventBus.Instance.Subscribe<NitroStartEvent>(player, this);
            
            EventBus.Instance.Subscribe<AcceleratorStopEvent>(player, this);
            EventBus.Instance.Subscribe<AcceleratorStartEvent>(player, this);
        }
    }

    void Update()
    {
        if (engine == null) { return; }

        // Runs every frame once the engine is known, holding the idle clip at its current time.
        animation[idle].speed = 0f;
    }

    private void OnVehicleInitializedEvent(object source, VehicleInitializedEvent evt)
    {
        if (evt.RusherVehicle.IsHuman)
        {
            engine = evt.RusherVehicle.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);

            EventBus.Instance.Subscribe<CollisionEvent>(evt.RusherVehicle.Transform.gameObject, this);
        }
    }

    private void OnCollisionEvent(object source, CollisionEvent evt)
    {
        // Only the start of a contact triggers the shock clip.
        if (evt.Enter)
        {
            animation.Blend(shock);
        }
    }

    private void OnNitroStartEvent(object source, NitroStartEvent evt)
    {
        Debug.LogWarning("Nitro Start Camera Animations");
        animation.Blend(nitroIn);
    }

    private void OnNitroStopEvent(object source, NitroStopEvent evt)
    {
        animation.Blend(nitroOut);
    }

    /// <summary>
    /// Accelerator input reuses the nitro clips.
    /// </summary>
    private void OnAcceleratorStartEvent(object source, AcceleratorStartEvent evt)
    {
        animation.Blend(nitroIn);
    }

    private void OnAcceleratorStopEvent(object source, AcceleratorStopEvent evt)
    {
        animation.Blend(nitroOut);
    }
}
