extern alias host;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Scenes = host::Scenes;

namespace Rusher.Tests
{
    // The start as the Player runs it: its scene table, the splash, the database copy and the garage's first minutes.
    public class StartTests : IDisposable
    {
        string data;
        /// <summary>
        /// Read at construction so Dispose can put the design size back after Startup changes it.
        /// </summary>
        int relativeWidth = RenreTo.GUI.GUIManager.RelativeWidth, relativeHeight = RenreTo.GUI.GUIManager.RelativeHeight;

        // A fresh install: no database in the player's folder. The game keeps its database path from its first use on
        // (Constants.RUSHER_DB), so that folder is the player's for every test of the process.
        public StartTests()
        {
            // Set before the first read of Constants.RUSHER_DB, which keeps the path from then on.
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "rusher-start-" + Environment.ProcessId);
            data = Path.GetDirectoryName(Constants.RUSHER_DB);
            File.Delete(Constants.RUSHER_DB);
            // SQLite's rollback journal goes too, so the fresh copy starts with no file left over
            // from the last test's database.
            File.Delete(Constants.RUSHER_DB + "-journal");
        }

        // Hears the game's start as InterfaceManager does.
        class StartListener
        {
            /// <summary>
            /// Counts GameStartEvents; the tests expect exactly one per run.
            /// </summary>
            public int Heard;
            private void OnGameStartEvent(object source, GameStartEvent evt) { Heard++; }
        }

