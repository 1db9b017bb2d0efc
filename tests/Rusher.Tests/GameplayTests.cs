/*
 * Runs the race, garage and town code end to end inside xUnit facts, with no physics to move
 * anything. Each scene is built in code: the track, the logic objects, the Hud and the vehicle
 * prefabs. The builder is registered with Engine.AddScene and loaded through
 * Application.LoadLevel. Frames advance only through Engine.Step and Engine.Run, and the cars move
 * only when a test sets their positions, velocities or trigger messages. Results are read from
 * events the listener classes record off EventBus, from DAO reads of the saved game, and from
 * GUI.Drawn records. Every scenario first calls NewRace, which resets shared singletons and the
 * database, so prefabs and scenes must be built after it.
 */
extern alias host;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Rusher.Tests.Garage;

namespace Rusher.Tests
{
    // The race runtime on a track built as its scene would be: waypoints, the -Logic scene's RaceInfo and race modes with
    // their spawners, vehicle prefabs with their parts. Physics is inert here, so the tests move the cars along the route.
    public class GameplayTests
    {
        /// <summary>
        /// The three corners of a right triangle. Path p runs from Corners[p] to Corners[(p + 1) %
        /// 3], so Path01 goes up the z axis, Path02 runs along z = 300 and Path03 closes back to
        /// the origin.
        /// </summary>
        static readonly Vector3[] Corners = { new Vector3(0, 0, 0), new Vector3(0, 0, 300), new Vector3(300, 0, 300) };
        /// <summary>
        /// Route order is the index order. Drive picks a path with step / 10 % 3, so 30 steps make
        /// one lap of the three paths.
        /// </summary>
        static readonly string[] Paths = { "Path01", "Path02", "Path03" };

        // Fresh engine and database, a player with the first car and a skin (as RandomSkins leaves them); the race, on its seed route, in the session.
        static Race NewRace(Race.RaceType type)
        {
            ForgetZombies();
            // The save folder name includes the process id, so test processes running at once each
            // get their own database folder.
            NewPlayer(Path.Combine(Path.GetTempPath(), "rusher-gameplay-" + Environment.ProcessId), 0);
            // Only the in-memory Race gets the new Type; nothing here persists it. The object
            // placed in the session carries the change.
            Race race = new RaceDAO().GetRaces()[0];
            race.Type = type;
            SessionManager.Instance.Set(Constants.RACE, race);
            return race;
        }

        // The track scene: the PathFinder's paths Path01-03 (ten waypoints each, round a triangle) and one culling area.
        static void BuildTrack()
        {
            GameObject pathFinder = new GameObject("PathFinder");
            for (int p = 0; p < 3; p++)
            {
                GameObject path = Child(pathFinder, Paths[p]);
                for (int i = 0; i < 10; i++)
                {
                    // i / 10f covers 0 to 0.9, so the path's end corner is left out; the next
                    // path's Waypoint0 sits on that corner. For example, Path02 Waypoint3 is
                    // Lerp((0,0,300), (300,0,300), 0.3) = (90,0,300).
                    Child(path, "Waypoint" + i).transform.position = Vector3.Lerp(Corners[p], Corners[(p + 1) % 3], i / 10f);
                }
            }
            pathFinder.AddComponent<PathFinder>();
            CullingArea area = new GameObject("Area").AddComponent<CullingArea>();
            // The 1000 by 1000 area covers the whole 300-unit triangle, so no waypoint falls
            // outside it.
            area.size = new Vector3(1000, 100, 1000);
            area.content = Child(area.gameObject, "Content");
        }

        // The -Logic scene: RaceInfo and one object per race mode, each with its _RushSpawner.
        static void BuildLogic()
        {
            // The loaded resource object itself is changed, not an instantiated copy. Every
            // spawner below is given this same camera object.
            GameObject camera = Prefab("Test/Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraSwitch>();
            // GuiManager3D is created before the Hud, so the Gui buttons and labels the Hud adds
            // already have a manager in the scene.
            new GameObject("GuiManager3D", typeof(Camera), typeof(Fusion.Gui.GuiManager3D));
            BuildHud();
            new GameObject("RaceInfo").AddComponent<RaceInfo>();
            // Every mode gets a spawner, whatever the race type. The first race test expects the
            // unused EliminationRaceMode object to be gone after a Simple race starts.
            foreach (Type mode in new[] { typeof(SimpleRaceMode), typeof(EliminationRaceMode), typeof(ChallengeRaceMode) })
            {
                GameObject modeObject = new GameObject(mode.Name);
                // The spawner child is added before the mode component, so the mode finds its
                // _RushSpawner as soon as the mode is added.
                Child(modeObject, "_RushSpawner").AddComponent<RushSpawner>().camera = camera;
                modeObject.AddComponent(mode);
            }
        }

        // The race's Hud with the 3D widgets and text meshes its scene object holds (and its pause button, unless told).
        static void BuildHud(bool pause = true)
        {
            GameObject go = new GameObject("Hud");
            go.SetActive(false);
            Hud hud = go.AddComponent<Hud>();
            foreach (string name in new[] { "Hud3D", "Nitro/Object01", "Nitro/nitroalpha" })
            {
                // A name with a slash goes under the Nitro child, which the first such name
                // creates and the second finds. A name without one goes under the Hud itself.
                // IndexOf returns -1 for "Hud3D", so Substring(0) keeps the whole name, while
                // "Nitro/Object01" yields "Object01".
                Child(name.Contains("/") ? (go.transform.Find("Nitro") ?? Child(go, "Nitro").transform).gameObject : go, name.Substring(name.IndexOf('/') + 1))
                    .AddComponent<MeshRenderer>();
            }
            foreach (string name in new[] { "speed", "speedUnits", "Laps", "Position" })
            {
                Child(go, name).AddComponent<TextMesh>();
            }
            hud.hud = Child(go, "HudObject");
            hud.hudData = Child(go, "HudData");
            // With pause false the field stays null.
            // AHudWithNoPauseButtonIsStillSetUpWithTheRacesLaps checks that the Hud still sets up
            // without it.
            hud.pauseButton = pause ? Child(go, "Pause").AddComponent<Fusion.Gui.Button>() : null;
            hud.timeLabel = Child(go, "Time").AddComponent<Fusion.Gui.Label>();
            hud.notificationLabel = Child(go, "Notification").AddComponent<Fusion.Gui.Label>();
            hud.positionLabel = Child(go, "PositionLabel").AddComponent<Fusion.Gui.Label>();
            hud.lapsLabel = Child(go, "LapsLabel").AddComponent<Fusion.Gui.Label>();
            hud.speedValueLabel = Child(go, "Speed").AddComponent<Fusion.Gui.Label>();
            hud.nitroBarFull = Child(go, "NitroBar").AddComponent<Fusion.Gui.Label>();
            go.SetActive(true);
        }

        // A vehicle prefab (Resources/<ItemPath>Race) as the art would hold it: body, facade, wheels and named children.
        static void BuildVehiclePrefabs()
        {
            // This edits the prefab assets that Resources.Load returns. Each car instantiated
            // later from the same path therefore carries these components and children.
            foreach (Vehicle vehicle in new VehicleDAO().GetVehicles())
            {
                GameObject prefab = Prefab(vehicle.ItemPath + "Race");
                RusherVehicleFacade facade = prefab.AddComponent<RusherVehicleFacade>();
                // The curve maps gear to speed: gear 0 to 0, gear 1 to 80, gear 2 to 160 and gear
                // 3 to 240, interpolated between keys.
                facade.speedByGear = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 80), new Keyframe(2, 160), new Keyframe(3, 240));
                prefab.AddComponent<PlayerCar>();
                Child(prefab, "Shadow").AddComponent<Projector>();
                // An empty chunk array gives EngineSound nothing to play while keeping the
                // component present.
                Child(prefab, "EngineSound").AddComponent<EngineSound>().chunks = new EngineSound.SoundChunk[0];
                Child(prefab, "Body").AddComponent<MeshRenderer>();
                Child(prefab, "Lights");
                Child(prefab, "Target");
                facade.frontLeftWheel = Wheel(prefab, "FL");
                facade.frontRightWheel = Wheel(prefab, "FR");
                facade.rearLeftWheel = Wheel(prefab, "RL");
                facade.rearRightWheel = Wheel(prefab, "RR");
            }
        }

