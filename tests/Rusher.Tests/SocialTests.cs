using System;
using System.IO;
using System.Linq;
using Fusion.Social;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using static Rusher.Tests.Garage;

namespace Rusher.Tests
{
    // Social platforms, achievements, leaderboards, screenshots and Steam, through the game's own code; the sign-in services
    // are the stand-ins in stubs/, which keep what they are told under the data folder.
    public class SocialTests : IDisposable
    {
        // Sign out of the plugin (its session outlives the engine's reset), close what the menus leave open, forget the
        // platforms Startup registered (a new run is a new process) and let the DAOs' row checks start.
        public void Dispose()
        {
            PlayGamesPlatform.Instance.SignOut();
            CleanUp();
        }

        // A fresh engine, data folder and copy of the seed database, a player with the first car; signed in to Google or not.
        static GoogleGamesPlatform FreshGame(bool signedIn)
        {
            string data = Path.Combine(Path.GetTempPath(), "rusher-social-" + Environment.ProcessId);
            if (Directory.Exists(data)) Directory.Delete(data, true);
            NewPlayer(data, 0);
            GoogleGamesPlatform google = new GoogleGamesPlatform();
            Singleton<SocialManager>.Instance.Register(google);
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
        public void AchievementEarnedByItsRuleIsStoredAndReportedAndTheLeaderboardRises()
        {
            FreshGame(true);
            long before = Score("rusher_leaderboard_01");

            new StoreDAO().MakeMeWithThepack("GOLD Experience");

            Assert.Equal(100f, Achievement(17));
            Assert.Equal(100, Reported("rusher_achievement_17"));
            Assert.True(Score("rusher_leaderboard_01") >= before + 2500);
        }

        static string[] Posted()
        {
            string dir = Path.Combine(Application.persistentDataPath, "GooglePlus", "posts");
            return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
        }

        [Fact]
        public void SharingWhileSignedOutPostsNothing()
        {
            GoogleGamesPlatform platform = FreshGame(false);
            StartGarage(); // the garage scene holds the screenshot camera

            ScreenshotPublisher publisher = UnityEngine.Object.FindObjectOfType<ScreenshotPublisher>();
            publisher.Publish("Look at my car", platform);
            Engine.Run(4f);

            Assert.Empty(Posted());
            Assert.True(publisher.mainCamera.enabled);
        }

        // The garage as the Player starts it for a returning player (the tutorial's stories seen, as it leaves them), on a new data folder, signed in
        // to Google+ at the last run or not (the platform keeps that in PlayerPrefs).
        static string ReturningPlayer(bool wasSignedIn)
        {
            FreshGame(false);
            PastTheTutorial(new SystemInfoDAO().GetPlayer(), 3, 4, 5, 6);
            PlayerPrefs.SetInt("GooglePlus", wasSignedIn ? 1 : 0);
            StartGarage(true);
            return Application.persistentDataPath;
        }

        static void TapOn(string textOrTexture)
        {
            Garage.TapOn(textOrTexture, 2);
        }

        // The top bar's Share, then Google+ among the platforms: its share screen.
        static void OpenGoogleShareScreen()
        {
            TapOn("GuiFinal/MainMenu/Share");
            TapOn("GuiFinal/Social/googleplus");
            Assert.NotNull(GUI.Drawn.FirstOrDefault(d => d.Text == "GooglePlus"));
        }

        static bool SignedInShown()
        {
            return GUI.Drawn.Single(d => d.Kind == "Toggle" && d.Text == "Signed in").On;
        }

        [Fact]
        public void TheShareScreenSignsInAndOutAndARestartSignsInAgain()
        {
            string data = ReturningPlayer(false);
            OpenGoogleShareScreen();
            Assert.False(SignedInShown());

            TapOn("Signed in");
            Assert.True(SignedInShown());

            PlayGamesPlatform.Instance.SignOut(); // the plugin of the next run has no session yet
            TestWorld.Start(TestWorld.GameAssets);
            Engine.PersistentDataPath = data;
            StartGarage(true);
            OpenGoogleShareScreen();
            Assert.True(SignedInShown());

            TapOn("Signed in");
            Assert.False(SignedInShown());
            Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());
        }

        [Fact]
        public void AnAchievementEarnedSignedOutIsReportedAtTheNextSignIn()
        {
            ReturningPlayer(false);
            TapOn("GuiFinal/MainMenu/Store");
            TapOn("GuiFinal/MainMenu/Back"); // leaving the store without buying: "just looking" +20%
            Assert.Equal(20f, Achievement(20));
            Assert.Equal(-1, Reported("rusher_achievement_20"));

            OpenGoogleShareScreen();
            TapOn("Signed in");

            Assert.Equal(20, Reported("rusher_achievement_20"));
        }

        [Fact]
        public void AScreenshotFromTheTopBarIsPostedThroughThePickedPlatform()
        {
            ReturningPlayer(true);
            TapOn("GuiFinal/MainMenu/ScreenshotPublisher");
            TapOn("GuiFinal/Social/googleplus");
            Engine.Run(3);

            string image = Assert.Single(Posted());
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(image).Take(4));
            Assert.Equal(100f, Achievement(26));
        }

        [Fact]
        public void AGooglePlusOnlyPlayerPastStory14GetsTheMainMenu()
        {
            FreshGame(false);
            PastTheTutorial(new SystemInfoDAO().GetPlayer());
            PlayerPrefs.SetInt("GooglePlus", 1);
            StartGarage(true);

            Assert.NotNull(Drawn("Ana"));
            Assert.NotNull(Drawn("BULLDOG RT"));
        }

