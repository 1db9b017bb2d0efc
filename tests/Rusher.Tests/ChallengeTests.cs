/*
 * Drives the game's asynchronous challenge flow against an in-process engine. Each test builds a
 * fresh player and seed database, signs in to the offline social double, and then works through
 * one area: pending challenges, reward settlement, ghost recording and replay, or the challenge
 * and multiplayer menu screens. Settling a reward and saving a ghost run as scheduled work that
 * reports back through the main thread's update, so tests pump frames with StepUntil until a flag
 * flips. Writing a file under the ghost file name is how tests make the double list the player's
 * own pending challenge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Fusion.Concurrency;
using Fusion.Social;
using UnityEngine;
using Xunit;
using static Rusher.Tests.Garage;

namespace Rusher.Tests
{
    // Async challenges: the offline double behind the social platform, its screens, settling a result, recording and replaying
    // a ghost; the multiplayer screens.
    public class ChallengeTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so the shared
        /// CleanUp runs between tests.
        /// </summary>
        public void Dispose()
        {
            CleanUp();
        }

        // A fresh engine, a fresh copy of the seed database and a player with money and the first car; no ghost yet.
        static Player FreshPlayer(int money)
        {
            // The data folder is keyed by process id, so separate test processes do not share
            // files, while tests in one process reuse the same folder.
            Player player = NewPlayer(Path.Combine(Path.GetTempPath(), "rusher-challenge-" + Environment.ProcessId), money);
            // The pattern also matches prefixed copies such as the a_ and c_ files later tests
            // produce, so no ghost from an earlier test makes the double list a pending challenge.
            foreach (string f in Directory.GetFiles(Engine.PersistentDataPath, "*GH01UNK07.bin")) File.Delete(f);
            return player;
        }

        // Frames until the condition holds (worker threads hand their results to the main thread's Update).
        static void StepUntil(Func<bool> done)
        {
            // Polls up to 2000 frames with a 5 ms sleep each, about ten seconds of wall time plus
            // step cost; the final assert turns a timeout into a failure instead of a hang.
            for (int i = 0; i < 2000 && !done(); i++)
            {
                // Stepping lets queued main-thread callbacks run, and the sleep gives the worker
                // thread time to finish.
                Engine.Step();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        // The Facebook platform as Startup registers it, signed in to the challenge service.
        static ISocialPlatform SignedInPlatform()
        {
            // An empty service address is the case the first test names: the platform answers from
            // the offline double.
            PlayerPrefs.SetString(Constants.ASYNC_CHALLENGE_SERVICE_URL, "");
            SocialManager.Instance.Register(new FacebookPlatform());
            ISocialPlatform platform = SocialManager.Instance.GetPlatform("Facebook");
            // No callback is passed; the tests go straight on, so they rely on sign-in having
            // taken effect by the time Login returns.
            platform.Login(null);
            return platform;
        }

        /// <summary>
        /// The double must answer synchronously: found is read right after the call. Single throws
        /// unless exactly one challenge is pending, and it also throws if found is still null.
        /// </summary>
        static AsyncChallenge PendingChallenge(ISocialPlatform platform)
        {
            AsyncChallenge[] found = null;
            platform.GetPendingChallenges(Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE, c => found = c);
            return found.Single();
        }

        [Fact]
        public void WithNoServiceAddressTheDoubleHoldsTheRecordedChallengeAndDecliningRemovesIt()
        {
            FreshPlayer(15000);
            ISocialPlatform platform = SignedInPlatform();
            AsyncChallenge[] none = null;
            platform.GetPendingChallenges(Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE, c => none = c);
            Assert.Empty(none);

            // Before this write the list was empty; the file's presence is what makes the double
            // list one challenge.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "GH01UNK07.bin"), new byte[32]);
            AsyncChallenge challenge = PendingChallenge(platform);
            Assert.Equal(AsyncChallengeState.Pending, challenge.State);
            Assert.Equal(3000, challenge.Prize);

            bool declined = false;
            // The assert right after relies on Decline's callback having run before Decline
            // returns.
            challenge.Decline(ok => declined = ok);
            Assert.True(declined);
            platform.GetPendingChallenges(Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE, c => none = c);
            Assert.Empty(none);
        }

        [Fact]
        public void SettlingAWonChallengePaysTwiceTheBet()
        {
            FreshPlayer(15000);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "GH01UNK07.bin"), new byte[32]);
            AsyncChallenge challenge = PendingChallenge(SignedInPlatform());
            // The challenger's 61.5 beats the challenged 64.25, so the lower time wins and the
            // local player, the challenger here, is paid.
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_TIME, "61.5");
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGED_TIME, "64.25");
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_PINKSLIPS, "False");

            bool settled = false;
            // The reward runs as scheduled work. Its completion callback is what StepUntil waits
            // on, and the money is then read back from the database, not from the in-memory
            // player.
            UnityThreading.Schedule(new GetAsyncChallengeReward(challenge, () => settled = true));
            StepUntil(() => settled);

            // 15000 + 2 × 3000 = 21000.
            Assert.Equal(15000f + 2 * 3000, new SystemInfoDAO().GetPlayer().Money);
        }

        [Fact]
        public void LosingWithPinkSlipsTakesTheRacedVehicleAndTwiceTheBet()
        {
            Player player = FreshPlayer(15000);
            VehicleDAO vehicles = new VehicleDAO();
            Vehicle raced = player.Vehicle;
            Skin skin = vehicles.GetVehicleSkins(raced)[0];
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "GH01UNK07.bin"), new byte[32]);
            AsyncChallenge challenge = PendingChallenge(SignedInPlatform());
            // 70 against 64.25: the challenger is slower and loses, and with pink slips set, the
            // vehicle and skin named in the metadata are forfeit.
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_TIME, "70");
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGED_TIME, "64.25");
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_PINKSLIPS, "True");
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE, raced.ID.ToString());
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_SKIN_ID, skin.ID.ToString());
            // Checked before settling, so the later DoesNotContain shows that settlement removed
            // the car, not that the player never owned it.
            Assert.Contains(vehicles.GetPlayerVehicles(player), v => v.ID == raced.ID);

            bool settled = false;
            UnityThreading.Schedule(new GetAsyncChallengeReward(challenge, () => settled = true));
            StepUntil(() => settled);

            Player after = new SystemInfoDAO().GetPlayer();
            // 15000 − 2 × 3000 = 9000.
            Assert.Equal(15000f - 2 * 3000, after.Money);
            Assert.DoesNotContain(vehicles.GetPlayerVehicles(after), v => v.ID == raced.ID);
        }

        [Fact]
        public void AGhostRecordedFromAMovingTransformReplaysTheSamePath()
        {
            Player player = FreshPlayer(15000);
            GameObject car = new GameObject("PlayerCar");
            RaceHistory recorder = car.AddComponent<RaceHistory>();
            // Start is called directly so that recording begins before the first frame is stepped.
            recorder.Start();
            for (int i = 0; i < 60; i++)
            {
                // The pose is set for the time of the coming step, so each sample should sit on
                // the path x = 10t, z = 3t², yaw = 20t degrees at its own timestamp.
                float t = Time.realtimeSinceStartup + Engine.FrameStep;
                car.transform.position = new Vector3(10f * t, 0.5f, 3f * t * t);
                car.transform.rotation = Quaternion.Euler(0f, 20f * t, 0f);
                Engine.Step();
                Thread.Sleep(2);
            }
            bool saved = false;
            // Stop saves the ghost as scheduled work; the callback marks completion.
            recorder.Stop(() => saved = true);
            StepUntil(() => saved);

            // Each record is eight floats, 32 bytes: a timestamp, position x, y, z, then the
            // rotation quaternion x, y, z, w, in the order the checks below read them.
            byte[] ghost = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "GH01UNK07.bin"));
            List<float[]> samples = new List<float[]>();
            using (BinaryReader r = new BinaryReader(new MemoryStream(ghost)))
                while (r.BaseStream.Position < r.BaseStream.Length)
                    samples.Add(Enumerable.Range(0, 8).Select(_ => r.ReadSingle()).ToArray());
            // The bound of 20 out of 60 frames allows a recorder that samples less often than once
            // a frame.
            Assert.True(samples.Count >= 20);

            // The ghost vehicle's art (a prefab with these parts) does not ship: the test gives the placeholder its parts.
            GameObject prefab = (GameObject)Resources.Load(player.Vehicle.ItemPath, typeof(GameObject));
            // The children are attached to the loaded prefab, not to a clone, so the instance
            // StartPlayer creates carries them; the Car child also gets a collider.
            foreach (string part in new[] { "Lights", "Shadow", "Wheels", "Car" })
                new GameObject(part).transform.parent = prefab.transform;
            prefab.transform.Find("Car").gameObject.AddComponent<MeshCollider>();

            // Built directly rather than fetched from the double. The ghost bytes and the vehicle
            // id are the only metadata the replayer is given.
            AsyncChallenge challenge = new AsyncChallenge(1, new SocialUser("1", "Facebook"), new SocialUser("2", "Facebook"),
                Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE, 1000, DateTime.MaxValue, AsyncChallengeState.Accepted);
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_GHOST, ghost);
            challenge.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE, player.Vehicle.ID.ToString());
            RaceHistoryPlayer replay = new GameObject("Rival").AddComponent<RaceHistoryPlayer>();
            // Taken just before StartPlayer so that elapsed below lines up with the sample
            // timestamps.
            float start = Time.realtimeSinceStartup;
            replay.StartPlayer(challenge);
            // Found by Unity's default clone name, the prefab name followed by (Clone).
            Transform rival = GameObject.Find(prefab.name + "(Clone)").transform;

            int matched = 0;
            for (int i = 0; i < 70; i++)
            {
                Engine.Step();
                float elapsed = Time.realtimeSinceStartup - start;
                // From the second sample on (the player stretches its first interval back to the start).
                float[] s = samples.Skip(1).FirstOrDefault(x => Math.Abs(x[0] - elapsed) < 1e-3f);
                if (s == null) continue;
                // Tolerances are 1 cm of position and half a degree of rotation, checked only on
                // frames whose elapsed time is within 1 ms of a sample.
                Assert.True((new Vector3(s[1], s[2], s[3]) - rival.position).magnitude < 1e-2f);
                Assert.True(Quaternion.Angle(new Quaternion(s[4], s[5], s[6], s[7]), rival.rotation) < 0.5f);
                matched++;
            }
            // Up to three samples may go unmatched, since frame times need not land within 1 ms of
            // every sample timestamp.
            Assert.True(matched >= samples.Count - 3);
        }

        // The garage scene for a returning player past the tutorial (as MenuTests prepares it), signed in to Facebook.
        // The settings screen of the player's own pending challenge, in the garage with that money.
        static AsyncChallenge OwnChallengeSettings(int money)
        {
            ISocialPlatform platform = InGarage(money);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "GH01UNK07.bin"), new byte[32]);
            AsyncChallenge own = PendingChallenge(platform);
            // The settings state finds the challenge to edit through this session entry.
            SessionManager.Instance.Set(Constants.CHALLENGE_DATA, own, true);
            Menus.ContentContext.SetState(new ContentAsyncChallengeSettingsState());
            // One second of frames builds and draws the screen before the caller reads GUI.Drawn.
            Engine.Run(1);
            return own;
        }

        /// <summary>
        /// Returns the signed-in platform so callers can query the double or address a received
        /// challenge to its user.
        /// </summary>
        static ISocialPlatform InGarage(int money)
        {
            Player player = PastTheTutorial(FreshPlayer(money));
            // The races won so far, up to the one the double says the friend has unlocked (order 3).
            foreach (Race race in new RaceDAO().GetRaces().Where(r => r.Order <= 3)) new PlayerDAO().Persist(new PlayerItem(player, race));
            // Sign-in happens before StartGarage, so the garage scene starts with the platform
            // already logged in.
            ISocialPlatform platform = SignedInPlatform();
            StartGarage();
            return platform;
        }

        // A challenge a friend sent, as the challenge server gives it with its metadata.
        static AsyncChallenge FromAFriend(ISocialPlatform platform)
        {
            // Built locally with id 7 and a bet of 2000, addressed to the signed-in user; it is
            // never added to the double.
            AsyncChallenge received = new AsyncChallenge(7, new SocialUser("f1", "Facebook") { UserName = "Bea" }, platform.GetUser(),
                Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE, 2000, DateTime.MaxValue, AsyncChallengeState.Pending);
            // Track 0 is the race of order 1; OpenChallenges rewrites it as the order minus one.
            received.SetMetadata(Constants.ASYNC_CHALLENGE_TRACK, "0");
            received.SetMetadata(Constants.ASYNC_CHALLENGE_PINKSLIPS, "False");
            received.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE, new VehicleDAO().GetFirstVehicle().ID.ToString());
            received.SetMetadata(Constants.ASYNC_CHALLENGE_CHALLENGER_TIME, "61.5");
            // After accepting, the test expects these exact four bytes in the second ghost file.
            received.SetMetadata(Constants.ASYNC_CHALLENGE_GHOST, new byte[] { 1, 2, 3, 4 });
            return received;
        }

        // Share, Challenges: the list the double gives, with a friend's challenge beside it, on the race of that order (the double only holds the player's own).
        static AsyncChallenge OpenChallenges(ISocialPlatform platform, int raceOrder = 1)
        {
            // The player's own pending challenge exists before the Challenges screen opens, so the
            // screen's list includes it.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "GH01UNK07.bin"), new byte[32]);
            TapOn("GuiFinal/MainMenu/Share");
            TapOn("Challenges");
            AsyncChallenge received = FromAFriend(platform);
            // The track index is zero-based: order 3 is stored as "2".
            received.SetMetadata(Constants.ASYNC_CHALLENGE_TRACK, (raceOrder - 1).ToString());
            ((ContentContext)Menus.ContentContext).GetShareChallengesList().AddItem(new ChallengesListItem("Score", 1, received, true, true));
            // Half a second of frames lets the added item lay out and draw.
            Engine.Run(0.5f);
            return received;
        }

        [Fact]
        public void TheShareScreenListsTheDoublesChallengeAndAcceptingOneStoresItAndOpensItsSettings()
        {
            ISocialPlatform platform = InGarage(15000);
            AsyncChallenge received = OpenChallenges(platform);
            // The double's own challenge appears under the local user's name, with its bet of
            // 3000, a pink-slip label and a clock icon.
            Assert.Contains(GUI.Drawn, d => d.Text == "Local User");
            Assert.Contains(GUI.Drawn, d => d.Text != null && d.Text.Contains("# 3000") && d.Text.EndsWith("Pink slips"));
            Assert.Contains(GUI.Drawn, d => d.Texture == "GuiFinal/Social/clock");

            // The + button opens the friend's challenge; the Same assert shows that it is the one
            // stored in the session.
            TapOn(d => d.Kind == "Button" && d.Text == "+");
            Assert.Same(received, SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA));
            // Controllers() gives the active topbar, content and bottombar controllers joined by
            // commas.
            Assert.Equal("TopbarController,ContentAsyncChallengeSettingsController,BottombarAsyncChallengeSettingsController", Controllers());
            Assert.Contains(GUI.Drawn, d => d.Text == "2000");

            TapOn("ACCEPT");
            // Accepting leaves an a_ prefixed ghost file and writes the friend's four ghost bytes
            // to a second ghost file.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "a_GH01UNK07.bin")));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "GH01UNK08.bin")));
            Assert.Equal("TopbarController,ContentAsyncChallengeVehicleController,BottombarAsyncChallengeVehicleController", Controllers());
        }

        [Fact]
        public void TheChallengersBetStepsBy1000AndStopsAtThePlayersMoney()
        {
            // With 2500 money, steps of 1000 cannot pass the money, so the bet stops at 2000.
            AsyncChallenge own = OwnChallengeSettings(2500);
            // The bet starts at 0. The y > 150 filter picks the bet row over other zero labels,
            // and the arrows are matched to that row's y.
            GUIRecord money = GUI.Drawn.First(d => d.Text == "0" && d.Rect.y > 150);
            Func<GUIRecord, bool> more = d => d.Texture == "GuiFinal/MainMenu/ArrowRight" && d.Rect.y == money.Rect.y;
            Func<GUIRecord, bool> less = d => d.Texture == "GuiFinal/MainMenu/ArrowLeft" && d.Rect.y == money.Rect.y;

            TapOn(more);
            Assert.Equal(1000, own.Prize);
            // The second tap reaches 2000; the third would make 3000, which exceeds 2500, so the
            // bet stays at 2000.
            TapOn(more);
            TapOn(more);
            Assert.Equal(2000, own.Prize);
            Assert.Contains(GUI.Drawn, d => d.Text == "2000");
            TapOn(less);
            TapOn(less);
            Assert.Equal(1000, own.Prize);
        }

        [Fact]
        public void DecliningAReceivedChallengeFromItsSettingsRemovesItAndGoesBack()
        {
            ISocialPlatform platform = InGarage(15000);
            OpenChallenges(platform);
            TapOn(d => d.Kind == "Button" && d.Text == "+");
            TapOn("DECLINE");
            AsyncChallenge[] left = null;
            platform.GetPendingChallenges(Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE, c => left = c);
            Assert.Empty(left);
            // Declining returns to the main menu controllers.
            Assert.Equal("TopbarController,ContentMainController,BottombarMainController", Controllers());
        }

        // A challenge race ends for the human player's car (the end-race view, the race's camera, the car as the track holds them).
        [Fact]
        public void AChallengeRaceStoresTheGhostAndCreatesTheChallengeAndTheAnswerCompletesAndSettlesIt()
        {
            FreshPlayer(15000);
            ISocialPlatform platform = SignedInPlatform();
            SessionManager.Instance.Set(Constants.RACE, new RaceDAO().GetRaces()[0]);
            // The end-race view needs a main camera with these components and a disabled car
            // carrying the player's object name.
            new GameObject("Camera", typeof(Camera), typeof(ChaseCam), typeof(CameraSwitch)).tag = "MainCamera";
            RusherVehicle car = new GameObject(Constants.PLAYER_GO_NAME, typeof(Rigidbody), typeof(RusherVehicle)).GetComponent<RusherVehicle>();
            car.enabled = false;
            EndRaceViewController end = new GameObject("EndRaceViewController").AddComponent<EndRaceViewController>();

            // The challenger's race, recorded as RaceStart records it.
            AsyncChallenge sent = new AsyncChallenge(new SocialUser("f1", "Facebook"), Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE) { Prize = 2000 };
            SessionManager.Instance.Set(Constants.CHALLENGE_DATA, sent);
            car.gameObject.AddComponent<RaceHistory>().Start();
            // Twenty frames moving along z give the recorder a short path to save.
            for (int i = 0; i < 20; i++)
            {
                car.transform.position = new Vector3(0, 0, i);
                Engine.Step();
                Thread.Sleep(2);
            }
            // Finishing first in 75 seconds makes the end-race view save the ghost and send the
            // challenge with that time, which reads back as "75".
            end.OnIndividualRaceFinishEvent(null, new IndividualRaceFinishEvent(car, 1, 75f));
            StepUntil(() => sent.Id == 0);
            byte[] ghost = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "GH01UNK07.bin"));
            Assert.NotEmpty(ghost);
            // The ghost sent in the metadata is the same bytes that were written to disk.
            Assert.Equal(ghost, sent.GetMetadata<byte[]>(Constants.ASYNC_CHALLENGE_GHOST));
            Assert.Equal("75", sent.GetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGER_TIME));
            Assert.Equal(AsyncChallengeState.Pending, PendingChallenge(platform).State);

            // A friend's challenge (challenger's time 61.5, bet 2000), accepted and answered in 60 seconds.
            AsyncChallenge received = FromAFriend(platform);
            received.Accept(ok => Assert.True(ok));
            SessionManager.Instance.Set(Constants.CHALLENGE_DATA, received);
            // Answering in 60 against the challenger's 61.5 wins. The answer leaves a c_ prefixed
            // ghost file, and settlement pays 15000 + 2 × 2000 = 19000.
            end.OnIndividualRaceFinishEvent(null, new IndividualRaceFinishEvent(car, 1, 60f));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "c_GH01UNK07.bin")));
            StepUntil(() => new SystemInfoDAO().GetPlayer().Money == 15000 + 2 * 2000);
        }

        [Fact]
        public void TheMultiplayerEntrySaysComingSoonAndItsScreensBindAndDrawThroughTheirStates()
        {
            InGarage(15000);
            TapOn("MULTIPLAYER");
            Assert.Contains(GUI.Drawn, d => d.Text == "Coming soon");
            Assert.Equal("TopbarController,ContentMainController,BottombarMainController", Controllers());
            // Closing the coming-soon message lets later taps reach the screens.
            Messagebox.Close();

            ModeListener listener = new ModeListener();
            EventBus.Instance.Subscribe<MultiplayerConnectionModeSelectedEvent>(listener);
            // Setting only the bottombar state also brings up the matching content controller, as
            // the next assert shows.
            Menus.BottombarContext.SetState(new BottombarMultiplayerConnectionModesState());
            Engine.Run(1);
            Assert.Equal("TopbarController,ContentMultiplayerConnectionModesController,BottombarMultiplayerConnectionModesController", Controllers());
            // Create network game: the second icon of the connection panel (the panel's title is the first label at its top left).
            GUIRecord panel = GUI.Drawn.First(d => d.Kind == "Label" && d.Rect.width == 400);
            // The offsets are taken from the panel's title label, 180 to the right and 100 down.
            Tap(panel.Rect.x + 180, panel.Rect.y + 100);
            Assert.Equal(MultiplayerConnectionModeSelectedEvent.ConnectionMode.CreateNetworkGame, listener.Mode);

            TapOn("NEXT");
            Assert.Equal("TopbarController,ContentMultiplayerRaceSettingsController,BottombarMultiplayerRaceSettingsController", Controllers());
            Assert.Contains(GUI.Drawn, d => d.Text == new RaceDAO().GetRaces()[0].Name);
            GUIRecord money = GUI.Drawn.First(d => d.Text == "0" && d.Rect.y > 150);
            // The bet row's right arrow raises the bet from 0 to 1000.
            TapOn(d => d.Texture == "GuiFinal/MainMenu/ArrowRight" && d.Rect.y == money.Rect.y);
            Assert.Contains(GUI.Drawn, d => d.Text == "1000");

            TapOn("NEXT");
            Assert.Equal("TopbarController,ContentMultiplayerLobbyHostController,-", Controllers());
            GUIRecord bet = GUI.Drawn.First(d => d.Text == "1000");
            Assert.Contains(GUI.Drawn, d => d.Text == "No" && d.Rect.y == bet.Rect.y);
        }

        // The double's friend has unlocked the race of order 3 only: the one race both have, first in the challenger's list.
        [Fact]
        public void TheChallengersRaceIsStoredAsTheRaceItPicksAndIsTheOneLoaded()
        {
            AsyncChallenge own = OwnChallengeSettings(15000);
            // This is the race the settings screen is expected to choose by default.
            Race picked = new RaceDAO().GetRaceByOrder(3);
            Assert.Contains(GUI.Drawn, d => d.Text == picked.Name);
            // The stored track is zero-based, so 1 is added before looking the race up by order.
            Assert.Equal(picked.Name, new RaceDAO().GetRaceByOrder(int.Parse(own.GetMetadata<string>(Constants.ASYNC_CHALLENGE_TRACK)) + 1).Name);

            TapOn("NEXT");
            Assert.Equal("TopbarController,ContentAsyncChallengeVehicleController,BottombarAsyncChallengeVehicleController", Controllers());
            TapOn("PLAY");
            // PLAY puts the race into the session, and its name must match the race picked on the
            // settings screen.
            Assert.Equal(picked.Name, SessionManager.Instance.Get<Race>(Constants.RACE).Name);
        }

        [Fact]
        public void AReceivedChallengesSettingsShowTheChallengersRaceAndAcceptingLoadsIt()
        {
            ISocialPlatform platform = InGarage(15000);
            AsyncChallenge received = OpenChallenges(platform, 3);
            Race raced = new RaceDAO().GetRaceByOrder(3);
            // The list item's text carries both the race name and the bet of 2000.
            Assert.Contains(GUI.Drawn, d => d.Text != null && d.Text.Contains(raced.Name) && d.Text.Contains("# 2000"));

            TapOn(d => d.Kind == "Button" && d.Text == "+");
            Assert.Equal("TopbarController,ContentAsyncChallengeSettingsController,BottombarAsyncChallengeSettingsController", Controllers());
            Assert.Contains(GUI.Drawn, d => d.Text == raced.Name);
            TapOn("ACCEPT");
            TapOn("PLAY");
            Assert.Equal(raced.Name, SessionManager.Instance.Get<Race>(Constants.RACE).Name);
        }

        [Fact]
        public void OpeningAReceivedChallengesSettingsKeepsTheCarTheChallengerRaced()
        {
            ISocialPlatform platform = InGarage(15000);
            // Owning a second car gives opening the settings a chance to change the vehicle; the
            // metadata must still name the first vehicle, as FromAFriend set it.
            new PlayerDAO().Persist(new PlayerItem(new SystemInfoDAO().GetPlayer(), new VehicleDAO().GetVehicleByName("Bulldog RT Turbo")));
            AsyncChallenge received = OpenChallenges(platform, 3);

            TapOn(d => d.Kind == "Button" && d.Text == "+");
            Assert.Equal("TopbarController,ContentAsyncChallengeSettingsController,BottombarAsyncChallengeSettingsController", Controllers());
            Assert.Equal(new VehicleDAO().GetFirstVehicle().ID.ToString(), received.GetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE));
        }

        /// <summary>
        /// Mode stays null until the event bus delivers the event to the private handler below.
        /// </summary>
        class ModeListener
        {
            public MultiplayerConnectionModeSelectedEvent.ConnectionMode? Mode;

            void OnMultiplayerConnectionModeSelectedEvent(object source, MultiplayerConnectionModeSelectedEvent e)
            {
                Mode = e.Mode;
            }
        }
    }
}
