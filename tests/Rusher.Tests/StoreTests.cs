/*
 * Tests the garage's store and paintshop by tapping the GUI records each frame draws, then reading
 * the outcome back through the DAOs or the paintshop's Customizer. Prepare builds a player in this
 * test's own data folder and writes the skin images the paintshop reads. Each test then opens the
 * store or paintshop through StartGarage and finds its widgets in GUI.Drawn by text, texture or
 * rect, tapping their centres. The helpers that open a screen must run after Prepare, and the
 * Customizer property only while the paintshop is the current content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RenreTo.GUI;
using UnityEngine;
using Xunit;
using static Rusher.Tests.Garage;

namespace Rusher.Tests
{
    // The store and the paintshop of the garage, as a returning player reaches them (the _Garage scene, as MenuTests starts it).
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the process id plus a fresh Guid gives
        /// every test its own data folder, and no save carries over from one test to the next.
        /// </summary>
        string data = Path.Combine(Path.GetTempPath(), "rusher-store-" + Environment.ProcessId + "-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // CleanUp is the Garage helper, reached through the static using; StartTests' Dispose
            // calls it as well.
            CleanUp();
        }

        // A player past the tutorial (stories 3, 4, 6, 13 and 14 seen) with the starter car and its first skin applied.
        Player Prepare(float money)
        {
            // NewPlayer gets this test's data folder and the starting money; PastTheTutorial takes
            // the player it returns.
            Player player = PastTheTutorial(NewPlayer(data, money));
            // the vehicle's skins, as the first start imports them into the data folder
            foreach (Item s in new List<Item>(new VehicleDAO().GetVehicleSkins(player.Vehicle)) { new VehicleDAO().GetDefaultSkin(player.Vehicle) })
            {
                // The collection initializer adds the default skin after the vehicle's listed
                // skins on a new list, so the DAO's list is left as it was; a default skin that is
                // also listed is simply written twice.
                string png = Path.Combine(data, s.ItemPath);
                // ItemPath can name subfolders below the data folder, and WriteAllBytes does not
                // create them.
                Directory.CreateDirectory(Path.GetDirectoryName(png));
                // Any small valid PNG will do; an 8x8 texture encoded through the engine gives
                // one.
                File.WriteAllBytes(png, new Texture2D(8, 8).EncodeToPNG());
            }
            return player;
        }

        /// <summary>
        /// Goes from the garage's main menu to the store by the Store icon's texture, then
        /// dismisses the dialog that comes up with its Ok button.
        /// </summary>
        static void OpenStore()
        {
            StartGarage();
            TapOn("GuiFinal/MainMenu/Store");
            // The Ok label is looked up through Localize and upper-cased before it is matched
            // against the drawn text.
            TapOn(Localize.Instance.LocalizeKey("@{Strings.Ok}").ToUpper());
        }

        // The pack's BUY button, on the first page of the store.
        static void TapBuy(string pack)
        {
            GUIRecord title = Drawn(pack);
            // A pack's BUY is the first button whose left edge lies strictly inside its title's
            // horizontal span: with a title from x 100 to 300, a BUY at x 150 matches, and one at
            // x 400 belongs to the next pack.
            GUIRecord buy = GUI.Drawn.First(r => r.Kind == "Button" && r.Text == "BUY" && r.Rect.x > title.Rect.x && r.Rect.x < title.Rect.xMax);
            Tap(buy.Rect.center.x, buy.Rect.center.y);
            // The wait of 1.5 s lets the purchase and the dialogs that follow it play out before
            // the test checks anything.
            Engine.Run(1.5f);
        }

        /// <summary>
        /// A swipe in GUI coordinates: a Began touch, ten Moved touches at even steps, then Ended,
        /// each on its own frame. From 900 to 100 the moves land at 820, 740 and so on down to 100.
        /// </summary>
        static void Drag(float fromX, float toX, float y)
        {
            TestWorld.Touch(0, fromX, y, TouchPhase.Began);
            Engine.Step();
            for (int i = 1; i <= 10; i++)
            {
                TestWorld.Touch(0, fromX + (toX - fromX) * i / 10, y, TouchPhase.Moved);
                Engine.Step();
            }
            TestWorld.Touch(0, toX, y, TouchPhase.Ended);
            Engine.Step();
            Engine.Run(1);
        }

        static void OpenPaintshop()
        {
            StartGarage();
            TapOn("GARAGE");
            TapOn(Localize.Instance.LocalizeKey("@{Garage.Paintshop}"));
        }

        static Customizer Customizer
        {
            // Reads the paintshop controller's private customizer field; if the current controller
            // is not a ContentPaintshopController, the cast or GetValue throws.
            get { return (Customizer)typeof(ContentPaintshopController).GetField("customizer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Menus.ContentContext.GetCurrentController()); }
        }

        static string Accept { get { return Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(); } }

        [Fact]
        public void StoreListsThePacksAndAnUnpaidPurchaseChangesNothing()
        {
            Player player = Prepare(15000);
            OpenStore();
            foreach (Item pack in new StoreDAO().GetAllPacks().Take(3))
            {
                Assert.NotNull(Drawn(pack.Name));
                Assert.NotNull(Drawn("$" + pack.Price));
            }

            // No paid answer has been queued here, so the purchase fails: the money, the gold flag
            // and the log show that nothing was granted.
            TapBuy("GOLD Experience");
            Assert.Equal(15000f, new SystemInfoDAO().GetPlayer().Money);
            Assert.False(new StoreDAO().IsGold());
            Assert.Contains(Engine.Logged, l => l.StartsWith("In-app purchase failed"));

            // Remove Ads only brings up its own panel; with no purchase made, the advertising flag
            // stays off.
            TapOn(Localize.Instance.LocalizeKey("@{Store.RemoveAdsButton}"));
            Assert.NotNull(Drawn(Localize.Instance.LocalizeKey("@{Store.RemoveAds}")));
            Assert.False(new GameInfoDAO().GetGameInfo().RemoveAdvertising);
        }

        [Fact]
        public void APaidPackGrantsItsMoneyAndItemsAndRemovesAds()
        {
            Prepare(15000);
            // Queued before the store opens, so the purchases that follow are answered as paid.
            GoogleIAB.AnswerPaid(true);
            OpenStore();
            TapBuy("GOLD Experience");
            Assert.True(new StoreDAO().IsGold());
            Assert.True(new GameInfoDAO().GetGameInfo().RemoveAdvertising);

            // Swipes 800 px to the left at y 300 to bring Money Pack S onto the screen.
            Drag(900, 100, 300);
            TapBuy("Money Pack S");
            // The Money Pack S is expected to add 50000 to the 15000 the player started with.
            Assert.Equal(15000f + 50000, new SystemInfoDAO().GetPlayer().Money);
        }

        [Fact]
        public void AColourPickedIsAppliedToTheSelectedLayer()
        {
            Player player = Prepare(15000);
            OpenPaintshop();
            TapOn("GuiFinal/MainMenu/LayersButton");
            TapOn("GuiFinal/Paint/CarLayer");
            // The first colour slot drawn in the car layer's palette; its colour should match the
            // first colour ColorDAO lists for the vehicle.
            GUIRecord first = GUI.Drawn.First(r => r.Texture == "GuiFinal/Paint/ColorSlotReflect");
            Tap(first.Rect.center.x, first.Rect.center.y);
            Assert.Equal(new ColorDAO().GetColors(player.Vehicle)[0].Color, Customizer.BaseColor);
        }

        // The skins list's first BUY (the vehicle's second skin, the first is owned), then ACCEPT.
        static Skin BuySecondSkin(Player player)
        {
            // Index 1 needs the vehicle to have at least two skins; the first is the one Prepare
            // applied.
            Skin second = new VehicleDAO().GetVehicleSkins(player.Vehicle)[1];
            OpenPaintshop();
            TapOn("GuiFinal/MainMenu/SkinsButton");
            // The skins list shows prices with a "# " prefix, unlike the store's "$".
            Assert.NotNull(Drawn("# " + second.Price));
            GUIRecord buy = GUI.Drawn.First(r => r.Kind == "Button" && r.Text == "BUY");
            Tap(buy.Rect.center.x, buy.Rect.center.y);
            TapOn(Accept);
            return second;
        }

        [Fact]
        public void ASkinBoughtIsPaidAndOwned()
        {
            Player player = Prepare(15000);
            Skin second = BuySecondSkin(player);
            Player read = new SystemInfoDAO().GetPlayer();
            // Only the skin's price leaves the money: 15000 minus that price.
            Assert.Equal(15000 - second.Price, read.Money);
            Assert.True(new PlayerDAO().IsMyOwn(read, second));
        }

        [Fact]
        public void ASkinThePlayerCannotPayIsRefused()
        {
            // With only 1000 the skin cannot be paid, so the money and the ownership stay as they
            // were and the skin-buy dialog stays on screen.
            Player player = Prepare(1000);
            Skin second = BuySecondSkin(player);
            Player read = new SystemInfoDAO().GetPlayer();
            Assert.Equal(1000f, read.Money);
            Assert.False(new PlayerDAO().IsMyOwn(read, second));
            Assert.NotNull(Drawn(Localize.Instance.LocalizeKey("@{SkinsPanel.Buy.SkinTitle}")));
        }

        [Fact]
        public void ACustomSkinSavedIsWrittenAndListedAndDeletingItRemovesBoth()
        {
            Player player = Prepare(15000);
            // Counted before the save, so exactly one skin must be added by the custom save.
            int before = new VehicleDAO().GetVehicleSkins(player.Vehicle).Count;
            OpenPaintshop();
            TapOn("GuiFinal/MainMenu/LayersButton");
            TapOn("GuiFinal/Paint/CarLayer");
            GUIRecord first = GUI.Drawn.First(r => r.Texture == "GuiFinal/Paint/ColorSlotReflect");
            Tap(first.Rect.center.x, first.Rect.center.y);
            TapOn("GuiFinal/MainMenu/SkinsButton");
            // Accepting as the skins list opens over a changed paint is what saves the custom
            // skin.
            TapOn(Accept);
            Engine.Run(1);

            List<Skin> skins = new VehicleDAO().GetVehicleSkins(player.Vehicle);
            Assert.Equal(before + 1, skins.Count);
            // The new custom skin is expected to be the last in the list.
            Skin custom = skins.Last();
            Assert.EndsWith("Custom", custom.Name);
            string png = Path.Combine(data, custom.ItemPath);
            Assert.True(File.Exists(png), png);
            // saved, the paintshop goes back to the garage; the skins list, opened again, shows it with its delete button
            TapOn(Localize.Instance.LocalizeKey("@{Garage.Paintshop}"));
            TapOn("GuiFinal/MainMenu/SkinsButton");
            Assert.NotNull(Drawn(Localize.Instance.LocalizeKey("@{SkinsPanel.Delete}")));

            TapOn(Localize.Instance.LocalizeKey("@{SkinsPanel.Delete}"));
            TapOn(Accept);
            // Deleting must remove both the PNG on disk and the skin's row.
            Assert.False(File.Exists(png));
            Assert.Equal(before, new VehicleDAO().GetVehicleSkins(player.Vehicle).Count);
        }

        // Layer 1 picked in the layers panel, the vinyls opened with its "+", the first vinyl (Flames) bought and put on it.
        static Item AddFirstVinyl()
        {
            // The first item of the first vinyl category; its price and name are used to find its
            // widgets.
            Item vinyl = new ItemDAO().GetItems(new CategoryDAO().GetVinylsCategories()[0])[0];
            OpenPaintshop();
            TapOn("GuiFinal/MainMenu/LayersButton");
            // The layer 1 toggle is found by its position, at x 0 and y 160.
            TapOn(r => r.Kind == "Toggle" && r.Rect.x == 0 && r.Rect.y == 160);
            TapOn(r => r.Kind == "Toggle" && r.Text == "+");
            Assert.NotNull(Drawn("# " + vinyl.Price));
            TapOn(r => r.Kind == "Button" && r.Text == "BUY");
            TapOn(Accept);
            // Tapping the bought vinyl's name puts it on the selected layer.
            TapOn(vinyl.Name);
            return vinyl;
        }

        [Fact]
        public void AVinylBoughtIsPaidOwnedAndAddedAsALayer()
        {
            Prepare(15000);
            Item vinyl = AddFirstVinyl();
            Player read = new SystemInfoDAO().GetPlayer();
            Assert.Equal(15000 - vinyl.Price, read.Money);
            Assert.True(new PlayerDAO().IsMyOwn(read, vinyl));
            // Layer 1 of the panel is index 0 of the Customizer.
            Assert.NotNull(Customizer.GetLayer(0).Texture);
            Assert.NotNull(Drawn(vinyl.Icon));
        }

        // The tools of the bottom bar: picking the layer chose Move, Rotate is chosen by its toggle, the flips flip the layer.
        // (A drag on the car would apply the tool, but the engine stand-in's raycasts hit nothing: the drag turns the camera.)
        [Fact]
        public void ALayerIsFlippedAndItsToolChosenByTheButtons()
        {
            Prepare(15000);
            AddFirstVinyl();
            CustomizerController tool = (CustomizerController)UnityEngine.Object.FindObjectOfType(typeof(CustomizerController));
            Assert.Equal(CustomizerController.CustomizationMode.Move, tool.Mode);
            TapOn("GuiFinal/MainMenu/RotateLayerButton");
            Assert.Equal(CustomizerController.CustomizationMode.Rotate, tool.Mode);
            // Each flip negates one axis of the layer's scale: (sx, sy) becomes (-sx, sy) after
            // the horizontal flip, then (-sx, -sy) after the vertical one.
            Vector2 scale = Customizer.GetLayer(0).Scale;
            TapOn("GuiFinal/MainMenu/FlipHorizontalLayerButton");
            Assert.Equal(new Vector2(-scale.x, scale.y), Customizer.GetLayer(0).Scale);
            TapOn("GuiFinal/MainMenu/FlipVerticalLayerButton");
            Assert.Equal(new Vector2(-scale.x, -scale.y), Customizer.GetLayer(0).Scale);
        }

        [Fact]
        public void ALayerDeletedIsGone()
        {
            Prepare(15000);
            Item vinyl = AddFirstVinyl();
            // Selects layer 1 again, then its "x" toggle takes the vinyl off it.
            TapOn(r => r.Kind == "Toggle" && r.Rect.x == 0 && r.Rect.y == 160);
            TapOn(r => r.Kind == "Toggle" && r.Text == "x");
            Assert.Null(Customizer.GetLayer(0).Texture);
            Assert.Null(Drawn(vinyl.Icon));
        }

        // A returning player whose car has no skin (the roulette cut short after story 5 was stored) gets one drawn and the menu.
        [Fact]
        public void ACarWithoutASkinGetsOneDrawnWhenStory5WasSeen()
        {
            Player player = Prepare(15000);
            new StoryDAO().Persist(new Story(5));
            // Story 5 is stored as seen and the car's applied skin row is removed, the state this
            // test expects StartGarage to repair.
            new PlayerDAO().DeleteAppliedItem(player, player.Vehicle, new CategoryDAO().GetSkinCategory());
            StartGarage();
            Engine.Run(5);
            Assert.NotNull(new PlayerDAO().GetAppliedSkin(player, player.Vehicle));
            Assert.NotNull(Drawn("Ana"));
        }

        // A category fully improved on one car hides its BUY; another owned car's improvements show it again.
        [Fact]
        public void AnotherCarsImprovementsCanBeBoughtAfterOneCategoryIsFullOnTheFirst()
        {
            Player player = Prepare(15000);
            foreach (VehicleItem item in new VehicleDAO().GetVehicleItemsByVehicle(player.Vehicle))
                if (item.Category.Name == "Improvements/Nitro") new PlayerDAO().Persist(new PlayerItem(player, item));
            // A second owned car gives ArrowRight a car to move to.
            new PlayerDAO().Persist(new PlayerItem(player, new VehicleDAO().GetVehicleByName("Bulldog RT Turbo")));
            StartGarage();
            TapOn("GARAGE");
            TapOn("IMPROVEMENTS");
            // Four BUYs on the first car, one fewer than the five on the second car, since its
            // full Nitro category shows none.
            Assert.Equal(4, GUI.Drawn.Count(r => r.Text == "BUY"));
            TapOn("IMPROVEMENTS");
            TapOn("GuiFinal/MainMenu/ArrowRight");
            TapOn("IMPROVEMENTS");
            Assert.Equal(5, GUI.Drawn.Count(r => r.Text == "BUY"));
        }
    }
}