        /// <summary>
        /// Builds a wheel as a named child with a Model/Wheel grandchild and a WheelCollider on the
        /// wheel object. It returns the pair that the facade's wheel fields hold.
        /// </summary>
        static WheelInfo Wheel(GameObject prefab, string name)
        {
            GameObject wheel = Child(prefab, name);
            Child(Child(wheel, "Model"), "Wheel");
            return new WheelInfo(wheel.transform, wheel.AddComponent<WheelCollider>());
        }

        /// <summary>
        /// Returns the loaded asset rather than an instance, or null when nothing exists at that
        /// path.
        /// </summary>
        static GameObject Prefab(string path)
        {
            return (GameObject)Resources.Load(path, typeof(GameObject));
        }

        /// <summary>
        /// The child is parented under the given object, and Child returns it so that calls can be
        /// nested.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        // A race of the given type, spawned and started as RaceStart starts it when its intro ends (the save changed first, if asked).
        static Race StartedRace(Race.RaceType type, Action change = null)
        {
            Race race = NewRace(type);
            // The change runs before the prefabs and the scene are built, so whatever reads the
            // save while spawning sees the altered data.
            if (change != null) change();
            BuildVehiclePrefabs();
            // The builder runs when Track loads, not here. Engine.Run(0.2f) gives the load and the
            // spawners time to place the field before StartRace is called.
            Engine.AddScene("Track", () => { BuildTrack(); BuildLogic(); });
            Application.LoadLevel("Track");
            Engine.Run(0.2f);
            RaceInfo.Instance.StartRace();
            return race;
        }

        // A race started as the game starts it: the music player kept since the splash, the track's minimap camera, and on each
        // car RaceStart (its camera mount and one intro clip), whose intro hands over to RaceInfo.StartRace; the intro race and
        // the first race's story already seen.
        static Race RaceStartedByItsIntro(Race.RaceType type)
        {
            Race race = NewRace(type);
            // These rows are persisted before the track loads, so anything that checks them during
            // the intro already finds them.
            new StoryDAO().Persist(new Story(2));
            new StoryDAO().Persist(new Story(8));
            MusicManager music = new GameObject("_Music").AddComponent<MusicManager>();
            music.musicListFile = (TextAsset)Resources.Load("Music/MusicList", typeof(TextAsset));
            // The list object starts empty, and the file is left for the manager to read. The
            // single Step lets MusicManager run its first frame before the track scene replaces
            // the current one.
            music.musicList = new MusicManager.MusicList();
            Engine.Step();
            BuildVehiclePrefabs();
            foreach (Vehicle vehicle in new VehicleDAO().GetVehicles())
            {
                // RaceStart goes onto the prefab asset, so every car spawned from it carries its
                // own intro, camera mount and clip.
                GameObject intro = Child(Prefab(vehicle.ItemPath + "Race"), "RaceStart");
                Child(intro, "CameraMount");
                Animation clips = intro.AddComponent<Animation>();
                clips.clip = new AnimationClip();
                // The clip is registered under the name "Intro" as well as being set as the
                // default clip.
                clips.AddClip(clips.clip, "Intro");
                intro.AddComponent<RaceStart>();
            }
            Engine.AddScene("Track", () => { BuildTrack(); BuildLogic(); new GameObject("MinimapCamera", typeof(Camera), typeof(MinimapCamera)); });
            Application.LoadLevel("Track");
            // This runs much longer than StartedRace's 0.2 seconds, so the intros play through and
            // start the race themselves. The pause test relies on this when it checks that
            // RaceTime is above zero.
            Engine.Run(2f);
            return race;
        }

        static List<RusherVehicle> Vehicles()
        {
            // Only live vehicles are returned. A car destroyed by elimination or a lost duel drops
            // out of later calls, which is how the elimination test counts 5.
            return ((RusherVehicle[])UnityEngine.Object.FindObjectsOfType(typeof(RusherVehicle))).ToList();
        }

        // Puts the car on the waypoint that is `step` waypoints along the route from the start, and runs one frame.
        static void Drive(RusherVehicle vehicle, int step)
        {
            // Step 15 gives Path02 Waypoint5. Step 30 gives Path01 Waypoint0, the start, which
            // completes a lap, and step 31 begins the next lap at Path01 Waypoint1. Only the
            // position is set here, so callers step the engine themselves.
            PathFinder.Waypoint w = PathFinder.Instance.GetWaypoint(Paths[step / 10 % 3], step % 10);
            vehicle.transform.position = w.position;
        }

