/*
 * Checks the game's UI and engine framework on its own. Each test starts the test world with
 * either test data or the game's assets, builds the framework objects it needs directly, and feeds
 * in synthetic touches, key presses or frames. It then asserts on what was drawn, fired, called or
 * logged. Timers, animations and gestures advance only as Engine.Step and Engine.Run drive frames.
 * Nested helper classes give the framework owners, listeners and controllers shaped like the
 * game's, with private fields and handlers that the framework has to find by itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Fusion.Concurrency;
using RenreTo;
using RenreTo.Concurrency;
using RenreTo.Gestures;
using RenreTo.GUI;
using UnityEngine;
using Xunit;

namespace Rusher.Tests
{
    /// <summary>
    /// Every test begins with TestWorld.Start except the CSV test, which only reads a file.
    /// </summary>
    public class FrameworkTests
    {
        // The owner of a layout, as the game's screens are: private widget fields and a private handler.
        class Owner
        {
            /// <summary>
            /// These start as null, so only binding can set them. BindUi fills these private fields
            /// from the layout widgets whose names match, which the asserts on Panel, Title and Ok
            /// check.
            /// </summary>
            private Group panel = null;
            private Label title = null;
            private Box ok = null;
            public int Taps;

            public Group Panel { get { return panel; } }
            public Label Title { get { return title; } }
            public Box Ok { get { return ok; } }

            /// <summary>
            /// This is never called from the test: the layout wires it to the Ok box's tap, and
            /// Taps shows it fired once.
            /// </summary>
            private void OnOkTap(TapEvent e) { Taps++; }
        }

        [Fact]
        public void LayoutBindsFieldsFiresHandlersAndDraws()
        {
            TestWorld.Start(TestWorld.TestData);
            Owner owner = new Owner();

            // The bound layout's root is expected to be the object placed in the panel field.
            Container root = GUIBinder.BindUi(owner, "GUI/Json/FrameworkTest");

            Assert.Same(root, owner.Panel);
            Assert.Same(owner.Title, root.Get<Label>("Title"));
            Assert.Same(owner.Ok, root.Get<Box>("Ok"));

            // One step draws the layout into GUI.Drawn.
            Engine.Step();
            GUIRecord label = GUI.Drawn.Find(r => r.Kind == "Label" && r.Text == "Hello");
            Assert.NotNull(label);
            // The box spans 100..300 by 100..200, so the touch at (150, 150) below falls inside
            // it.
            Assert.Equal(new Rect(20, 10, 200, 40), label.Rect);
            Assert.Contains(GUI.Drawn, r => r.Kind == "Box" && r.Rect == new Rect(100, 100, 200, 100));

            // A began touch and an ended touch at the same point on finger 0 make one tap.
            TestWorld.Touch(0, 150, 150, TouchPhase.Began);
            TestWorld.Touch(0, 150, 150, TouchPhase.Ended);
            Engine.Run(0.5f);
            Assert.Equal(1, owner.Taps);
        }

        [Fact]
        public void SyntheticTouchesGiveTapDragAndPinch()
        {
            TestWorld.Start(TestWorld.GameAssets);
            GestureSystem gestures = GestureSystem.SharedInstance;
            List<string> seen = new List<string>();
            float pinch = 0;
            gestures.OnTap += e => seen.Add("tap");
            gestures.OnDrag += e => seen.Add("drag");
            gestures.OnPinch += e => { seen.Add("pinch"); pinch += e.Delta; };

            // Down and up at the same point with no movement should give a tap and nothing else.
            HostInput.Touch(0, 100, 100, TouchPhase.Began);
            HostInput.Touch(0, 100, 100, TouchPhase.Ended);
            Engine.Run(0.5f);
            Assert.Equal(new[] { "tap" }, seen);

            seen.Clear();
            HostInput.Touch(0, 100, 100, TouchPhase.Began);
            // A 40-pixel move between down and up reads as a drag.
            HostInput.Touch(0, 140, 100, TouchPhase.Moved);
            HostInput.Touch(0, 140, 100, TouchPhase.Ended);
            Engine.Run(0.5f);
            Assert.Contains("drag", seen);

            seen.Clear();
            // The two fingers start 100 apart and each moves 50 outward, to 200 apart; the
            // widening spread gives a positive pinch delta.
            HostInput.Touch(0, 400, 300, TouchPhase.Began);
            HostInput.Touch(1, 500, 300, TouchPhase.Began);
            HostInput.Touch(0, 400, 300, TouchPhase.Stationary);
            HostInput.Touch(1, 500, 300, TouchPhase.Stationary);
            HostInput.Touch(0, 350, 300, TouchPhase.Moved);
            HostInput.Touch(1, 550, 300, TouchPhase.Moved);
            Engine.Step(); Engine.Step(); Engine.Step();
            Assert.Contains("pinch", seen);
            Assert.True(pinch > 0);
        }

        [Fact]
        public void InterpolatorsAndWidgetAnimationsAdvanceWithTime()
        {
            TestWorld.Start(TestWorld.GameAssets);
            Engine.Step();
            // Goes from 0 to 10 over one second, so it reads about 5 at the halfway point.
            LinearInterpolator interpolator = new LinearInterpolator(0f, 10f, 1f);
            Label label = new Label("Fading", "Text");
            bool ended = false;
            label.SetWidgetAnimation(new FadeInAnimation(1f), () => ended = true);

            Assert.Equal(0f, interpolator.Interpolate());
            // At 0.5 s both values are near the middle, within a margin for the frame step.
            Engine.Run(0.5f);
            Assert.InRange(interpolator.Interpolate(), 4.5f, 5.5f);
            Assert.InRange(label.GetColor().a, 0.4f, 0.6f);
            Assert.False(ended);

            // 0.6 more seconds pass the 1 s end, so both values land exactly on their final values
            // and the end callback has run.
            Engine.Run(0.6f);
            Assert.Equal(10f, interpolator.Interpolate());
            Assert.True(interpolator.HasFinished());
            Assert.True(ended);
            Assert.Equal(1f, label.GetColor().a);
        }

        [Fact]
        public void TimerCallsBackAfterItsDelay()
        {
            TestWorld.Start(TestWorld.GameAssets);
            int calls = 0;
            new RenreTo.Concurrency.Timer(t => calls++, 1f).Schedule();

            // A one-shot timer with a 1 s delay: 0.9 s is too early, and the total of 1.1 s is
            // past the delay.
            Engine.Run(0.9f);
            Assert.Equal(0, calls);
            Engine.Run(0.2f);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void CsvParsesAFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "rusher-framework-test.csv");
            // A header row and two data rows; the second data row has no Price cell.
            File.WriteAllLines(file, new[] { "Name;Speed;Price", "Rusher;210;5000", "Bolt;180" });

            CSV csv = new CSV(file, true, ';');

            // The header is not counted, which leaves two rows.
            Assert.Equal(2, csv.RowCount());
            Assert.Equal("210", csv.Get("Speed", 0));
            // Column 0 of row 1 gives Bolt, and a missing cell reads as null, not as an empty
            // string.
            Assert.Equal("Bolt", csv.Get(0, 1));
            Assert.Null(csv.Get("Price", 1));
            File.Delete(file);
        }

        [Fact]
        public void LocalizeReplacesKeyMarkers()
        {
            TestWorld.Start(TestWorld.GameAssets);
            Localize.Instance.CurrentLanguage = SystemLanguage.Spanish;
            // Each @{...} marker is replaced by the current language's text, and the surrounding
            // brackets stay.
            Assert.Equal("[Aceptar] [Cancelar]", Localize.Instance.LocalizeKey("[@{Strings.Accept}] [@{Strings.Cancel}]"));

            Localize.Instance.CurrentLanguage = SystemLanguage.English;
            Assert.Equal("Loading...", Localize.Instance.LocalizeKey("@{Strings.Loading}"));
            // An unknown key is left as its bare name: the marker syntax is removed and the
            // trailing ! is kept.
            Assert.Equal("No.Such.Key!", Localize.Instance.LocalizeKey("@{No.Such.Key}!"));
        }

        // A Work as the game writes them: it runs concurrently and hands its result to the main thread.
        class Probe : Work
        {
            public int WorkThread, CallbackThread;

            protected override void DoInternalWork()
            {
                // Records the worker's thread id, then queues a callback that records the id of
                // the thread it runs on.
                WorkThread = Thread.CurrentThread.ManagedThreadId;
                UnityThreading.RunInMainThread(() => CallbackThread = Thread.CurrentThread.ManagedThreadId);
            }
        }

        [Fact]
        public void WorkRunsOnAWorkerAndHandsBackToTheMainThread()
        {
            TestWorld.Start(TestWorld.GameAssets);
            int mainThread = Thread.CurrentThread.ManagedThreadId;
            Probe probe = new Probe();

            UnityThreading.Schedule(probe);
            // Up to 200 rounds of 10 ms. Stepping runs queued main-thread callbacks, so
            // CallbackThread stays 0 until a step after the work has finished.
            for (int i = 0; i < 200 && probe.CallbackThread == 0; i++) {
                Thread.Sleep(10);
                Engine.Step();
            }

            Assert.NotEqual(0, probe.WorkThread);
            Assert.NotEqual(mainThread, probe.WorkThread);
            Assert.Equal(mainThread, probe.CallbackThread);
            // Scheduling work is expected to create a helper game object under this name.
            Assert.NotNull(GameObject.Find("__UnityThreading"));
        }

        [Fact]
        public void ButtonShortcutClicksOncePerKeyPress()
        {
            TestWorld.Start(TestWorld.GameAssets);
            Button back = new Button("Back", "Back");
            back.SetSize(100, 40);
            back.SetShortcut(KeyCode.Escape);
            int clicks = 0;
            back.OnClick += w => clicks++;

            // One key press followed by 0.2 s of frames must produce only one click.
            HostInput.Key(KeyCode.Escape);
            Engine.Run(0.2f);

            Assert.Equal(1, clicks);
        }

        [Fact]
        public void TouchPagerKeepsPagesUsableAfterRemovals()
        {
            TestWorld.Start(TestWorld.GameAssets);
            TouchPager pager = new TouchPager("Pager", 3);

            // Removing the middle of three pages and then adding one leaves three pages.
            Assert.True(pager.Remove(pager.GetPage(1).GetName()));
            pager.Add();
            Assert.Equal(3, pager.GetNumberOfPages());

            pager.SetCurrentPage(2);
            // Shrinking to two pages while on page 2 clamps the current page to 1, the last valid
            // index.
            pager.SetNumberOfPages(2);
            Assert.Equal(1, pager.GetCurrentPage());
            pager.SetCurrentPage(0);
            Assert.Equal(0, pager.GetCurrentPage());
        }

        [Fact]
        public void ListRemoveAllDuringAnAnimationKeepsDrawing()
        {
            TestWorld.Start(TestWorld.GameAssets);
            List list = new List("Items");
            list.SetSize(200, 200);
            ListItem first = new ListItem("First");
            list.AddItem(first);
            list.AddItem(new ListItem("Second"));
            Engine.Step();

            // Removing one item starts an animation. RemoveAll during that animation must leave no
            // children and log no exception while frames keep drawing.
            list.RemoveItem(first);
            list.RemoveAll();
            Engine.Run(0.5f);

            Assert.Equal(0, list.GetChildCount());
            Assert.DoesNotContain(Engine.Logged, l => l.Contains("Exception"));
        }

        class Honk { }
        class HonkListener
        {
            public int Heard;
            private void OnHonk(object source, Honk evt) { Heard++; }
        }

        [Fact]
        public void AListenerOfADestroyedCarHearsNoOtherCar()
        {
            TestWorld.Start(TestWorld.GameAssets);
            GameObject car = new GameObject("Car"), other = new GameObject("Other");
            HonkListener listener = new HonkListener();
            // The subscription is tied to the car object. Once the car is destroyed, a dispatch
            // from another object must not reach the listener.
            EventBus.Instance.Subscribe<Honk>(car, listener);

            Object.DestroyImmediate(car);
            EventBus.Instance.Dispacth(other, new Honk());

            Assert.Equal(0, listener.Heard);
            // The bus is a shared instance, so this listener is removed to keep it out of later
            // tests.
            EventBus.Instance.UnsubscribeAll();
        }

        [Fact]
        public void APeriodicTimerStoppedByItsHandlerFiresOnce()
        {
            TestWorld.Start(TestWorld.GameAssets);
            int calls = 0;
            // The timer fires first after 0.5 s and then every 0.5 s. Its handler stops it on the
            // first call, so 3 s of frames give one call instead of six.
            new RenreTo.Concurrency.Timer(t => { calls++; t.Stop(); }, 0.5f, 0.5f).Schedule();

            Engine.Run(3f);

            Assert.Equal(1, calls);
        }

        [Fact]
        public void ANewTwoFingerTouchAfterAllFingersLiftGivesNoPinch()
        {
            TestWorld.Start(TestWorld.GameAssets);
            GestureSystem gestures = GestureSystem.SharedInstance;
            int pinches = 0;
            gestures.OnPinch += e => pinches++;

            // The first pair lifts completely before a new pair lands 700 apart. Nothing moves
            // after landing, so no pinch should fire.
            HostInput.Touch(0, 400, 300, TouchPhase.Began);
            HostInput.Touch(1, 500, 300, TouchPhase.Began);
            HostInput.Touch(0, 400, 300, TouchPhase.Ended);
            HostInput.Touch(1, 500, 300, TouchPhase.Ended);
            Engine.Run(0.5f);
            HostInput.Touch(0, 100, 300, TouchPhase.Began);
            HostInput.Touch(1, 800, 300, TouchPhase.Began);
            HostInput.Touch(0, 100, 300, TouchPhase.Stationary);
            HostInput.Touch(1, 800, 300, TouchPhase.Stationary);
            Engine.Step(); Engine.Step(); Engine.Step();

            Assert.Equal(0, pinches);
        }

        [Fact]
        public void GetTouchGivesTheOnlyTouchWhateverItsFinger()
        {
            TestWorld.Start(TestWorld.GameAssets);
            GestureSystem gestures = GestureSystem.SharedInstance;

            // Only finger 1 is down: index 0 gives that touch, and index 1 gives null because
            // there is only one touch.
            HostInput.Touch(1, 200, 300, TouchPhase.Began);
            HostInput.Touch(1, 200, 300, TouchPhase.Stationary);
            Engine.Step(); Engine.Step();

            Assert.Equal(1, gestures.GetTouch(0).FingerId);
            Assert.Null(gestures.GetTouch(1));
        }

        /// <summary>
        /// Both controllers share this list so the order of handled requests can be checked; it is
        /// cleared before dispatching.
        /// </summary>
        static readonly List<string> handled = new List<string>();
        class GarageController : RenreTo.MVC.Controller
        {
            public void HandleRequest(System.Uri uri, Dictionary<string, string> parameters) { handled.Add("garage"); }
        }
        class BuyController : RenreTo.MVC.Controller
        {
            public void HandleRequest(System.Uri uri, Dictionary<string, string> parameters) { handled.Add("buy"); }
        }

        [Fact]
        public void DispatcherSendsARequestToTheMappingOfItsWholePath()
        {
            TestWorld.Start(TestWorld.GameAssets);
            Dispatcher dispatcher = Dispatcher.Instance;
            // One pattern is a prefix of the other. The /garage/buy request must reach the longer
            // mapping, and its query string does not stop the match.
            dispatcher.mappings = new[] {
                new Dispatcher.Mapping { pattern = "localhost/garage", controller = typeof(GarageController).FullName },
                new Dispatcher.Mapping { pattern = "localhost/garage/buy", controller = typeof(BuyController).FullName }
            };
            handled.Clear();

            dispatcher.Dispatch(new System.Uri("http://localhost/garage/buy?car=3"));
            dispatcher.Dispatch(new System.Uri("http://localhost/garage"));

            Assert.Equal(new[] { "buy", "garage" }, handled);
        }

        [Fact]
        public void AWidgetBuiltWithAnOffsetIsPlacedAtIt()
        {
            TestWorld.Start(TestWorld.GameAssets);

            // The offset (30, 20) becomes the rect's position. Without an offset the rect starts
            // at the origin, despite the MiddleCenter alignment.
            Widget placed = new Widget("Placed", new Vector2(30, 20), Alignment.MiddleCenter, new Vector2(100, 50));
            Widget plain = new Widget("Plain", Alignment.MiddleCenter, new Vector2(100, 50));

            Assert.Equal(new Rect(30, 20, 100, 50), placed.GetRect());
            Assert.Equal(new Rect(0, 0, 100, 50), plain.GetRect());
        }
    }
}
