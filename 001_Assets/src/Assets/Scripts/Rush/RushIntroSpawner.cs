/*
 * Sets up the intro rush race. Before spawning, it marks the session as a Rush race and moves the
 * spawner onto the path's start waypoint. It then builds the human player and a list of random AI
 * opponents, and adds one spawnable per car on a staggered two-column grid. After spawning, it
 * configures each spawned car's wheels, skin and driving facade, picks opponent skins with
 * PickUnusedSkin, merges the opponents' reflective materials into the player's reflection and
 * points the weather at the player car. OnPostSpawn and SetupVehicle read the player field that
 * OnPreSpawn sets, so the pre-spawn step must run first.
 */
using System;
using System.Collections.Generic;
using DesignByContract;
using UnityEngine;

public class RushIntroSpawner : Spawner
{
    /// <summary>
    /// Upper bound on how many opponents get spawned. The loop in OnPreSpawn compares it as a
    /// float, so 2.5 lets three opponents through.
    /// </summary>
    public float Oponents { get; set; }
    
    private Player player;
    /// <summary>
    /// Filled in OnPreSpawn and walked again in OnPostSpawn, where only opponents actually spawned
    /// under their name get configured.
    /// </summary>
    private List<Player> aiPlayers = new List<Player>();
    
    protected override void OnPreSpawn()
    {
        SessionManager.Instance.Set(Constants.RACE_TYPE, RaceType.Rush);
        
        if(SessionManager.Instance.Get<RaceType>(Constants.RACE_TYPE) != RaceType.Rush)
        {
            // With an empty array and autoDestroy set, a non-Rush race spawns nothing.
            spawnables = new Spawnable[0];
            autoDestroy = true;
            return;
        }
        
        List<Spawnable> spawnableList = new List<Spawnable>(spawnables);
        
        PathFinder.Waypoint start = PathFinder.Instance.GetStartWaypoint();
        
        // Every grid slot built by Transformate is offset from this position.
        transform.position = start.position;
        
        player = new Player() { Id = 2112, Name = "IntroRace", Vehicle = new VehicleDAO().GetVehicleByName("Cheetah SC DTM") };
        aiPlayers = new PlayerDAO().GetRandomPlayers(player, new VehicleDAO().GetVehicleByName("Silverback Razor DGE"), -2, 1, 5);
        
        int i = 0;
        // The player takes slot 0, with x offset -4 and z offset 0.
        spawnableList.Add(CreateSpawneable(Constants.PLAYER_GO_NAME, i++, player));
        
        i = 0;
        // Opponents take slots 1, 2, 3 and so on, and i stops at the smaller of the returned count
        // and Oponents.
        for (; i < Mathf.Min(aiPlayers.Count, Oponents); i++)
        {
            spawnableList.Add(CreateSpawneable(aiPlayers[i].Name, i + 1, aiPlayers[i]));
        }
        
        // The slot transforms are children of the spawner, so turning it to face the start
        // direction turns the whole grid too.
        transform.localRotation = Quaternion.LookRotation(start.forward);
        spawnables = spawnableList.ToArray();
    }
    
    protected override void OnPostSpawn(Dictionary<string, GameObject> spawnedObjects)
    {
        // Everything below configures the player car, so spawning must have produced it under the
        // player name.
        Check.Require(spawnedObjects.ContainsKey(Constants.PLAYER_GO_NAME), "Player vehicle cannot be instanciated");
        
        Race race = SessionManager.Instance.Get<Race>(Constants.RACE);
        Item skin = new VehicleDAO().GetSkinByName(new VehicleDAO().GetVehicleByName("Cheetah SC DTM"), "Cheetah SC DTM Skin01");
        
        GameObject vehicle = spawnedObjects[Constants.PLAYER_GO_NAME];
        // Only the player gets reflection support, and since no race is passed, its difficulty is
        // left untouched.
        SetupVehicle(player, vehicle, true, 0, skin);
        
        DynamicReflection2 dynamicReflection = null;
        
        dynamicReflection = VehicleLoader.SetupReflection(vehicle, 256);
        
        // Without any camera, or without one tagged MainCamera, the method stops here: opponents
        // stay unconfigured, the player keeps the kinematic body set by SetupVehicle and the
        // weather target is not set.
        if(Camera.allCameras.Length == 0)
        {
            return;
        }
            
        GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
            
        if(mainCamera == null)
        {
            return;
        }

        // SetupVehicle made the body kinematic; here the player car is released but pinned in X
        // and Z, so it only moves vertically.
        vehicle.rigidbody.isKinematic = false;
        vehicle.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        
        int spawnPosition = 1;
            
        List<Material> reflections = new List<Material>(dynamicReflection.materialList);
        // Skin IDs already taken, starting with the player's, passed to PickUnusedSkin for each
        // opponent.
        List<int> usedSkins = new List<int>();
        usedSkins.Add(skin.ID);
        VehicleDAO dao = new VehicleDAO();
        
        Vehicle playerVehicle = new VehicleDAO().GetVehicleByName("Silverback Razor DGE");
        // The handicap shrinks as the order gap between the opponents' vehicle and the player's
        // grows: a gap of 2 gives HANDICAP / 2, a gap of 4 gives HANDICAP / 4, and equal order
        // gives 0.
        float delta = Mathf.Abs(playerVehicle.Order - player.Vehicle.Order);
        float vehicleOrderHandicap = (delta > 0) ? (Constants.HANDICAP / delta) : (0);

        foreach (var oponent in aiPlayers)
        {
            if(spawnedObjects.ContainsKey(oponent.Name))
            {
                List<Skin> skins = dao.GetVehicleSkins(oponent.Vehicle);
                Skin oponentSkin = PickUnusedSkin(skins, usedSkins);
                
                SetupVehicle(oponent, spawnedObjects[oponent.Name], false, spawnPosition, oponentSkin, race, vehicleOrderHandicap);
                reflections.AddRange(VehicleLoader.FindReflexionMaterials(spawnedObjects[oponent.Name]));
                
                // Positions count only opponents actually spawned, starting at 1 after the
                // player's 0.
                ++spawnPosition;
            }
        }

        // The player's reflection now also covers the opponents' reflective materials.
        dynamicReflection.materialList = reflections.ToArray();
        
        SingletonBehaviour<Weather>.Instance.Target = vehicle.transform;
    }
    