        [Fact]
        public void AScreenshotPickAfterShareVisitsPostsOnceAndStaysOnTheMenu()
        {
            ReturningPlayer(true);
            for (int i = 0; i < 3; i++)
            {
                OpenGoogleShareScreen();
                TapOn("GuiFinal/MainMenu/Back");
            }
            TapOn("GuiFinal/MainMenu/ScreenshotPublisher");
            TapOn("GuiFinal/Social/googleplus");
            Engine.Run(3);

            Assert.Single(Posted());
            Assert.Equal("TopbarController,ContentMainController,BottombarMainController", Controllers());
        }

        // Play Games keeps an achievement's progress as the game last set it: "just looking" twice is 40%, not 20 + 40.
        [Fact]
        public void AnAchievementsProgressIsReportedAsItStandsNotAddedUp()
        {
            ReturningPlayer(true);
            for (int i = 0; i < 2; i++)
            {
                TapOn("GuiFinal/MainMenu/Store");
                TapOn("GuiFinal/MainMenu/Back");
            }

            Assert.Equal(40f, Achievement(20));
            Assert.Equal(40, Reported("rusher_achievement_20"));
        }

        // A screenshot picked in the paintshop, then one picked in the main menu: each pick counts once ("Wanna sell it?",
        // +6.7% a post), the paintshop's pick handler gone with the paintshop.
        [Fact]
        public void AScreenshotPickAfterThePaintshopCountsOnce()
        {
            FreshGame(false);
            Player player = PastTheTutorial(new SystemInfoDAO().GetPlayer());
            // the paintshop's base skin, as the first start imports it into the data folder
            string png = Path.Combine(Application.persistentDataPath, new VehicleDAO().GetDefaultSkin(player.Vehicle).ItemPath);
            Directory.CreateDirectory(Path.GetDirectoryName(png));
            File.WriteAllBytes(png, new Texture2D(8, 8).EncodeToPNG());
            PlayerPrefs.SetInt("GooglePlus", 1);
            StartGarage(true);
            TapOn("GARAGE");
            TapOn(Localize.Instance.LocalizeKey("@{Garage.Paintshop}"));
            TapOn("GuiFinal/MainMenu/ScreenshotPublisher");
            TapOn("GuiFinal/Social/googleplus");
            Engine.Run(3);
            TapOn("GuiFinal/MainMenu/Back");
            TapOn("GuiFinal/MainMenu/Back");
            Engine.Run(1);
            Assert.Equal("TopbarController,ContentMainController,BottombarMainController", Controllers());

            TapOn("GuiFinal/MainMenu/ScreenshotPublisher");
            TapOn("GuiFinal/Social/googleplus");
            Engine.Run(3);
            Assert.Equal(2, Posted().Length);
            Assert.Equal(2 * 6.7, Achievement(27), 2);
        }

        // Taps the button MainSteam drew with that text.
        static void TapButton(string text)
        {
            GUIRecord button = GUI.Drawn.First(r => r.Kind == "Button" && r.Text == text);
            Tap(button.Rect.center.x, button.Rect.center.y, 0);
        }

        [Fact]
        public void MainSteamUnlocksAnAchievementAndReadsItBack()
        {
            FreshGame(false);
            LoadScene("MainSteam", 0.1f);

            TapButton("SetAchievement ONE_GAME");
            Engine.Step();
            bool achieved;
            Steamworks.SteamInterface.Stats.GetAchievement("ACH_WIN_ONE_GAME", out achieved);
            Assert.True(achieved);

            Engine.Reset(); // a new run reads the unlocked achievement back from Steam, so it can clear it
            LoadScene("MainSteam", 0.1f);
            TapButton("ClearAchievement ONE_GAME");
            Steamworks.SteamInterface.Stats.GetAchievement("ACH_WIN_ONE_GAME", out achieved);
            Assert.False(achieved);
        }

        // Selects the share screen's feature with that title, as the screen selects its first one (the layout gives the features
        // list no width for a list that cannot collapse, so Game Center's leaderboards are not drawn to tap).
        static void PickFeature(string title)
        {
            List features = ((ContentContext)Menus.ContentContext).GetShareFeaturesList();
            ListItem item = features.Items.Cast<ListItem>().First(f => ((RenreTo.GUI.Group)f.GetChildren().First()).Get<RenreTo.GUI.Label>("Title").GetText() == title);
            features.SetSelectedItem(features.GetItemIndex(item));
            Engine.Run(1);
        }

        // Game Center lists each leaderboard on the share screen by name; each one picked shows its own scores.
        [Fact]
        public void EachLeaderboardPickedOnTheShareScreenShowsItsOwnScores()
        {
            ReturningPlayer(false);
            GameCenterPlatform gameCenter = new GameCenterPlatform();
            Singleton<SocialManager>.Instance.Register(gameCenter);
            gameCenter.Login(null);
            gameCenter.UpdateLeaderboard("rusher.leaderboard.01", 1234, null);
            gameCenter.UpdateLeaderboard("rusher.leaderboard.03", 5678, null);
            TapOn("GuiFinal/MainMenu/Share");
            TapOn("GuiFinal/Social/gamecenter");

            PickFeature("Harbour Score");
            Assert.NotNull(Drawn("5678"));
            Assert.Null(Drawn("1234"));

            PickFeature("Rusher Score");
            Assert.NotNull(Drawn("1234"));
            Assert.Null(Drawn("5678"));
        }
    }
}
