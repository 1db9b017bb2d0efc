/*
 * These tests drive the garage menus end to end through the helpers imported from Garage. Each
 * test first prepares a player in its own data folder and only then starts the garage, so the data
 * is in place when the scene loads. It then taps by text, texture or screen position and advances
 * engine time. Finally it checks what is drawn, which three controllers are active, and what a
 * fresh DAO reads back. xUnit builds a new instance for each test and disposes it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using RenreTo.GUI;
using UnityEngine;
using Xunit;
using static Rusher.Tests.Garage;

namespace Rusher.Tests
{
    // The garage's menus as a returning player starts them: the Player's _Garage scene on a prepared data folder.
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// The process id and a GUID in "N" form (32 hex digits, no hyphens) give each test
        /// instance a folder of its own, so runs in parallel never share stored data.
        /// </summary>
        string data = Path.Combine(Path.GetTempPath(), "rusher-menu-" + Environment.ProcessId + "-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Runs after every test, because xUnit disposes the instance it created for that test.
            CleanUp();
        }

        // A player past the tutorial (stories 3, 4, 6, 13 and 14 seen) with the starter car and its first skin applied.
        Player Prepare(float money)
        {
            // Returns the Player that PastTheTutorial hands back, so tests can read its vehicle
            // and look up items and skins for it.
            return PastTheTutorial(NewPlayer(data, money));
        }

        [Fact]
        public void MainMenuIsDrawnAndItsButtonsMoveTheThreeContextsTogether()
        {
            Prepare(15000);
            StartGarage();
            Assert.NotNull(Drawn("Ana"));
            Assert.NotNull(Drawn("15000"));
            Assert.NotNull(Drawn("BULLDOG RT"));
            // Controllers() names the top, content and bottom controllers in that order, joined by
            // commas. Each menu button must swap all three at once.
            Assert.Equal("TopbarController,ContentMainController,BottombarMainController", Controllers());

            TapOn("GARAGE");
            Assert.Equal("TopbarController,ContentGarageController,BottombarGarageController", Controllers());
            TapOn("GuiFinal/MainMenu/Back");
            // Back's switch is asserted only after a second of engine time. GARAGE and Options are
            // asserted right after their tap.
            Engine.Run(1);
            Assert.Equal("TopbarController,ContentMainController,BottombarMainController", Controllers());

            TapOn("GuiFinal/MainMenu/Options");
            Assert.Equal("TopBarOptionsController,ContentOptionsController,BottombarOptionsController", Controllers());
            TapOn("GuiFinal/MainMenu/Back");
            Engine.Run(1);
            Assert.Equal("TopbarController,ContentMainController,BottombarMainController", Controllers());
        }

        [Fact]
        public void ANewNameIsPersisted()
        {
            Prepare(15000);
            StartGarage();
            TapOn("Ana");
            // the name dialog: SKIP the sign-in, type the name, NEXT
            Tap(904, 405);
            // A fixed screen position, like the two taps on the dialog's buttons, so a change to
            // the dialog's layout moves these points.
            Tap(500, 340);
            HostInput.Type("Bea");
            // Half a second of engine time runs before NEXT, so the typed text has been taken in
            // first.
            Engine.Run(0.5f);
            Tap(904, 405);
            Engine.Run(1);
            // A new SystemInfoDAO reads the stored player, so this checks what was saved, not what
            // is shown on screen.
            Assert.Equal("Bea", new SystemInfoDAO().GetPlayer().Name);
            Assert.NotNull(Drawn("Bea"));
        }

        [Fact]
        public void GarageShowsTheNextVehicleWithItsPriceAndBuysItWithEnoughMoney()
        {
            Prepare(30000);
            StartGarage();
            TapOn("GARAGE");
            TapOn("GuiFinal/MainMenu/ArrowRight");
            Vehicle next = new VehicleDAO().GetVehicleByName("Bulldog RT Turbo");
            // The price label is drawn as "# " followed by the price. The Accept button is then
            // found by its localized text in upper case.
            TapOn("# " + next.Price);
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper());
            Player read = new SystemInfoDAO().GetPlayer();
            // With 30000 to start, the balance must drop by exactly the car's price, and the
            // bought car must become the current one.
            Assert.Equal(30000 - next.Price, read.Money);
            Assert.True(new PlayerDAO().IsMyOwn(read, next));
            Assert.Equal(next.Name, read.Vehicle.Name);
        }

        [Fact]
        public void GarageRefusesAVehicleThePlayerCannotPay()
        {
            Prepare(1000);
            StartGarage();
            TapOn("GARAGE");
            TapOn("GuiFinal/MainMenu/ArrowRight");
            Vehicle next = new VehicleDAO().GetVehicleByName("Bulldog RT Turbo");
            TapOn("# " + next.Price);
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper());
            Player read = new SystemInfoDAO().GetPlayer();
            // The balance stays exactly 1000 and the car stays unowned, while the buy dialog's
            // title is still drawn.
            Assert.Equal(1000f, read.Money);
            Assert.False(new PlayerDAO().IsMyOwn(read, next));
            Assert.NotNull(Drawn(Localize.Instance.LocalizeKey("@{Garage.Buy.VehicleTitle}")));
        }

        [Fact]
        public void AnImprovementBoughtIsAppliedAndPaid()
        {
            Player player = Prepare(15000);
            StartGarage();
            TapOn("GARAGE");
            TapOn(Localize.Instance.LocalizeKey("@{Garage.Improvements}"));
            // Takes the first nitro item listed for the current vehicle. Indexing [0] needs at
            // least one such item to exist.
            Item nitro = new VehicleDAO().GetItemsByVehicleAndCategory(player.Vehicle, new CategoryDAO().GetNitroCategory())[0];
            Assert.NotNull(Drawn("# " + nitro.Price));
            GUIRecord buy = GUI.Drawn.First(r => r.Text == Localize.Instance.LocalizeKey("@{ImprovementsPanel.Buy}"));
            // First throws if no Buy label is drawn. The tap lands on the centre of that label's
            // rectangle.
            Tap(buy.Rect.center.x, buy.Rect.center.y);
            Player read = new SystemInfoDAO().GetPlayer();
            Assert.Equal(15000 - nitro.Price, read.Money);
            Assert.True(new PlayerDAO().IsMyOwn(read, nitro));
            // Buying must also apply the item, not only add it to the player's own items.
            Assert.Contains(new PlayerDAO().GetAppliedVehicleItems(read, read.Vehicle), i => i.ID == nitro.ID);
        }

        [Fact]
        public void AChangedSettingTurnsItsAlternativeOffAndIsShownAfterARestart()
        {
            Prepare(15000);
            StartGarage();
            TapOn("GuiFinal/MainMenu/Options");
            TapOn("MPH");
            Assert.Equal(SystemInfo.MeasureUnits.Imperial, new SystemInfoDAO().GetSystemInfo().MeasureUnit);
            Assert.False(Drawn("KM/H").On);
            // Restarts the world, then points the engine back at the same data folder before the
            // garage starts, so the new run reads the saved settings.
            TestWorld.Start(TestWorld.GameAssets);
            Engine.PersistentDataPath = data;
            StartGarage();
            Assert.Equal(SystemInfo.MeasureUnits.Imperial, new SystemInfoDAO().GetSystemInfo().MeasureUnit);
            TapOn("GuiFinal/MainMenu/Options");
            Assert.True(Drawn("MPH").On);
            Assert.False(Drawn("KM/H").On);
        }

        [Fact]
        public void TheFirstStartOfADayPaysTheDailyRewardAndSaysSo()
        {
            Prepare(15000);
            GameInfoDAO gameInfoDAO = new GameInfoDAO();
            GameInfo gameInfo = gameInfoDAO.GetGameInfo();
            // A last session one day ago with Daily at 1 counts as the first start of a new day.
            // After four seconds Daily reads 2 and money reads 15000 + 4000 = 19000.
            gameInfo.LastSession = DateTime.Now.AddDays(-1);
            gameInfo.Daily = 1;
            gameInfoDAO.Persist(gameInfo);
            StartGarage();
            Engine.Run(4);
            Assert.Equal(2, gameInfoDAO.GetGameInfo().Daily);
            Assert.Equal(15000f + 4000, new SystemInfoDAO().GetPlayer().Money);
            Assert.NotNull(Drawn(Localize.Instance.LocalizeKey("@{DailyReward.Title}")));
        }

        [Fact]
        public void TheCreditsRollAfterTheCarsAndGoBackToTheGarageAtTheirEnd()
        {
            Prepare(15000);
            StartGarage();
            TapOn("GuiFinal/MainMenu/Credits");
            // After 35 seconds the Credits scene is running. After 70 more, 105 seconds in all,
            // the game is back in _Garage.
            Engine.Run(35);
            Assert.Equal("Credits", Application.loadedLevelName);
            Assert.NotNull(Drawn("Developed by"));
            Engine.Run(70);
            Assert.Equal("_Garage", Application.loadedLevelName);
            Assert.NotNull(Drawn("Ana"));
        }

        [Fact]
        public void TheHelpButtonShowsTheScreensHelpUntilATap()
        {
            Prepare(15000);
            StartGarage();
            TapOn("GuiFinal/MainMenu/Help");
            Assert.NotNull(Drawn(Localize.Instance.LocalizeKey("@{Help.Main.Store}")));
            Assert.NotNull(Drawn("GuiFinal/MainMenu/ArrowDown"));
            // A tap anywhere closes the help, and the garage button then works again as usual.
            Tap(700, 400);
            Assert.Null(Drawn(Localize.Instance.LocalizeKey("@{Help.Main.Store}")));
            TapOn("GARAGE");
            Assert.Equal("TopbarController,ContentGarageController,BottombarGarageController", Controllers());

            // the race's controls help, as RaceStart shows it after the first story: any tap closes it and resumes
            bool resumed = false;
            ControlsHelp.Show(() => resumed = true);
            // One engine step lets the help be drawn before it is checked.
            Engine.Step();
            Assert.NotNull(Drawn(Localize.Instance.LocalizeKey("@{ControlsHelp.Steer}")));
            Tap(500, 400);
            Assert.True(resumed);
            Assert.Null(Drawn(Localize.Instance.LocalizeKey("@{ControlsHelp.Steer}")));
        }

        // The skins folder cannot be written (a file stands where it goes): saving a custom skin reports the failure as an error.
        [Fact]
        public void ACustomSkinThatCannotBeWrittenIsReportedAsAnError()
        {
            Player player = Prepare(15000);
            // the paintshop's base skin, as the first start imports it into the data folder
            string png = Path.Combine(data, new VehicleDAO().GetDefaultSkin(player.Vehicle).ItemPath);
            Directory.CreateDirectory(Path.GetDirectoryName(png));
            File.WriteAllBytes(png, new Texture2D(8, 8).EncodeToPNG());
            // An empty file named after the skin category sits in data/Vehicles, where the skins
            // folder would go.
            File.WriteAllText(Path.Combine(data, "Vehicles", new CategoryDAO().GetSkinCategory().Name), string.Empty);
            StartGarage();
            TapOn("GARAGE");
            TapOn(Localize.Instance.LocalizeKey("@{Garage.Paintshop}"));
            TapOn("GuiFinal/MainMenu/LayersButton");
            TapOn("GuiFinal/Paint/CarLayer");
            // Picks the first reflect colour slot drawn, which gives the skin a change to save.
            GUIRecord first = GUI.Drawn.First(r => r.Texture == "GuiFinal/Paint/ColorSlotReflect");
            Tap(first.Rect.center.x, first.Rect.center.y);
            // Counts the log lines so far, so only lines logged while saving are searched.
            int logged = Engine.Logged.Count;

            TapOn("GuiFinal/MainMenu/SkinsButton");
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper());

            Assert.Contains(Engine.Logged.Skip(logged), l => l.StartsWith("Error"));
        }
    }
}
