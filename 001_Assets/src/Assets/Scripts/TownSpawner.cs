/*
 * Spawns the player's car in the town. OnPreSpawn adds an entry at the spawner's x and z, at
 * height 0 and with the spawner's rotation. OnPostSpawn frees the car's rigidbody apart from X and
 * Z movement and sets the car up as human-driven, with its skin and stats. It then asks the
 * traffic controller for 10 cars. The player is read from SystemInfoDAO once in each phase.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// City spawner.
/// </summary>
public class TownSpawner : Spawner
{
    protected override void OnPreSpawn()
    {
        List<Spawnable> _spawnables = new List<Spawnable>(spawnables);

        _spawnables.Add(CreateSpawneable(Constants.PLAYER_GO_NAME, new SystemInfoDAO().GetPlayer()));

        spawnables = _spawnables.ToArray();
    }

    protected override void OnPostSpawn(Dictionary<string, GameObject> spawnedObjects)
    {
        GameObject playerObject = spawnedObjects[Constants.PLAYER_GO_NAME];

        playerObject.rigidbody.isKinematic = false;
        playerObject.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

        SetupVehicle(new SystemInfoDAO().GetPlayer(), playerObject, true, 0);

        TrafficController.Instance.Spawn(10);
    }

    private Spawnable CreateSpawneable(string name, Player player)
    {
        Spawnable spawnable = new Spawnable();
        spawnable.name = name;
        spawnable.transform = new GameObject().transform;
        // A new, unparented GameObject holds only the pose for Spawning to copy.
        spawnable.transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        spawnable.transform.rotation = transform.rotation;
        spawnable.prefab = Resources.Load(player.Vehicle.ItemPath + "Race", typeof(GameObject)) as GameObject;
        return spawnable;
    }

    private void SetupVehicle(Player player, GameObject vehicle, bool withReflection, int spawnPosition)
    {
        vehicle.rigidbody.isKinematic = true;

        VehicleLoader.LoadWheels(player, player.Vehicle, vehicle);
        // The skin the player applied to this vehicle, looked up in the skin category.
        Item skin = new PlayerDAO().GetAppliedItemByCategory(player, player.Vehicle, new CategoryDAO().GetSkinCategory());
        VehicleLoader.LoadVehicleSkin(player.Vehicle, skin, vehicle, withReflection, true);

        VehicleImprovementHelper improvements = new VehicleImprovementHelper(player);

        RusherVehicleFacade facade = vehicle.GetComponent<RusherVehicleFacade>();
        facade.pilotType = RusherVehicleFacade.PilotType.Human;
        facade.player = player;
        // Each stat maps a 0–1 improvement value onto its range: 0 gives the minimum, 1 the
        // maximum, 0.5 the midpoint.
        facade.breakingTime = Constants.MIN_BREAKING_TIME + (Constants.MAX_BREAKING_TIME - Constants.MIN_BREAKING_TIME) * improvements.Grip;
        facade.maneuverability = Constants.MIN_MANEUVERABILITY + (Constants.MAX_MANEUVERABILITY - Constants.MIN_MANEUVERABILITY) * improvements.Aerodynamic;
        facade.maxSteerAngle = Constants.MIN_STEER_ANGLE + (Constants.MAX_STEER_ANGLE - Constants.MIN_STEER_ANGLE) * improvements.Suspension;
        facade.speedFactor = Constants.MIN_SPEED_FACTOR + (Constants.MAX_SPEED_FACTOR - Constants.MIN_SPEED_FACTOR) * improvements.Speed;
        facade.timeFactor = Constants.MIN_TIME_FACTOR + (Constants.MAX_TIME_FACTOR - Constants.MIN_TIME_FACTOR) * improvements.Acceleration;
        facade.spawnPosition = spawnPosition;

        // Fix spawn position
        WheelCollider wheel = vehicle.GetComponentInChildren<WheelCollider>();
        if (wheel != null)
        {
            Vector3 vehiclePosition = vehicle.transform.position;
            // Same placement as in the rush spawner with a 0.12 margin: wheel centre 0.3 below the
            // body and radius 0.35 give y = 0.77.
            vehiclePosition.y = (vehicle.transform.position.y - wheel.transform.position.y) + wheel.radius + 0.12f;
            vehicle.transform.position = vehiclePosition;
        }
    }
}
