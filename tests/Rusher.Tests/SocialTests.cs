using System;
using System.IO;
using System.Linq;
using System.Threading;
using Fusion.Social;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Rusher.Tests
{
    // Social platforms, achievements, leaderboards, screenshots and Steam, through the game's own code; the sign-in services
    // are the stand-ins in stubs/, which keep what they are told under the data folder.
    public class SocialTests : IDisposable
    {
        // The platform Startup registers for Android, registered once a process as SocialManager keeps it.
        static GoogleGamesPlatform google;

        // Sign out of the plugin (its session outlives the engine's reset) and let the row checks the DAOs queued on the
        // worker threads start before the next test runs.
        public void Dispose()
        {
            if (google != null && google.IsLoggedIn()) google.Logout();
            for (int i = 0; i < 1000 && ThreadPool.PendingWorkItemCount > 0; i++)
            {
                Thread.Sleep(10);
            }
        }

        // A fresh engine, data folder and copy of the seed database, a player with the first car; signed in to Google or not.
        static GoogleGamesPlatform FreshGame(bool signedIn)
        {
            TestWorld.Start(TestWorld.GameAssets);
            string data = Path.Combine(Path.GetTempPath(), "rusher-social-" + Environment.ProcessId);
            if (Directory.Exists(data)) Directory.Delete(data, true);
            Directory.CreateDirectory(data);
            Engine.PersistentDataPath = data;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Rusher.db"), Constants.RUSHER_DB, true);
            Player player = new Player();
            PlayerDAO playerDAO = new PlayerDAO();
            playerDAO.Persist(player);
            new SystemInfoDAO().Persist(new SystemInfo { Player = player });
            player.Name = "Ana";
            player.Vehicle = new VehicleDAO().GetFirstVehicle();
            playerDAO.Persist(player);
            if (google == null)
            {
                google = new GoogleGamesPlatform();
                Singleton<SocialManager>.Instance.Register(google);
            }
            if (google.IsLoggedIn()) google.Logout();
            if (signedIn) google.Login(null);
            return google;
        }

        static double Reported(string achievementId)
        {
            double progress = -1;
            PlayGamesPlatform.Instance.LoadAchievements(a => progress = a.Where(x => x.id == achievementId).Select(x => x.percentCompleted).DefaultIfEmpty(-1).First());
            return progress;
        }

        static long Score(string leaderboard)
        {
            long score = 0;
            PlayGamesPlatform.Instance.LoadScores(leaderboard, s => score = s.Length > 0 ? s[0].value : 0);
            return score;
        }

        [Fact]
        public void RestartSignsInAgainWhereItWasSignedIn()
        {
            FreshGame(true);
            Assert.Equal(1, PlayerPrefs.GetInt("GooglePlus"));
            PlayGamesPlatform.Instance.SignOut(); // the new process's plugin has no session yet

            GoogleGamesPlatform afterRestart = new GoogleGamesPlatform();
            afterRestart.Init();

            Assert.True(afterRestart.IsLoggedIn());
            Assert.Equal("Local User", afterRestart.GetUser().UserName);
        }

        [Fact]
        public void AchievementEarnedByItsRuleIsStoredAndReportedAndTheLeaderboardRises()
        {
            FreshGame(true);
            long before = Score("rusher_leaderboard_01");

            new StoreDAO().MakeMeWithThepack("GOLD Experience");

            RenreTo.Persistence.DBManager db = new RenreTo.Persistence.DBManager(Constants.RUSHER_DB, false);
            DBAchievement stored = db.FindOne<DBAchievement>("id = 17");
            db.Disconnect();
            Assert.Equal(100f, stored.Progress);
            Assert.Equal(100, Reported("rusher_achievement_17"));
            Assert.True(Score("rusher_leaderboard_01") >= before + 2500);
        }

        // The screenshot publisher as the garage scene holds it: on the screenshot camera, with the player's name and logo.
        static ScreenshotPublisher Publisher()
        {
            GameObject main = new GameObject("Main Camera");
            main.AddComponent<Camera>();
            GameObject shot = new GameObject("ScreenshotCamera");
            shot.AddComponent<Camera>().enabled = false;
            ScreenshotPublisher publisher = shot.AddComponent<ScreenshotPublisher>();
            publisher.mainCamera = main.GetComponent<Camera>();
            publisher.screenshotCamera = shot.GetComponent<Camera>();
            publisher.text = new GameObject("Name").AddComponent<TextMesh>();
            publisher.logo = new GameObject("Logo").AddComponent<MeshRenderer>();
            publisher.logo.sharedMaterial = new Material(Shader.Find("Diffuse"));
            Engine.Step();
            return publisher;
        }

        static string[] Posted()
        {
            string dir = Path.Combine(Application.persistentDataPath, "GooglePlus", "posts");
            return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
        }

        [Fact]
        public void SharingAScreenshotPostsAnImage()
        {
            GoogleGamesPlatform platform = FreshGame(true);

            Publisher().Publish("Look at my car", platform);
            Engine.Run(4f);

            string image = Assert.Single(Posted());
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(image).Take(4));
            Assert.Equal("Ana", GameObject.Find("Name").GetComponent<TextMesh>().text);
        }

        [Fact]
        public void SharingWhileSignedOutPostsNothing()
        {
            GoogleGamesPlatform platform = FreshGame(false);

            ScreenshotPublisher publisher = Publisher();
            publisher.Publish("Look at my car", platform);
            Engine.Run(4f);

            Assert.Empty(Posted());
            Assert.True(publisher.mainCamera.enabled);
        }

        // Taps the button MainSteam drew with that text.
        static void TapButton(string text)
        {
            GUIRecord button = GUI.Drawn.First(r => r.Kind == "Button" && r.Text == text);
            TestWorld.Touch(0, button.Rect.center.x, button.Rect.center.y, TouchPhase.Began);
            Engine.Step();
            TestWorld.Touch(0, button.Rect.center.x, button.Rect.center.y, TouchPhase.Ended);
            Engine.Step();
        }

        static void SteamScene()
        {
            new GameObject("Achievements").AddComponent<Achievements>();
            new GameObject("MainSteam").AddComponent<MainSteam>();
            Engine.Step();
            Engine.Step();
        }

        [Fact]
        public void MainSteamUnlocksAnAchievementAndReadsItBack()
        {
            FreshGame(false);
            SteamScene();

            TapButton("SetAchievement ONE_GAME");
            Engine.Step();
            bool achieved;
            Steamworks.SteamInterface.Stats.GetAchievement("ACH_WIN_ONE_GAME", out achieved);
            Assert.True(achieved);

            Engine.Reset(); // a new run reads the unlocked achievement back from Steam, so it can clear it
            SteamScene();
            TapButton("ClearAchievement ONE_GAME");
            Steamworks.SteamInterface.Stats.GetAchievement("ACH_WIN_ONE_GAME", out achieved);
            Assert.False(achieved);
        }
    }
}