        /// <summary>
        /// Records race events in the order they arrive. Nothing in this file calls its handlers;
        /// they fire only once Listen subscribes the listener.
        /// </summary>
        class Listener
        {
            public List<object> Heard = new List<object>();
            void OnIndividualRaceFinishEvent(object source, IndividualRaceFinishEvent e) { Heard.Add(e); }
            void OnLapEvent(object source, LapEvent e) { Heard.Add(e); }
            void OnRaceFinishEvent(object source, RaceFinishEvent e) { Heard.Add(e); }
        }

        static Listener Listen()
        {
            Listener listener = new Listener();
            // The one-argument Subscribe is used here, unlike the per-car form in the nitro and
            // gear tests, so events from every car are recorded.
            EventBus.Instance.Subscribe<IndividualRaceFinishEvent>(listener);
            EventBus.Instance.Subscribe<LapEvent>(listener);
            EventBus.Instance.Subscribe<RaceFinishEvent>(listener);
            return listener;
        }

        // A returning player past the tutorial (stories 3, 4, 6, 7, 13, 14 and 17 seen) in the garage's main menu.
        static void InGarage(float money)
        {
            // NewRace is used only for its reset and new player. Removing the race from the
            // session leaves the garage with no race pending.
            NewRace(Race.RaceType.Simple);
            SessionManager.Instance.Remove(Constants.RACE);
            Player player = new SystemInfoDAO().GetPlayer();
            player.Money = money;
            PastTheTutorial(player, 3, 4, 6, 7, 13, 14, 17);
            // the splash's background load of the races, waited for as the splash's time would
            List<Race> before = Race.All;
            Race.LoadAllAsync();
            // Race.All is replaced by a new list when loading ends, so the check compares
            // references, not contents. The loop polls every 10 ms for at most 500 tries, about 5
            // seconds, and then goes on to the garage whether or not the list changed.
            for (int i = 0; i < 500 && ReferenceEquals(Race.All, before); i++) System.Threading.Thread.Sleep(10);
            StartGarage();
        }

        [Fact]
        public void TheRushScreenListsTheRacesOfATownAndBuysALockedOne()
        {
            InGarage(5000);
            TapOn("STORY");
            Race locked = new RaceDAO().GetRaceByOrder(2);
            // The first label drawn is skipped. The next four are the town's name and its races in
            // order, with the locked race (order 2) in third place.
            Assert.Equal(new[] { "DOWNTOWN", "Main Street", locked.Name, "Central Park" }, GUI.Drawn.Where(d => d.Kind == "Label").Skip(1).Take(4).Select(d => d.Text));
            // A state of 0 means the race is still locked. After the purchase below, it reads 1.
            Assert.Equal(0, locked.SimpleRaceModeState);

            TapOn(locked.Name);
            TapOn("# " + locked.Price);
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper());

