extern alias host;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using RenreTo.GUI;
using UnityEngine;
using Xunit;
using Scenes = host::Scenes;

namespace Rusher.Tests
{
    // Shared set-up of the tests that play the game: a player on a fresh copy of the seed database, the garage as the Player
    // starts it, taps on what its menus draw, and what a test leaves behind let go. The test files use it with `using static`.
    static class Garage
    {
        // A fresh engine on that data folder with a copy of the seed database, and a player, Ana, with that money and the
        // first car, owned, with its first skin owned and applied.
        public static Player NewPlayer(string data, float money)
        {
            // A fresh engine first, so the data folder and the save copy below belong to it and
            // not to the last test's engine.
            TestWorld.Start(TestWorld.GameAssets);
            Engine.PersistentDataPath = data;
            Directory.CreateDirectory(data);
            TestWorld.FreshSave();
            PlayerDAO playerDAO = new PlayerDAO();
            Player player = new Player();
            // Persisted once while still empty, so the SystemInfo below is written with a player
            // that already has its row. The name, money and car follow in a second Persist.
            playerDAO.Persist(player);
            new SystemInfoDAO().Persist(new SystemInfo { Player = player });
            player.Name = "Ana";
            player.Money = money;
            player.Vehicle = new VehicleDAO().GetFirstVehicle();
            playerDAO.Persist(player);
            playerDAO.Persist(new PlayerItem(player, player.Vehicle));
            Skin skin = new VehicleDAO().GetVehicleSkins(player.Vehicle)[0];
            playerDAO.Persist(new PlayerItem(player, skin));
            playerDAO.Persist(new AppliedItem(player, skin, player.Vehicle), true);
            return player;
        }

        // The player past the tutorial, at 10 XP, with those stories seen (3, 4, 6, 13 and 14 unless told), last played today.
        public static Player PastTheTutorial(Player player, params int[] stories)
        {
            player.Xp = 10;
            new PlayerDAO().Persist(player);
            // With no ids given, the default five are seen. A caller cannot ask for no stories at
            // all.
            foreach (int id in stories.Length > 0 ? stories : new[] { 3, 4, 6, 13, 14 }) new StoryDAO().Persist(new Story(id));
            GameInfoDAO gameInfoDAO = new GameInfoDAO();
            GameInfo gameInfo = gameInfoDAO.GetGameInfo();
            gameInfo.DeviceID = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            // Today, so this start is not the first of a day.
            // TheFirstStartOfADayPaysTheDailyRewardAndSaysSo moves it back a day to get the
            // reward.
            gameInfo.LastSession = DateTime.Now;
            gameInfoDAO.Persist(gameInfo);
            return player;
        }

        // The last test's widgets and timers, let go while the engine reset, made managers outside the new engine (StartGarage
        // forgets them; not before the tests that leave no scene: a Messagebox.Close in their clean-up stops its timer on them).
        public static void ForgetZombies()
        {
            // The private statics are found by name. If a field is renamed, GetField returns null
            // and SetValue throws a NullReferenceException.
            foreach (var f in new[] { typeof(GUIManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static),
                typeof(GestureSystem).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static),
                typeof(Scheduler).GetField("sharedScheduler", BindingFlags.NonPublic | BindingFlags.Static) })
                f.SetValue(null, null);
        }

