/*
 * Builds and sets up the starting grid for a rush race. Before spawning, it marks the session race
 * type as Rush and moves the spawner to the path's start waypoint. It then adds an entry for the
 * player's car and, without challenge data, up to Oponents random opponents; each entry gets a
 * grid slot from Transformate. After spawning, it sets up the player's car, then each spawned
 * opponent with its own skin and difficulty, and merges their reflective materials into the
 * player's reflection. player, playerDAO, category, systemInfo and aiPlayers are filled in
 * OnPreSpawn and read in OnPostSpawn, so the two must run in that order, as Spawner.Spawn does.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Cart spawner.
/// </summary>
public class RushSpawner : Spawner
{
    private Player player;
    private PlayerDAO playerDAO;
    private Category category;
    private SystemInfo systemInfo;
    /// <summary>
    /// Starts empty, so in a challenge race, where it is never filled, OnPostSpawn sets up no
    /// opponents.
    /// </summary>
    private List<Player> aiPlayers = new List<Player>();


    /// <summary>
    /// A float, so a fractional value counts up to the next whole car: with 2.5 the loop below runs
    /// for 0, 1 and 2.
    /// </summary>
    public float Oponents
    {
        get;
        set;
    }

    protected override void OnPreSpawn()
    {
        if (playerDAO == null)
        {
            playerDAO = new PlayerDAO();
        }
        if (category == null)
        {
            category = new CategoryDAO().GetSkinCategory();
        }

        SessionManager.Instance.Set(Constants.RACE_TYPE, RaceType.Rush);
        if (SessionManager.Instance.Get<RaceType>(Constants.RACE_TYPE) != RaceType.Rush)
        {
            spawnables = new Spawnable[0];
            autoDestroy = true;
        }
        else
        {
            // Starts from the entries set in the inspector, so those are spawned as well, ahead of
            // the generated cars.
            List<Spawnable> _spawnables = new List<Spawnable>(spawnables);

            PathFinder.Waypoint start = PathFinder.Instance.GetStartWaypoint();
            transform.position = start.position;
            Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
            SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
            systemInfo = systemInfoDAO.GetSystemInfo();
            player = systemInfoDAO.GetPlayer();
            AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
            if (challenge == null)
            {
                // The whole list is kept because OnPostSpawn walks it and sets up each opponent
                // that was actually spawned.
                aiPlayers = playerDAO.GetRandomPlayers(player, race.Vehicle, -2, 1, 5);
                int spawnPosition = 0;
                _spawnables.Add(CreateSpawneable(Constants.PLAYER_GO_NAME, spawnPosition, player.Vehicle));
                spawnPosition = 0;
                // One opponent per grid slot from 1 upward: with 5 players returned and Oponents
                // 3, opponents 0 to 2 take slots 1 to 3, and the other two are never spawned.
                for (; spawnPosition < Mathf.Min(aiPlayers.Count, Oponents); spawnPosition++)
                {
                    _spawnables.Add(CreateSpawneable(aiPlayers[spawnPosition].Name, spawnPosition + 1, aiPlayers[spawnPosition].Vehicle));
                }
            }
            else
            {
                // A challenge race spawns only the player's car, whose vehicle comes from the
                // challenge metadata as a numeric id; int.Parse throws on text that is not a
                // number, and Spawn then logs the error.
                if (challenge.IsChallenger)
                {
                    Vehicle vehicle = new VehicleDAO().GetVehicle(int.Parse(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE)));
                    _spawnables.Add(CreateSpawneable(Constants.PLAYER_GO_NAME, 0, vehicle));
                }
                else
                {
                    Vehicle vehicle = new VehicleDAO().GetVehicle(int.Parse(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGED_VEHICLE)));
                    _spawnables.Add(CreateSpawneable(Constants.PLAYER_GO_NAME, 0, vehicle));
                }
            }
            // The grid transforms are already children of the spawner, so this turns the whole
            // grid around the start waypoint together with the spawner.
            transform.localRotation = Quaternion.LookRotation(start.forward);
            spawnables = _spawnables.ToArray();
        }
    }

    protected override void OnPostSpawn(Dictionary<string, GameObject> spawnedObjects)
    {
        // Everything below indexes the player's car.
        DesignByContract.Check.Require(spawnedObjects.ContainsKey(Constants.PLAYER_GO_NAME), "Player vehicle cannot be instanciated");

        Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
        // The skin the player applied to this vehicle, looked up in the skin category loaded in
        // OnPreSpawn.
        Item skin = playerDAO.GetAppliedItemByCategory(player, player.Vehicle, category);
        GameObject playerObject = spawnedObjects[Constants.PLAYER_GO_NAME];
        // No race is passed, so the player's difficulty is not set.
        SetupVehicle(player, playerObject, true, 0, skin);
        // Its material list is extended below with the opponents' reflective materials.
        DynamicReflection2 reflex = VehicleLoader.SetupReflection(playerObject, 256);

        // With no camera, or no object tagged MainCamera, it returns here: the player's car stays
        // kinematic as SetupVehicle left it, no opponent is set up and the weather gets no target.
        if (Camera.allCameras.Length == 0)
        {
            return;
        }

        GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");

        if (mainCamera == null)
        {
            return;
        }

        playerObject.rigidbody.isKinematic = false;
        // Physics may now move the player's car only vertically.
        playerObject.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

        int spawnPosition = 1;
        List<Material> reflectionMaterials = new List<Material>(reflex.materialList);
        // Seeded with the player's skin ID so that no opponent wears the player's skin while
        // another one is free.
        List<int> skins = new List<int>();
        skins.Add(skin.ID);
        VehicleDAO vehicleDAO = new VehicleDAO();
        // Handicap shrinks as the order gap grows: with HANDICAP 0.2, race vehicle order 5 and
        // player order 3 it is 0.2 / 2 = 0.1; with equal order it is 0.
        float order = Mathf.Abs(race.Vehicle.Order - player.Vehicle.Order);
        float handicap = order > 0 ? Constants.HANDICAP / order : 0;
        foreach (Player aiPlayer in aiPlayers)
        {
            if (spawnedObjects.ContainsKey(aiPlayer.Name))
            {
                List<Skin> skins2 = vehicleDAO.GetVehicleSkins(aiPlayer.Vehicle);
                // PickUnusedSkin adds the chosen ID to skins, so the next opponent avoids it too.
                Skin skin2 = PickUnusedSkin(skins2, skins);
                SetupVehicle(aiPlayer, spawnedObjects[aiPlayer.Name], false, spawnPosition, skin2, race, handicap);
                reflectionMaterials.AddRange(VehicleLoader.FindReflexionMaterials(spawnedObjects[aiPlayer.Name]));
                spawnPosition++;
            }
        }
        reflex.materialList = reflectionMaterials.ToArray();
        Weather.Instance.Target = playerObject.transform;
    }

    /// <summary>
    /// Grid slot by index: x is -4 for even and +4 for odd slots, z grows by 12 for odd slots and
    /// 25 per row, so 0 → (-4, 0), 1 → (4, 12), 2 → (-4, 25), 3 → (4, 37) relative to the spawner.
    /// </summary>
    private Transform Transformate(int index)
    {
        Transform t = new GameObject().transform;
        t.parent = transform;
        t.position = transform.position + new Vector3((index % 2) * 8 - 4, PathFinder.Instance.GetStartWaypoint().position.y + 0.1f, (index % 2) * 12 + (index / 2) * 25);
        t.localScale = Vector3.one;
        return t;
    }

    private Spawnable CreateSpawneable(string name, int position, Vehicle vehicle)
    {
        return new Spawnable()
        {
            name = name,
            transform = Transformate(position),
            prefab = Resources.Load(vehicle.ItemPath + "Race", typeof(GameObject)) as GameObject
        };
    }

    private void SetupVehicle(Player player, GameObject vehicle, bool withReflection, int spawnPosition, Item skin, Race race = null, float handicap = 0)
    {
        // The car stays kinematic unless the caller frees it, as OnPostSpawn does for the player's
        // car.
        vehicle.rigidbody.isKinematic = true;

        // A car counts as AI when its player's Id differs from the stored system player's Id.
        bool isAI = !(systemInfo.Player.Id == player.Id);

        VehicleLoader.LoadWheels(player, player.Vehicle, vehicle);
        VehicleLoader.LoadVehicleSkin(player.Vehicle, skin, vehicle, withReflection, true);

        VehicleImprovementHelper improvements = new VehicleImprovementHelper(player);

        RusherVehicleFacade facade = vehicle.GetComponent<RusherVehicleFacade>();
        facade.pilotType = isAI ? RusherVehicleFacade.PilotType.AI : RusherVehicleFacade.PilotType.Human;
        facade.player = player;
        facade.breakingTime = improvements.BreakingTime;
        facade.maneuverability = improvements.Maneuverability;
        facade.maxSteerAngle = improvements.MaxSteerAngle;
        facade.speedFactor = improvements.SpeedFactor;
        facade.timeFactor = improvements.TimeFactor;
        facade.spawnPosition = spawnPosition;
        if (race != null)
        {
            // Example: difficulty 0.5 with handicap 0.1 in a challenge race gives 0.5 + 0.1 +
            // 0.075 = 0.675.
            facade.difficulty = race.Difficulty + handicap + (race.Type == Race.RaceType.Challenge ? 0.075f : 0);
        }

        // Fix spawn position
        WheelCollider wheel = vehicle.GetComponentInChildren<WheelCollider>();
        if (wheel != null)
        {
            Vector3 vehiclePosition = vehicle.transform.position;
            // Puts the body so the wheel's bottom sits the margin above height zero: wheel centre
            // 0.3 below the body and radius 0.35 give y = 0.75 for an AI car, and the player's car
            // starts a metre higher.
            vehiclePosition.y = (vehicle.transform.position.y - wheel.transform.position.y) + wheel.radius + (isAI ? 0.1f : 1.1f);
            vehicle.transform.position = vehiclePosition;
        }
    }

}