    private Transform Transformate(int index)
    {
        // Creates a new child GameObject as the slot marker. Even indices go in the x = -4 column,
        // odd ones at x = +4 with a 12 unit stagger, and each pair of indices moves 25 units along
        // z (integer division). Index 0 gives (-4, 0), 1 gives (4, 12), 2 gives (-4, 25) and 3
        // gives (4, 37) in x and z. The y offset adds the start waypoint's height plus 0.1 to the
        // spawner's own height.
        Transform transform = new GameObject().transform;
        
        transform.parent = this.transform;
        transform.position = this.transform.position + new Vector3(index % 2 == 0 ? -4 : 4, PathFinder.Instance.GetStartWaypoint().position.y + 0.1f, (index % 2 == 0 ? 0 : 12) + (index / 2 *  25));        
        transform.localScale = Vector3.one;

        return transform;
    }
    
    private Spawnable CreateSpawneable(string name, int position, Player player)
    {
        // The prefab is loaded from Resources at the vehicle's item path with "Race" appended.
        return new Spawnable()
        {
            name = name,
            transform = Transformate(position),
            prefab = (GameObject) Resources.Load(player.Vehicle.ItemPath + "Race", typeof(GameObject))
        };
    }

    private void SetupVehicle(Player player, GameObject vehicle, bool withReflection, int spawnPosition, Item skin, Race race = null, float handicap = 0)
    {
        vehicle.rigidbody.isKinematic = true;
        
        // Any player whose Id differs from the intro player's is driven as AI.
        bool isBossIA = this.player.Id != player.Id;
        
        VehicleLoader.LoadWheels(player, player.Vehicle, vehicle);
        VehicleLoader.LoadVehicleSkin(player.Vehicle, skin, vehicle, withReflection, true);
        
        // The facade's driving stats all come from the improvement helper built for this player.
        VehicleImprovementHelper helper = new VehicleImprovementHelper(player);
        RusherVehicleFacade facade = vehicle.GetComponent<RusherVehicleFacade>();
        facade.pilotType = isBossIA ? RusherVehicleFacade.PilotType.AI : RusherVehicleFacade.PilotType.Human;
        facade.player = player;
        facade.breakingTime = helper.BreakingTime;
        facade.maneuverability = helper.Maneuverability;
        facade.maxSteerAngle = helper.MaxSteerAngle;
        facade.speedFactor = helper.SpeedFactor;
        facade.timeFactor = helper.TimeFactor;
        facade.spawnPosition = spawnPosition;
        
        if(race != null)
        {
            // Only calls that pass a race set the difficulty, to 0.95 plus the handicap.
            facade.difficulty = 0.95f + handicap;
        }
        
        WheelCollider wheel = vehicle.GetComponentInChildren<WheelCollider>();
        
        if(wheel != null)
        {
            Vector3 position = vehicle.transform.position;
            // Sets the height from the body-to-wheel offset plus the wheel radius, plus 0.1 for AI
            // or 1.1 for the player. For example, body y 5, wheel y 4.6 and radius 0.35 give 0.4 +
            // 0.35 + 1.1 = 1.85 for the player.
            position.y = (vehicle.transform.position.y - wheel.transform.position.y + wheel.radius) + (isBossIA ? .1f : 1.1f);
            vehicle.transform.position = position;
        }
    }
}