        // Startup registers its platforms once a process: a new run of the Player is a new process.
        public static void ForgetPlatforms()
        {
            typeof(Singleton<Fusion.Social.SocialManager>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        // The garage scene, as the splash loads it, and the menu's first seconds; or, fromTheSplash, a new run of the Player
        // up to the garage (its splash registers the platforms).
        public static void StartGarage(bool fromTheSplash = false)
        {
            ForgetZombies();
            // The GUI's reference size. Every Tap coordinate in the tests is in this 1024 by 768
            // space.
            GUIManager.RelativeWidth = 1024;
            GUIManager.RelativeHeight = 768;
            Engine.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            if (!fromTheSplash)
            {
                LoadScene("_Garage", 3);
                return;
            }
            // Forgotten before the splash runs, so its startup registers the platforms again as a
            // new process would.
            ForgetPlatforms();
            string splashScene = Scenes.SplashScene;
            // The splash goes on to _Garage. The old name is put back after the run so later scene
            // loads see it unchanged.
            Scenes.SplashScene = "_Garage";
            Scenes.Register();
            // Level 0, where a run of the Player starts.
            Application.LoadLevel(0);
            Engine.Run(4);
            Scenes.SplashScene = splashScene;
        }

        // That scene of the Player's scene table, loaded as the program loads it, then that many seconds.
        public static void LoadScene(string name, float settle)
        {
            // Registered first so the name resolves in the Player's scene table.
            Scenes.Register();
            Application.LoadLevel(name);
            Engine.Run(settle);
        }

        // A tap at that point (GUI coordinates), then that many seconds.
        public static void Tap(float x, float y, float settle = 1)
        {
            // Press and release in separate frames, so the GUI sees a Began and then an Ended.
            TestWorld.Touch(0, x, y, TouchPhase.Began);
            Engine.Step();
            TestWorld.Touch(0, x, y, TouchPhase.Ended);
            Engine.Step();
            Engine.Run(settle);
        }

        /// <summary>
        /// The first record whose text or texture path matches, or null when nothing matches.
        /// Texture paths look like "GuiFinal/MainMenu/Back".
        /// </summary>
        public static GUIRecord Drawn(string textOrTexture)
        {
            return GUI.Drawn.FirstOrDefault(r => r.Text == textOrTexture || r.Texture == textOrTexture);
        }

        public static void TapOn(string textOrTexture, float settle = 1)
        {
            TapOn(Drawn(textOrTexture), textOrTexture, settle);
        }

        public static void TapOn(Func<GUIRecord, bool> which, float settle = 1)
        {
            // Nothing names the predicate, so the failure message calls it "it".
            TapOn(GUI.Drawn.FirstOrDefault(which), "it", settle);
        }

        static void TapOn(GUIRecord r, string what, float settle)
        {
            // On a miss, the message lists every record drawn as kind:text:texture, then the first
            // three error lines logged.
            Assert.True(r != null, what + " is not drawn: " + string.Join(" | ", GUI.Drawn.Select(d => d.Kind + ":" + d.Text + ":" + d.Texture))
                + string.Join("\n", Engine.Logged.Where(l => l.StartsWith("Error")).Take(3)));
            Tap(r.Rect.center.x, r.Rect.center.y, settle);
        }

        // A race won hands its end over, and the end reloads the race list in the background (Race.LoadAllAsync): the reload
        // lands in this test, not in the next one's fresh save.
        public static void WithItsRaceListReload(Action finish)
        {
            System.Collections.Generic.List<Race> before = Race.All;
            finish();
            // The reload puts a new list in Race.All, so the test waits for the reference to
            // change. It waits up to 500 × 10 ms = 5 s, then returns whether or not the list
            // changed.
            for (int i = 0; i < 500 && ReferenceEquals(Race.All, before); i++) Thread.Sleep(10);
        }

        // An achievement's progress as the save keeps it.
        public static float Achievement(int id)
        {
            // Read straight from the save file, past the DAOs. The connection is closed before the
            // value is returned.
            RenreTo.Persistence.DBManager db = new RenreTo.Persistence.DBManager(Constants.RUSHER_DB, false);
            DBAchievement stored = db.FindOne<DBAchievement>("id = " + id);
            db.Disconnect();
            return stored.Progress;
        }

        /// <summary>
        /// Null when no scene holding an InterfaceManager is loaded.
        /// </summary>
        public static InterfaceManager Menus { get { return (InterfaceManager)UnityEngine.Object.FindObjectOfType(typeof(InterfaceManager)); } }

        // The controllers the three contexts run, topbar, content and bottombar.
        public static string Controllers()
        {
            InterfaceManager im = Menus;
            // Top, content and bottom, comma-separated, with "-" for a context running no
            // controller. The tests compare against this exact string.
            return string.Join(",", new[] { im.TopbarContext, im.ContentContext, im.BottombarContext }.Select(c => c.GetCurrentController() == null ? "-" : c.GetCurrentController().GetType().Name));
        }

        // What a test leaves behind in the game's statics (dialogs, panels, listeners, the platforms) let go.
        public static void CleanUp()
        {
            GoogleIAB.AnswerPaid(false);
            ChooseNameDialog.Close();
            LayersPanel.Destroy();
            ColorPicker.Destroy();
            SkinsPanel.Destroy();
            VinylsPanel.Destroy();
            Messagebox.Close();
            NewStoryDialog.Close();
            // Listeners from this test's scene would otherwise hear the next test's events.
            EventBus.Instance.UnsubscribeAll();
            ImprovementsPanel.Destroy();
            VehicleInfo.instance = null;
            ForgetPlatforms();
        }
    }
}