            // For example, with a price of 1500 the player is left with 3500.
            Assert.Equal(5000 - locked.Price, new SystemInfoDAO().GetPlayer().Money);
            Assert.Equal(1, new RaceDAO().GetRaceByOrder(2).SimpleRaceModeState);
        }

        [Fact]
        public void StartingARaceShowsItsLoadingScreenThenAsksForTheTrack()
        {
            InGarage(5000);
            TapOn("STORY");
            Race race = new RaceDAO().GetRaceByOrder(1);
            // The toggle wanted is the first one drawn after the race's name label, so the toggles
            // of earlier races are not picked.
            GUIRecord toggle = GUI.Drawn.SkipWhile(d => d.Text != race.Name).First(d => d.Kind == "Toggle");
            TapOn(d => d == toggle);
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Race}"));

            // the loading screen with the race's data, then EmptyScene and the interstitial (closed at once), then the track
            Assert.NotNull(GUI.Drawn.FirstOrDefault(d => d.Texture == "GuiFinal/Loading/Background"));
            Assert.Subset(GUI.Drawn.Select(d => d.Text).ToHashSet(), new HashSet<string> { "DOWNTOWN", race.Name, "# " + race.HistoryReward,
                Localize.Instance.LocalizeKey("@{RacePanel.RaceType.SingleRace}").ToUpper() });
            Engine.Run(5);
            // The track cannot be downloaded in this setup. The flow stops on EmptyScene with the
            // download error message, keeps the Simple race in the session, and returns to _Garage
            // once Ok is tapped.
            Assert.Equal("EmptyScene", Application.loadedLevelName);
            Assert.Equal(Race.RaceType.Simple, SessionManager.Instance.Get<Race>(Constants.RACE).Type);
            Assert.NotNull(GUI.Drawn.FirstOrDefault(d => d.Text == Localize.Instance.LocalizeKey("@{SceneUtils.CannotDownloadScene_Message}")));
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Ok}"));
            Engine.Run(5);
            Assert.Equal("_Garage", Application.loadedLevelName);
        }

        [Fact]
        public void TheFreeRoamingScreenListsTheTownsAndTheirQuests()
        {
            InGarage(5000);
            TapOn("FREE ROAMING");

            Town town = new TownDAO().GetTowns()[0];
            List<string> texts = GUI.Drawn.Select(d => d.Text).ToList();
            Assert.Contains(town.Name, texts);
            foreach (Quest quest in new QuestDAO().GetQuestsByTown(town.Id))
            {
                Assert.Contains(Localize.Instance.LocalizeKey("@{FreeRoaming.TownPanel.Quest." + quest.Type + "}"), texts);
                // Each quest row must show its reward and its XP in exactly this format, for
                // example "Rewards   # 500 + 20XP".
                Assert.Contains("Rewards   # " + quest.Reward + " + " + quest.Xp + "XP", texts);
            }
            Assert.False(town.Enabled);
            // The first town is disabled, so its panel draws no Race button.
            Assert.DoesNotContain(Localize.Instance.LocalizeKey("@{Strings.Race}"), texts);
        }

        [Fact]
        public void TheFieldSpawnsAndEachCarIsAssembledFromItsParts()
        {
            StartedRace(Race.RaceType.Simple);

            List<RusherVehicle> field = Vehicles();
            // There is one human car and five AI cars. VehiclesRunning must match the number of
            // live vehicles at the start.
            Assert.Equal(6, field.Count);
            Assert.Equal(6, RaceInfo.Instance.VehiclesRunning);
            RusherVehicle player = field.Single(v => v.name == Constants.PLAYER_GO_NAME);
            Assert.True(player.IsHuman);
            Assert.NotNull(player.Get<IRusherVehiclePilot>(TiltToSteerPilot.NAME));
            Assert.All(field.Where(v => v != player), v => Assert.NotNull(v.Get<RusherVehicleAIPilot>(RusherVehicleAIPilot.NAME)));
            Assert.All(field, v => Assert.NotNull(v.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME)));
            Assert.All(field, v => Assert.Equal(Paths[0], v.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME).GetCurrentWaypoint().path));
            // Only the mode matching the race type survives the start; the other mode objects are
            // gone.
            Assert.Null(GameObject.Find("EliminationRaceMode"));
        }

        [Fact]
        public void LapsAndPositionsCountAndTheLastLapFinishesEachCarInTurn()
        {
            Race race = StartedRace(Race.RaceType.Simple);
            Listener listener = Listen();
            List<RusherVehicle> field = Vehicles();
            RusherVehicle player = field.Single(v => v.IsHuman);
            RusherVehicle rival = field.First(v => v.IsIA);

            for (int step = 1; step <= 30; step++)
            {
                // Step 30 puts the player back on Path01 Waypoint0, so exactly one LapEvent, lap
                // 1, must have been raised by then. The rival is still at the start and so counts
                // as behind the player.
                Drive(player, step);
                Engine.Step();
            }
            LapEvent lap = listener.Heard.OfType<LapEvent>().Single();
            Assert.Equal(player.gameObject, lap.Vehicle);
            Assert.Equal(1, lap.Lap);
            Assert.Equal(1, RaceInfo.Instance.GetPositionRace(player.gameObject));
            Assert.True(RaceInfo.Instance.IsBehindPlayer(rival));

            // The rival covers the whole race, 30 steps per lap. It finishes first, and
            // VehiclesRunning drops from 6 to 5.
            for (int step = 1; step <= 30 * race.Laps; step++)
            {
                Drive(rival, step);
                Engine.Step();
            }
            Assert.Equal(1, RaceInfo.Instance.GetPositionRace(rival.gameObject));
            IndividualRaceFinishEvent first = listener.Heard.OfType<IndividualRaceFinishEvent>().Single();
            Assert.Same(rival, first.Vehicle);
            Assert.Equal(1, first.Position);
            Assert.Equal(5, RaceInfo.Instance.VehiclesRunning);
            Assert.Equal(2, RaceInfo.Instance.GetPositionRace(player.gameObject));

            // The player resumes at step 31, where it stopped, and finishes second with a positive
            // time.
            for (int step = 31; step <= 30 * race.Laps; step++)
            {
                Drive(player, step);
                Engine.Step();
            }
            IndividualRaceFinishEvent second = listener.Heard.OfType<IndividualRaceFinishEvent>().Last();
            Assert.Same(player, second.Vehicle);
            Assert.Equal(2, second.Position);
            Assert.True(second.Time > 0);
            // The player's laps come as LapEvents 1 and 2, while its final crossing produces the
            // finish event seen above.
            Assert.Equal(new[] { 1, 2 }, listener.Heard.OfType<LapEvent>().Where(l => l.Vehicle == player.gameObject).Select(l => l.Lap));
        }

        [Fact]
        public void AFirstPlacePaysTheRewardAndUnlocksTheNextRace()
        {
            Race race = StartedRace(Race.RaceType.Simple);
            // The controller is created on its own, and its handler is called directly with
            // position 1 and a time of 75.
            EndRaceViewController end = new GameObject("EndRaceViewController").AddComponent<EndRaceViewController>();
            RusherVehicle player = Vehicles().Single(v => v.IsHuman);
            float money = new SystemInfoDAO().GetPlayer().Money;

            // as RaceStart hands the player's finish over when its fade ends
            WithItsRaceListReload(() => end.OnIndividualRaceFinishEvent(null, new IndividualRaceFinishEvent(player, 1, 75f)));

            Assert.Equal(money + race.HistoryReward, new SystemInfoDAO().GetPlayer().Money);
            // State 2 marks this race as won, and the race of the next order moves from locked to
            // 1.
            Assert.Equal(2, new RaceDAO().GetRace(race.ID).SimpleRaceModeState);
            Assert.Equal(1, new RaceDAO().GetRaceByOrder(race.Order + 1).SimpleRaceModeState);
        }

        // The free-roaming town Town01 as its scene holds it: the player's car (as TownSpawner leaves it), the Hud and a
        // quest's panel (its Quest as serialized there, its parts set up by setUp); the quest offered to the player is accepted.
        static RusherVehicle TownWithAcceptedSprint()
        {
            // A sprint panel needs only an EndPoint child besides the common parts.
            return TownWithAccepted<SprintQuestPanel>("SprintQuest", p => p.endPoint = Child(p.gameObject, "EndPoint"));
        }

        /// <summary>
        /// Builds Town01 with the player's own car, takes the car into the quest panel's trigger,
        /// and accepts the offer. The quest row comes from the path "Town01_" followed by the panel
        /// name, for example "Town01_SprintQuest".
        /// </summary>
        static RusherVehicle TownWithAccepted<T>(string questName, Action<T> setUp) where T : QuestPanel
        {
            NewRace(Race.RaceType.Simple);
            SessionManager.Instance.Remove(Constants.RACE);
            BuildVehiclePrefabs();
            Engine.AddScene("Town01", () =>
            {
                new GameObject("GuiManager3D", typeof(Camera), typeof(Fusion.Gui.GuiManager3D));
                BuildHud();
                new GameObject("MinimapCamera", typeof(Camera), typeof(MinimapCamera));
                GameObject camera = new GameObject("Camera", typeof(Camera));
                camera.tag = "MainCamera";
                // The car is instantiated from the prefab of the player's saved vehicle. It is
                // renamed to the player name so that GameObject.Find and the quest code can locate
                // it.
                GameObject car = (GameObject)UnityEngine.Object.Instantiate(Prefab(new SystemInfoDAO().GetPlayer().Vehicle.ItemPath + "Race"));
                car.name = Constants.PLAYER_GO_NAME;
                car.layer = LayerMask.NameToLayer("Vehicles");
                // The collider and the Vehicles layer are needed because the test sends the car's
                // collider through OnTriggerEnter messages.
                car.AddComponent<BoxCollider>();
                GameObject panel = new GameObject(questName);
                // The panel stays inactive until its quest, its text meshes and the setUp parts
                // are in place, so it first wakes up complete.
                panel.SetActive(false);
                T quest = panel.AddComponent<T>();
                quest.quest = new QuestDAO().GetQuestByPath("Town01_" + questName);
                Child(panel, "Title").AddComponent<TextMesh>();
                Child(panel, "Description").AddComponent<TextMesh>();
                setUp(quest);
                panel.SetActive(true);
            });
            Application.LoadLevel("Town01");
            Engine.Run(0.2f);
            RusherVehicle player = GameObject.Find(Constants.PLAYER_GO_NAME).GetComponent<RusherVehicle>();
            // The car is given a speed of 20 along z before it enters the trigger.
            player.Rigidbody.velocity = new Vector3(0, 0, 20);
            Engine.Step();

            // Sending OnTriggerEnter with the car's collider stands for the car driving into the
            // panel's zone. Engine.Run(1f) lets the offer appear before Accept is tapped.
            GameObject.Find(questName).SendMessage("OnTriggerEnter", player.collider);
            Engine.Run(1f);
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Accept}"));
            return player;
        }

        [Fact]
        public void ASprintQuestIsWonAtTheCheckpointAndPays()
        {
            RusherVehicle player = TownWithAcceptedSprint();
            float money = new SystemInfoDAO().GetPlayer().Money;
            GameObject checkpoint = new GameObject("Checkpoint", typeof(BoxCollider));
            checkpoint.layer = LayerMask.NameToLayer("Checkpoint");

            // A collider on the Checkpoint layer entering the car's trigger ends the sprint. The
            // quest's State becomes 2 and its Reward is added to the player's money.
            player.SendMessage("OnTriggerEnter", checkpoint.collider);

            Quest quest = new QuestDAO().GetQuestByPath("Town01_SprintQuest");
            Assert.Equal(2, quest.State);
            Assert.Equal(money + quest.Reward, new SystemInfoDAO().GetPlayer().Money);
        }

        [Fact]
        public void ASprintQuestIsLostWhenItsTimeRunsOut()
        {
            TownWithAcceptedSprint();
            float money = new SystemInfoDAO().GetPlayer().Money;
            Assert.Equal("SprintQuest", QuestPanel.ActiveQuest.name);

            // Once the quest's own Time has passed, the quest is no longer active, its State is
            // back to 0, and no money has changed.
            Engine.Run(new QuestDAO().GetQuestByPath("Town01_SprintQuest").Time);

            Assert.Null(QuestPanel.ActiveQuest);
            Assert.Equal(0, new QuestDAO().GetQuestByPath("Town01_SprintQuest").State);
            Assert.Equal(money, new SystemInfoDAO().GetPlayer().Money);
        }

        [Fact]
        public void ATopSpeedQuestIsWonWhenTheCarGoesFasterThanItsSpeed()
        {
            RusherVehicle player = TownWithAccepted<TopSpeedQuestPanel>("TopSpeedQuest", p => { });
            float money = new SystemInfoDAO().GetPlayer().Money;
            Quest quest = new QuestDAO().GetQuestByPath("Town01_TopSpeedQuest");
            Engine.Run(1f);
            Assert.Equal("TopSpeedQuest", QuestPanel.ActiveQuest.name);

            // The quest's Speed plus 10 is divided by Constants.MS_TO_KMS to give a Rigidbody
            // velocity 10 above the quest's speed in the quest's units.
            player.Rigidbody.velocity = new Vector3(0, 0, (quest.Speed + 10) / Constants.MS_TO_KMS);
            Engine.Step();

            Assert.Null(QuestPanel.ActiveQuest);
            Assert.Equal(2, new QuestDAO().GetQuestByPath("Town01_TopSpeedQuest").State);
            Assert.Equal(money + quest.Reward, new SystemInfoDAO().GetPlayer().Money);
            // the town's only quest done: all of them are
            Engine.Run(4f);
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Ok}").ToUpper());
        }

        [Fact]
        public void EliminationRemovesTheLastCarEveryTwentyOneSeconds()
        {
            StartedRace(Race.RaceType.Elimination);
            Listener listener = Listen();
            RusherVehicle player = Vehicles().Single(v => v.IsHuman);
            // After 15 steps the player is at Path02 Waypoint5, while the AI cars still sit at the
            // start. The last car is therefore an AI car.
            for (int step = 1; step <= 15; step++)
            {
                Drive(player, step);
                Engine.Step();
            }
            RusherVehicle last = RaceInfo.Instance.GetLastVehicle();
            Assert.True(last.IsIA);

            Engine.Run(21f);

            Assert.True(last == null);
            Assert.Equal(5, RaceInfo.Instance.VehiclesRunning);
            Assert.Equal(5, Vehicles().Count);
            // An eliminated car is removed without an IndividualRaceFinishEvent.
            Assert.Empty(listener.Heard.OfType<IndividualRaceFinishEvent>());
        }

        class BoostListener
        {
            public List<object> Heard = new List<object>();
            void OnNitroStartEvent(object source, NitroStartEvent e) { Heard.Add(e); }
            void OnNitroStopEvent(object source, NitroStopEvent e) { Heard.Add(e); }
            void OnAcceleratorStopEvent(object source, AcceleratorStopEvent e) { Heard.Add(e); }
        }

        // A pad or pickup of the track on the Vehicles layer's trigger, driven over by the player's car.
        static void DriveOver<T>(RusherVehicle player, Action<T, LayerMask> setUp) where T : MonoBehaviour
        {
            // The pad's object is named after its type. The mask has the single bit of the
            // Vehicles layer: a layer index n gives 1 << n.
            T pad = new GameObject(typeof(T).Name).AddComponent<T>();
            setUp(pad, 1 << LayerMask.NameToLayer("Vehicles"));
            pad.SendMessage("OnTriggerEnter", player.collider);
        }

        [Fact]
        public void NitroBurnsTheTankUntilItIsEmptyAPickupRefillsItAndAnAcceleratorBoostsHalfASecond()
        {
            StartedRace(Race.RaceType.Simple);
            RusherVehicle player = Vehicles().Single(v => v.IsHuman);
            // The car gets a collider and the Vehicles layer so the pads' triggers recognize it.
            player.gameObject.AddComponent<BoxCollider>();
            player.gameObject.layer = LayerMask.NameToLayer("Vehicles");
            PlayerCar car = player.GetComponent<PlayerCar>();
            IRusherVehicleEngine engine = player.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
            BoostListener listener = new BoostListener();
            // Subscribing with the player's object records only events sent for that car.
            EventBus.Instance.Subscribe<NitroStartEvent>(player.gameObject, listener);
            EventBus.Instance.Subscribe<NitroStopEvent>(player.gameObject, listener);
            EventBus.Instance.Subscribe<AcceleratorStopEvent>(player.gameObject, listener);

            // The car is moving before nitro is asked for.
            player.Rigidbody.velocity = player.transform.forward * 40;
            Engine.Step();

            // as the pilot asks for nitro (a swipe down)
            EventBus.Instance.Dispacth(player.gameObject, new NitroWillStartEvent());
            Assert.Equal(1f, ((NitroStartEvent)listener.Heard.Single()).NitroPercentage);
            Assert.True(engine.SpeedFactorMultiplier > 1);
            // The test waits MaxNitroQuantity seconds plus half a second. By then the tank must be
            // empty, a NitroStopEvent must carry 0, and the multiplier must be back to 1.
            Engine.Run(car.MaxNitroQuantity + 0.5f);
            Assert.Equal(0f, ((NitroStopEvent)listener.Heard.Last()).Quantity);
            Assert.Equal(1f, engine.SpeedFactorMultiplier);

            DriveOver<Nitro>(player, (n, mask) => { n.vehicleLayer = mask; n.nitroQuantity = 3; });
            // The tank was empty, so a pickup of 3 leaves exactly 3.
            Assert.Equal(3f, car.CurrentNitroQuantity);

            DriveOver<Accelerator>(player, (a, mask) => a.vehicleLayer = mask);
            Assert.True(engine.SpeedFactorMultiplier > 1);
            // The boost must end within AccelerationLenght seconds plus a 0.2-second margin. It
            // ends with an AcceleratorStopEvent and the multiplier back at 1.
            Engine.Run(car.AccelerationLenght + 0.2f);
            Assert.IsType<AcceleratorStopEvent>(listener.Heard.Last());
            Assert.Equal(1f, engine.SpeedFactorMultiplier);
        }

        [Fact]
        public void ACarOnItsRoofIsPutBackOnTheRoute()
        {
            StartedRace(Race.RaceType.Simple);
            RusherVehicle player = Vehicles().Single(v => v.IsHuman);
            Drive(player, 5);
            // One frame lets the GPS register step 5, Path01 Waypoint5, as its current waypoint
            // before the car is moved away.
            Engine.Step();
            PathFinder.Waypoint waypoint = player.Get<IRusherVehicleGPS>(RusherVehicleGPS.NAME).GetCurrentWaypoint();

            player.transform.position += new Vector3(30, 0, 0);
            // The car is placed 30 units off the route and rotated 180 degrees about z, which puts
            // it on its roof.
            player.transform.rotation = Quaternion.Euler(0, 0, 180);
            player.Rigidbody.velocity = player.transform.forward;
            Engine.Step();
            Engine.Step();

            Assert.True((player.transform.position - waypoint.position).magnitude < 10);
            // A dot product above 0.9 means the car's up is within about 26 degrees of world up,
            // since cos 26° is about 0.9. The velocity must be zeroed.
            Assert.True(Vector3.Dot(player.transform.up, Vector3.up) > 0.9f);
            Assert.Equal(Vector3.zero, player.Rigidbody.velocity);
        }

        [Fact]
        public void ADuelIsLostWhenTheOpponentPassesTheCheckpointsAndTheEndFirst()
        {
            GameObject checkpoint = null, end = null;
            RusherVehicle player = TownWithAccepted<DuelQuestPanel>("DuelQuest", p =>
            {
                GameObject path = Child(p.gameObject, "Path");
                for (int i = 0; i < 5; i++)
                {
                    // The duel's route has five waypoints along z, 50 apart, from 0 to 200.
                    Child(path, "Waypoint" + i).transform.position = new Vector3(0, 0, 50 * i);
                }
                p.paths = new[] { path };
                p.checkpoints = Child(p.gameObject, "Checkpoints");
                checkpoint = Child(p.checkpoints, "Checkpoint0");
                p.endPoint = Child(p.gameObject, "EndPoint");
                end = p.endPoint;
                foreach (GameObject go in new[] { checkpoint, end })
                {
                    // The checkpoint and the end are triggers on the Checkpoint layer, the same
                    // layer the sprint's checkpoint uses.
                    go.AddComponent<BoxCollider>().isTrigger = true;
                    go.layer = LayerMask.NameToLayer("Checkpoint");
                }
            });
            float money = new SystemInfoDAO().GetPlayer().Money;
            Engine.Run(1f);
            // The duel panel spawns the only car besides the player, and its AI pilot must already
            // be active one second after the accept.
            RusherVehicle opponent = Vehicles().Single(v => v != player);
            Assert.True(opponent.Get<RusherVehicleAIPilot>(RusherVehicleAIPilot.NAME).Active);

            player.SendMessage("OnTriggerEnter", checkpoint.collider);
            // Both cars pass the checkpoint, but the opponent reaches the end first. The quest
            // fails: no quest stays active, the opponent is destroyed, the State is 0 and no money
            // is paid.
            opponent.SendMessage("OnTriggerEnter", checkpoint.collider);
            opponent.SendMessage("OnTriggerEnter", end.collider);
            Engine.Step();

            Assert.Null(QuestPanel.ActiveQuest);
            Assert.True(opponent == null);
            Assert.Equal(0, new QuestDAO().GetQuestByPath("Town01_DuelQuest").State);
            Assert.Equal(money, new SystemInfoDAO().GetPlayer().Money);
        }

        [Fact]
        public void AChallengeIsOneLapAgainstOneRivalAndItsSecondPlacePaysNothing()
        {
            Race race = StartedRace(Race.RaceType.Challenge);
            Listener listener = Listen();
            EndRaceViewController end = new GameObject("EndRaceViewController").AddComponent<EndRaceViewController>();
            List<RusherVehicle> field = Vehicles();
            // A challenge spawns exactly the player and one AI car.
            Assert.Equal(2, field.Count);
            RusherVehicle player = field.Single(v => v.IsHuman), rival = field.Single(v => v.IsIA);
            float money = new SystemInfoDAO().GetPlayer().Money;

            for (int step = 1; step <= 30; step++)
            {
                Drive(rival, step);
                Engine.Step();
            }
            // After 30 steps, one lap, the rival has finished, so a challenge is one lap long.
            Assert.Same(rival, listener.Heard.OfType<IndividualRaceFinishEvent>().Single().Vehicle);
            for (int step = 1; step <= 30; step++)
            {
                Drive(player, step);
                Engine.Step();
            }

            IndividualRaceFinishEvent second = listener.Heard.OfType<IndividualRaceFinishEvent>().Last();
            Assert.Same(player, second.Vehicle);
            Assert.Equal(2, second.Position);
            // RaceFinishEvent is raised once, after both cars have finished.
            Assert.Single(listener.Heard.OfType<RaceFinishEvent>());
            end.OnIndividualRaceFinishEvent(null, second);
            Assert.Equal(money, new SystemInfoDAO().GetPlayer().Money);
            // Second place leaves the money unchanged and ChallengeModeState at 0.
            Assert.Equal(0, new RaceDAO().GetRace(race.ID).ChallengeModeState);
        }

        [Fact]
        public void ATimeTrialWonPaysTheRewardThenHalfOfItOnceBeaten()
        {
            Race race = StartedRace(Race.RaceType.TimeTrial);
            EndRaceViewController end = new GameObject("EndRaceViewController").AddComponent<EndRaceViewController>();
            RusherVehicle player = Vehicles().Single(v => v.IsHuman);
            float money = new SystemInfoDAO().GetPlayer().Money;

            // The first win pays HistoryReward, sets the state to 2, and the next frame's end
            // screen draws no disabled Next button.
            WithItsRaceListReload(() => end.OnIndividualRaceFinishEvent(null, new IndividualRaceFinishEvent(player, 1, 75f)));
            Assert.Equal(money + race.HistoryReward, new SystemInfoDAO().GetPlayer().Money);
            Assert.Equal(2, new RaceDAO().GetRace(race.ID).TimeTrialModeState);
            Engine.Step();
            Assert.DoesNotContain(GUI.Drawn, r => r.Texture == "GuiFinal/EndRace/NextButtonDisabled");

            WithItsRaceListReload(() => end.OnIndividualRaceFinishEvent(null, new IndividualRaceFinishEvent(player, 1, 70f)));
            // A second, faster win pays half the reward, rounded. With a HistoryReward of 100 the
            // total gain is 150.
            Assert.Equal(money + race.HistoryReward + Mathf.RoundToInt(race.HistoryReward * 0.5f), new SystemInfoDAO().GetPlayer().Money);
        }

        [Fact]
        public void ThePauseMenuPausesResumesAndGoesBackToTheGarage()
        {
            RaceStartedByItsIntro(Race.RaceType.Simple);
            Assert.True(RaceInfo.Instance.RaceTime > 0);
            Assert.True(Hud.Instance.enabled);
            Assert.All(Vehicles().Where(v => v.IsIA), v => Assert.True(v.Get<RusherVehicleAIPilot>(RusherVehicleAIPilot.NAME).Active));
            // host::Scenes comes from the assembly aliased host at the top. It is called before
            // the pause menu leads back to the garage.
            host::Scenes.Register();
            List<object> pauses = new List<object>();
            // Heard is set here because PauseListener does not create its list.
            PauseListener listener = new PauseListener { Heard = pauses };
            EventBus.Instance.Subscribe<PauseEvent>(listener);

            // Escape pauses the game: timeScale goes to 0 and a PauseEvent with PausedGame true is
            // raised. Resume sets timeScale back to 1 and raises PausedGame false.
            HostInput.Key(KeyCode.Escape);
            Engine.Run(1);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(((PauseEvent)pauses.Single()).PausedGame);
            TapOn(Localize.Instance.LocalizeKey("@{Pause.Resume}"));
            Engine.Run(1);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(((PauseEvent)pauses.Last()).PausedGame);

            HostInput.Key(KeyCode.Escape);
            Engine.Run(1);
            // Leaving through the menu clears the race from the session, restores timeScale to 1
            // and loads _Garage.
            TapOn(Localize.Instance.LocalizeKey("@{Pause.Menu}"));
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper());
            Engine.Run(5);
            Assert.Null(SessionManager.Instance.Get<Race>(Constants.RACE));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("_Garage", Application.loadedLevelName);
        }

        /// <summary>
        /// Heard must be set before the listener is subscribed; otherwise the handler has no list
        /// to add to.
        /// </summary>
        class PauseListener
        {
            public List<object> Heard;
            void OnPauseEvent(object source, PauseEvent e) { Heard.Add(e); }
        }

        [Fact]
        public void TheIntroRaceEndsWithItsStoryAndGoesToTheGarage()
        {
            StartedRace(Race.RaceType.SimpleIntro);
            host::Scenes.Register();
            new GameObject("EndIntroRaceViewController").AddComponent<EndIntroRaceViewController>();
            RusherVehicle player = Vehicles().Single(v => v.IsHuman);
            // The progress of achievement 24 is read before the finish, so only the increase is
            // checked.
            float progress24 = Achievement(24);

            // as RaceStart hands the player's finish over when its fade ends, before story 2 is seen
            EndIntroRaceViewController.Instance.OnIndividualRaceFinishEvent(null, new IndividualRaceFinishEvent(player, 1, 75f));
            Assert.Equal(100f, Achievement(1));
            // The increase must be 3.45, compared to 2 decimal places.
            Assert.Equal(progress24 + 3.45, Achievement(24), 2);
            Assert.Null(new StoryDAO().GetStory(2));
            Engine.Run(3);
            string next = Localize.Instance.LocalizeKey("@{Strings.Next}"), ok = Localize.Instance.LocalizeKey("@{Strings.Ok}");
            // Next or Ok is tapped, whichever is shown, at most 5 times, until neither appears.
            // After that, story 2 is recorded, the session has no race and the garage is loaded.
            for (int i = 0; i < 5 && GUI.Drawn.Any(d => d.Text == next || d.Text == ok); i++)
            {
                TapOn(GUI.Drawn.Any(d => d.Text == next) ? next : ok);
            }

            Assert.NotNull(new StoryDAO().GetStory(2));
            Assert.Null(SessionManager.Instance.Get<Race>(Constants.RACE));
            Assert.Equal("_Garage", Application.loadedLevelName);
        }

        [Fact]
        public void OpponentsWhoseCarHasNoSkinStillRaceWithTheirAIPilot()
        {
            StartedRace(Race.RaceType.Simple, () =>
            {
                // Before the field spawns, every skin row whose item belongs to the skin category
                // is deleted, and the connection is closed again.
                RenreTo.Persistence.DBManager db = new RenreTo.Persistence.DBManager(Constants.RUSHER_DB, false);
                db.Delete<DBSkin>("id IN (SELECT id FROM DBItem WHERE categoryId = " + new CategoryDAO().GetSkinCategory().Id + ")");
                db.Disconnect();
            });

            List<RusherVehicle> field = Vehicles();
            Assert.Equal(6, field.Count);
            Assert.All(field.Where(v => v.name != Constants.PLAYER_GO_NAME), v => Assert.NotNull(v.Get<RusherVehicleAIPilot>(RusherVehicleAIPilot.NAME)));
        }

        class GearListener
        {
            public List<ChangeGearEvent> Heard = new List<ChangeGearEvent>();
            void OnChangeGearEvent(object source, ChangeGearEvent e) { Heard.Add(e); }
        }

        [Fact]
        public void ThePlayersPilotsSendAGearChangeOnlyWhenTheGearChanges()
        {
            // Each mode gets a fresh race, because StartedRace begins with NewRace. The chosen
            // controls mode is persisted before the spawn so that the player's car gets that
            // mode's pilot.
            foreach (SystemInfo.ControlsModes mode in new[] { SystemInfo.ControlsModes.TiltAndIconsMode, SystemInfo.ControlsModes.TapToSteerMode, SystemInfo.ControlsModes.OnScreenControlsMode })
            {
                StartedRace(Race.RaceType.Simple, () =>
                {
                    SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
                    SystemInfo systemInfo = systemInfoDAO.GetSystemInfo();
                    systemInfo.ControlsMode = mode;
                    systemInfoDAO.Persist(systemInfo);
                });
                RusherVehicle player = Vehicles().Single(v => v.IsHuman);
                GearListener listener = new GearListener();
                EventBus.Instance.Subscribe<ChangeGearEvent>(player.gameObject, listener);
                // as RaceStart lets the car go when its intro ends; in first gear, halfway between its base and top speeds
                IRusherVehicleEngine engine = player.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
                engine.CurrentGear = 1;
                // The speed sits halfway between the gear-1 base and top speeds, so there is no
                // reason to shift. The two steps let the car settle, and whatever they produced is
                // cleared before the second of running that must raise no ChangeGearEvent.
                player.Rigidbody.constraints = RigidbodyConstraints.None;
                player.Rigidbody.velocity = player.transform.forward * (engine.CurrentGearBaseSpeed + engine.CurrentGearTopSpeed) / 2;
                Engine.Step();
                Engine.Step();
                listener.Heard.Clear();

                Engine.Run(1);

                Assert.Empty(listener.Heard);
            }
        }

        [Fact]
        public void AHudWithNoPauseButtonIsStillSetUpWithTheRacesLaps()
        {
            // Only the race in the session, the Gui manager and the Hud exist here. A single Step
            // is enough for the Hud to fill its laps label, for example "1/3" for a 3-lap race,
            // without logging an error.
            Race race = NewRace(Race.RaceType.Simple);
            new GameObject("GuiManager3D", typeof(Camera), typeof(Fusion.Gui.GuiManager3D));
            BuildHud(false);
            Engine.Step();

            Assert.Equal("1/" + race.Laps, Hud.Instance.lapsLabel.Text);
            Assert.DoesNotContain(Engine.Logged.ToList(), l => l.StartsWith("Error"));
        }

        [Fact]
        public void ARaceRecordingStoppedWhileASaveRunsKeepsEverySampleAndClosesOnce()
        {
            NewRace(Race.RaceType.Challenge);
            string file = Path.Combine(Application.persistentDataPath, "GH01UNK07.bin");
            GameObject car = new GameObject("PlayerCar");
            // Only a RaceHistory on an object named PlayerCar is used; no race scene is loaded.
            RaceHistory recorder = car.AddComponent<RaceHistory>();
            recorder.Start();
            // Ten frames record the car moving from z = 0 to z = 9.
            for (int i = 0; i < 10; i++)
            {
                car.transform.position = new Vector3(0, 0, i);
                Engine.Step();
            }
            int stopped = 0;

            // the first save (of the empty buffer) is still waiting on its worker thread
            recorder.Stop(() => stopped++);
            // About 60 steps with 10 ms sleeps, some 0.6 seconds, give the worker thread time to
            // finish.
            for (int i = 0; i < 60; i++)
            {
                Engine.Step();
                System.Threading.Thread.Sleep(10);
            }

            // The stop callback must run exactly once.
            Assert.Equal(1, stopped);
            Assert.DoesNotContain(Engine.Logged.ToList(), l => l.StartsWith("Error"));
            // The file must hold 32 bytes for each "RaceHistory UPDATE" line logged. For example,
            // 10 such lines mean a 320-byte file.
            Assert.Equal(32 * Engine.Logged.ToList().Count(l => l.StartsWith("RaceHistory UPDATE")), new FileInfo(file).Length);
        }

        [Fact]
        public void AnAIPilotEasesOffTheThrottleWhenItSlidesIntoASharpTurn()
        {
            StartedRace(Race.RaceType.Simple);
            RusherVehicle ai = Vehicles().First(v => v.IsIA);
            // as RaceStart lets the car go when its intro ends
            ai.Rigidbody.constraints = RigidbodyConstraints.None;
            ai.Get<RusherVehicleAIPilot>(RusherVehicleAIPilot.NAME).Active = true;
            // Step 10 is Path02 Waypoint0, the corner at (0,0,300) where the route turns towards
            // +x.
            for (int step = 1; step <= 10; step++)
            {
                Drive(ai, step);
                Engine.Step();
            }

            // at the corner where the route turns right, in first gear, still heading straight on and sliding outwards at speed
            IRusherVehicleEngine engine = ai.Get<IRusherVehicleEngine>(RusherVehicleEngine.NAME);
            engine.CurrentGear = 1;
            // The identity rotation faces +z, still straight on. The velocity (5,0,20) adds a
            // sideways 5, for a speed of about 20.6, so after one frame the pilot's throttle must
            // be below 0.5.
            ai.transform.rotation = Quaternion.identity;
            ai.Rigidbody.velocity = new Vector3(5, 0, 20);
            Engine.Step();

            Assert.True(engine.Throttle < 0.5f);
        }
    }
}