        public void Dispose()
        {
            // Startup sets the GUI's design size for the process
            RenreTo.GUI.GUIManager.RelativeWidth = relativeWidth;
            RenreTo.GUI.GUIManager.RelativeHeight = relativeHeight;
            // nor do the import plugin's listeners (Startup's) outlive the run
            foreach (FieldInfo f in typeof(StreamingAssetsImportAndroidManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) f.SetValue(null, null);
            // the dialogs and the platforms (the next test's run is a new process); the game's row checks (worker threads,
            // 100 ms a row) still read the database: let them end before the next delete
            Garage.CleanUp();
            Thread.Sleep(500);
            // and connections the game leaves open (VehicleDAO.GetSkin) close with their objects
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        // A run of the Player on this test's data folder, up to the first frame.
        void Boot(string splashScene)
        {
            // TestWorld.Start begins a new run, so the paths are set after it.
            TestWorld.Start(TestWorld.GameAssets);
            Engine.PersistentDataPath = data;
            Engine.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            // Set before Register so the scene table holds this splash. LoadLevel(0) then loads
            // the first registered scene.
            Scenes.SplashScene = splashScene;
            Scenes.Register();
            Application.LoadLevel(0);
            Engine.Step();
        }

        static void Tap(float x, float y)
        {
            Garage.Tap(x, y, Engine.FrameStep);
        }

        static bool Shows(string text)
        {
            // Matches part of a text, and skips records with no text.
            return GUI.Drawn.Any(r => r.Text != null && r.Text.Contains(text));
        }

        // Story 3 (two pages), then the name dialog: SKIP the sign-in, type the name, NEXT.
        static void ChooseName(string name)
        {
            Tap(920, 708);
            Engine.Run(1);
            Tap(920, 708);
            Engine.Run(1);
            Tap(904, 405);
            Engine.Run(1);
            Tap(500, 340);
            HostInput.Type(name);
            Engine.Run(0.5f);
            Tap(904, 405);
            Engine.Run(2);
        }

        // After Boot: the new user's way through the garage up to the game's start.
        static StartListener NewUser(string name)
        {
            StartListener listener = new StartListener();
            // Subscribed before the garage runs, so a start raised during its first seconds is
            // still counted.
            EventBus.Instance.Subscribe<GameStartEvent>(listener);
            Engine.Run(2);
            Assert.True(Shows("Welcome to your garage!"));
            ChooseName(name);
            Tap(920, 708);      // story 4
            Engine.Run(1);
            Tap(920, 708);
            Engine.Run(6);      // the skin roulette
            Tap(920, 708);      // story 5
            Engine.Run(3);
            return listener;
        }

        [Fact]
        public void NewUserGetsTheStarterKitAndComesBackToIt()
        {
            Boot("_Garage");
            Assert.True(Shows("Loading..."));
            // The database is copied at boot, before the player does anything.
            Assert.True(File.Exists(Path.Combine(data, "Rusher.db")));
            StartListener listener = NewUser("Speedy");

            Player player = new SystemInfoDAO().GetPlayer();
            Assert.Equal("Speedy", player.Name);
            Assert.Equal(15000, player.Money);
            Assert.Equal(new VehicleDAO().GetFirstVehicle().ID, player.Vehicle.ID);
            Assert.True(new PlayerDAO().IsMyOwn(player, new RaceDAO().GetFirstRace()));
            Assert.NotNull(new PlayerDAO().GetAppliedSkin(player, player.Vehicle));
            // The game starts exactly once in this run.
            Assert.Equal(1, listener.Heard);

            // the second run on the same folder: the returning user's car and skin, no story 3
            Engine.Run(1);
            // A new listener, so the count covers this run alone.
            listener = new StartListener();
            EventBus.Instance.Subscribe<GameStartEvent>(listener);
            Boot("_Garage");
            Engine.Run(2);
            Assert.False(Shows("Welcome to your garage!"));
            GameObject car = GameObject.FindGameObjectWithTag("Vehicles");
            Assert.NotNull(car.transform.Find("Car"));
            Assert.Equal(1, listener.Heard);
        }

        // A started game's save set back to 1.0.1, the version Update gives a save with no game info.
        GameInfoDAO SaveOf101()
        {
            Boot("_Garage");
            Engine.Run(2);
            GameInfoDAO gameInfoDAO = new GameInfoDAO();
            GameInfo gameInfo = gameInfoDAO.GetGameInfo();
            // Persisted so the next Boot finds an older save and runs the updates.
            gameInfo.Version = "1.0.1";
            gameInfoDAO.Persist(gameInfo);
            return gameInfoDAO;
        }

        // A save of 1.0.1 runs the updates once: each records its version.
        [Fact]
        public void AnOlderSaveIsUpdatedOnceAndKeepsTheVersionItReached()
        {
            GameInfoDAO gameInfoDAO = SaveOf101();

            Boot("_Garage");
            Engine.Run(2);
            Assert.Equal("1.1", gameInfoDAO.GetGameInfo().Version);
            Assert.True(new ItemDAO().IsLent(new VehicleDAO().GetVehicleByName("Cheetah SC DTM")));
            // Once the save has reached 1.1, no update is left to run.
            Assert.False(Updater.Instance.UpdateNeeded);
        }

        // An update whose statements the database refuses goes no further (no loan, no version recorded, so it runs again at
        // the next start), and the updates hand the start back as they do when all goes well.
        [Fact]
        public void AnUpdateTheDatabaseRefusesStopsThereAndTheStartGoesOn()
        {
            SaveOf101();
            // A text asset the database cannot run as statements.
            GameObject.Find("_Updater").GetComponent<Update_1_0_2>().dbUpdateFile = (TextAsset)Resources.Load("GuiFinal/Credits", typeof(TextAsset));

            Updater.Instance.ExecuteUpdates();
            Assert.False(new ItemDAO().IsLent(new VehicleDAO().GetVehicleByName("Cheetah SC DTM")));
            // Not updating: the start has been handed back.
            Assert.False(Updater.Instance.IsUpdating);
        }

        // The import plugin fails to unpack the skins (a file stands where their folder goes): the splash goes on to the game.
        [Fact]
        public void AFailedImportOfTheSkinsStillStartsTheGame()
        {
            string skins = Path.Combine(data, "Vehicles");
            if (Directory.Exists(skins)) Directory.Delete(skins, true);
            // An empty file at the folder's path stops the import from creating the folder.
            File.WriteAllText(skins, "");
            Boot("_Garage");
            Engine.Run(2);
            // Removed after the boot so a later run can create the folder.
            File.Delete(skins);

            Assert.True(Shows("Welcome to your garage!"));
            Assert.Contains(Engine.Logged, l => l.Contains("Streaming assets import failed"));
        }

        [Fact]
        public void AnEmptyNameIsRefused()
        {
            Boot("_Garage");
            Engine.Run(2);
            // A name of spaces only.
            ChooseName("   ");

            Assert.True(Shows("Letters and numbers only"));
            Assert.False(Shows("This is your first car."));
            // A null and an empty name both count as "no name stored".
            Assert.Equal("", new SystemInfoDAO().GetPlayer().Name ?? "");
        }

        [Fact]
        public void WithoutASplashSceneTheIntroRaceAsksForItsTrack()
        {
            Boot("_IntroRace_");
            // the splash's intro movie gives the worker time to load the race list (Splash.Start); here there is none
            for (int i = 0; i < 500 && Race.All.Count == 0; i++) Thread.Sleep(10);
            Engine.Run(1);

            Assert.Equal("_IntroRace_", Application.loadedLevelName);
            Assert.Contains(Engine.Logged, l => l.Contains("Level 'Town01Track01' (-1) couldn't be loaded"));
        }
    }
}
