/*
 * Runs the bottom bar of the menu through a set of states. On Enter, each state sets up, animates
 * and wires click handlers onto buttons held by a shared BottombarContext, and on Exit it reverses
 * that work. The async challenge flow uses two states: the settings state lets a challenger
 * continue, or lets a challenged player accept or decline, and continuing moves the context to the
 * vehicle state, where the player pages through vehicles and starts the race. Both states read the
 * same AsyncChallenge from SessionManager under Constants.CHALLENGE_DATA, so it must be stored
 * there before either is entered. The main, garage and free-driving states instead fade or slide
 * the mode and garage buttons, and each state hands the context a controller, or null, through
 * GetController.
 */
using RenreTo.Concurrency;
using UnityEngine;
using RenreTo.GUI;
using System;
using System.IO;

/// <summary>
/// Bottom bar state for an async challenge's settings screen; which buttons it shows depends on
/// whether the local player is the challenger.
/// </summary>
public class BottombarAsyncChallengeSettingsState : IState
{
    /// <summary>
    /// Captured on Enter and used later by the click handlers, so those handlers depend on Enter
    /// having received a BottombarContext.
    /// </summary>
    private BottombarContext bbContext;

    public BottombarAsyncChallengeSettingsState() { }

    public void Enter(StateContext context, IState fromState)
    {
        Debug.Log("BottombarAsyncChallengeSettingsState->Enter");

        this.bbContext = context as BottombarContext;

        // Without a BottombarContext nothing is wired, so no handler can fire with bbContext
        // unset.
        if (bbContext == null) {
            return;
        }

        AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);

        // The challenger gets one Next button that leads to vehicle choice; the challenged player
        // gets Accept on the Next button and Decline on the paintshop button.
        if (challenge.IsChallenger) {
            Button playButton = bbContext.GetNextButton();

            if (playButton != null) {
                playButton.SetText(Localize.Instance.LocalizeKey("@{Strings.Next}"));
                playButton.SetWidgetAnimation(new FadeInAnimation(0.2f, 0.5f));
                playButton.SetEnabled(true);
                // Every handler added here is removed in Exit with the same method group; if it
                // stayed attached, entering the state again would stack handlers and a click would
                // run them twice.
                playButton.OnClick += OnPlayClicked;
            }
        } else {
            Button acceptButton = bbContext.GetNextButton();

            if (acceptButton != null) {
                acceptButton.SetText(Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper());
                acceptButton.SetWidgetAnimation(new FadeInAnimation(0.2F, 0.5F));
                acceptButton.SetEnabled(true);
                acceptButton.OnClick += OnAcceptClicked;
            }

            Button declineButton = bbContext.GetPaintshopButton();

            if (declineButton != null) {
                declineButton.SetText(Localize.Instance.LocalizeKey("@{Strings.Decline}").ToUpper());
                declineButton.SetWidgetAnimation(new FadeInAnimation(0.2F, 0.5F));
                declineButton.SetEnabled(true);
                declineButton.OnClick += OnDeclineClicked;
            }
        }
    }

    public void Exit(StateContext context, IState toState)
    {
        Debug.Log("BottombarAsyncChallengeSettingsState->Exit");

        this.bbContext = context as BottombarContext;

        if (bbContext == null) {
            return;
        }

        // Exit reads IsChallenger again to choose which handlers to detach, so the flag must give
        // the same answer it gave on Enter, or the handlers attached there stay registered.
        AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);

        if (challenge.IsChallenger) {
            Button playButton = bbContext.GetNextButton();

            if (playButton != null) {
                // The label reset is passed to the fade-out as a callback rather than run at once.
                playButton.SetWidgetAnimation(new FadeOutAnimation(0.2f, 0.5f), () => playButton.SetText(Localize.Instance.LocalizeKey("@{Multiplayer.Button.Next}")));
                playButton.OnClick -= OnPlayClicked;
            }
        } else {
            Button acceptButton = bbContext.GetNextButton();

            if (acceptButton != null) {
                acceptButton.SetWidgetAnimation(new FadeOutAnimation(0.2F, 0.5F), () => acceptButton.SetText(Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper()));
                acceptButton.OnClick -= OnAcceptClicked;
            }

            Button declineButton = bbContext.GetPaintshopButton();

            if (declineButton != null) {
                declineButton.SetWidgetAnimation(new FadeOutAnimation(0.2f, 0.5f), () => declineButton.SetText(Localize.Instance.LocalizeKey("@{Strings.Decline}").ToUpper()));
                declineButton.OnClick -= OnDeclineClicked;
            }
        }
    }

    public IStateController GetController()
    {
        return new BottombarAsyncChallengeSettingsController();
    }

    /// <summary>
    /// Reads the pinkslips flag from string metadata. A missing key counts as "false", and the
    /// comparison ignores case, so "TRUE" turns it on. With pinkslips on, a player who owns one
    /// vehicle or none gets a message box and stays in this state; otherwise the context moves on
    /// to vehicle selection. OnAcceptClicked also ends here once the ghost is saved.
    /// </summary>
    private void OnPlayClicked(Widget source)
    {
        AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
        bool pinkslips = "true".Equals((challenge.GetMetadata<string>(
            Constants.ASYNC_CHALLENGE_PINKSLIPS) ?? "false").ToLower());

        // The count includes the vehicle that would be raced, so pinkslips needs at least two: a
        // player with exactly one vehicle is stopped here.
        if (pinkslips && new VehicleDAO().GetPlayerVehicles(new SystemInfoDAO().GetPlayer()).Count <= 1) {
            Messagebox.EnableTitleBar(true);
            Messagebox.Show("@{AsyncChallenge.InvalidPinkslipsTittle}", "@{AsyncChallenge.InvalidPinkslipsMessage}", "@{Strings.Ok}", null);
        } else {
            bbContext.SetState(new BottombarAsyncChallengeVehicleState());
        }
    }

    /// <summary>
    /// Disables both buttons while the accept request is pending, so repeated taps cannot start a
    /// second request. On success, the callbacks run in a chain: the challenger's vehicle and time
    /// strings are fetched first, then the ghost stream, so the file write only happens after both
    /// fetches have called back. A failed accept re-enables both buttons so the player can try
    /// again.
    /// </summary>
    private void OnAcceptClicked(Widget source)
    {
        Debug.Log("OnAcceptClicked .1");
        bbContext.GetNextButton().SetEnabled(false);
        bbContext.GetPaintshopButton().SetEnabled(false);
        Debug.Log("OnAcceptClicked .2");
        AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);
        Debug.Log("OnAcceptClicked .3");

        challenge.Accept((bool acceptSuccess) => {
            Debug.Log("OnAcceptClicked .4 " + acceptSuccess);
            if (acceptSuccess) {
                challenge.EnsureStringMetadata(new string[] {
                    Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE,
                    Constants.ASYNC_CHALLENGE_CHALLENGER_TIME
                },
                () => {
                    challenge.EnsureStreamMetadata(new string[] {
                        Constants.ASYNC_CHALLENGE_GHOST
                    },
                    () => {
                        // File.WriteAllBytes creates the file or replaces it, so each accepted
                        // challenge overwrites the ghost stored by the previous one.
                        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "GH01UNK08.bin"),
                            challenge.GetMetadata<byte[]>(Constants.ASYNC_CHALLENGE_GHOST));
                        // Continuing through OnPlayClicked means the accepting player also goes
                        // through the pinkslips vehicle-count check.
                        OnPlayClicked(source);
                    });
                });
            } else {
                bbContext.GetNextButton().SetEnabled(true);
                bbContext.GetPaintshopButton().SetEnabled(true);
            }
        });
    }

    /// <summary>
    /// Disables both buttons during the decline request. On success, the top bar context of the
    /// scene's InterfaceManager goes back. If that context is not a TopbarContext, nothing happens
    /// and the buttons stay disabled. A failed decline re-enables both buttons.
    /// </summary>
    private void OnDeclineClicked(Widget source)
    {
        bbContext.GetNextButton().SetEnabled(false);
        bbContext.GetPaintshopButton().SetEnabled(false);

        AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);

        challenge.Decline((bool declineSuccess) => {
            if (declineSuccess) {
                TopbarContext ctx = UnityEngine.Object.FindObjectOfType<InterfaceManager>().TopbarContext as TopbarContext;

                if (ctx != null) {
                    ctx.GoBack();
                }
            } else {
                bbContext.GetNextButton().SetEnabled(true);
                bbContext.GetPaintshopButton().SetEnabled(true);
            }
        });
    }
}

/// <summary>
/// Bottom bar state where the player picks a vehicle for the challenge and starts the race.
/// </summary>
public class BottombarAsyncChallengeVehicleState : IState
{
    private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;

    private BottombarContext bbContext;
    /// <summary>
    /// Created anew on each Enter and deinitialized on Exit, so the position in the list does not
    /// carry over between visits.
    /// </summary>
    private VehicleIterator vehicleIterator;

    public BottombarAsyncChallengeVehicleState() { }

    public void Enter(StateContext context, IState fromState)
    {
        Debug.Log("BottombarAsyncChallengeVehicleState->Enter");

        this.bbContext = context as BottombarContext;

        if (bbContext == null) {
            return;
        }

        Debug.Log("BottombarAsyncChallengeVehicleState 1");

        AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);

        Debug.Log("BottombarAsyncChallengeVehicleState 2");

        // The challenger vehicle id is stored as string metadata; int.Parse throws on a missing or
        // non-numeric value, so the key must be set before this state is entered (the accept path
        // fetches it first).
        Vehicle challengerVehicle = new VehicleDAO().GetVehicle(int.Parse(
            challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE)
        ));


        Debug.Log("BottombarAsyncChallengeVehicleState 3");
        this.vehicleIterator = new VehicleIterator();
        Debug.Log("BottombarAsyncChallengeVehicleState 4");

        if (!vehicleIterator.IsInitialized) {
            // Passes the challenger vehicle's Order as the starting point of the iteration.
            vehicleIterator.Initialize(true, challengerVehicle.Order);
        }

        Debug.Log("BottombarAsyncChallengeVehicleState 5");

        FadeInAnimation anim = new FadeInAnimation(0.2f, 0.5f);

        Debug.Log("BottombarAsyncChallengeVehicleState 6");

        bbContext.GetNextButton().SetWidgetAnimation(anim);
        bbContext.GetNextButton().SetText(Localize.Instance.LocalizeKey("@{Multiplayer.Button.Play}"));
        bbContext.GetNextButton().SetEnabled(true);
        bbContext.GetNextButton().OnClick += OnPlay;

        Debug.Log("BottombarAsyncChallengeVehicleState 7 " + bbContext.GetNextButton().GetText() + " " + Localize.Instance.LocalizeKey("@{Multiplayer.Button.Play}"));

        bbContext.GetNextVehicleButton().OnClick += OnNextVehicleButtonClicked;
        bbContext.GetPrevVehicleButton().OnClick += OnPrevVehicleButtonClicked;

        // The arrows are first made visible and enabled, and the two lines below then narrow that:
        // Next is disabled on the last vehicle and Prev on the first.
        bbContext.GetNextVehicleButton().SetVisibility(Visibility.VISIBLE);
        bbContext.GetNextVehicleButton().SetEnabled(true);
        bbContext.GetPrevVehicleButton().SetVisibility(Visibility.VISIBLE);
        bbContext.GetPrevVehicleButton().SetEnabled(true);

        bbContext.GetNextVehicleButton().SetEnabled(!vehicleIterator.IsLast);
        bbContext.GetPrevVehicleButton().SetEnabled(!vehicleIterator.IsFirst);
    }

    public void Exit(StateContext context, IState toState)
    {
        Debug.Log("BottombarAsyncChallengeVehicleState->Exit");

        this.bbContext = context as BottombarContext;

        if (bbContext == null) {
            return;
        }

        FadeOutAnimation anim = new FadeOutAnimation(0.2f, 0.5f);
        bbContext.GetNextButton().SetWidgetAnimation(anim);
        // The Next button is only faded out, while the arrows below are hidden outright with GONE.
        bbContext.GetNextButton().OnClick -= OnPlay;
        bbContext.GetNextVehicleButton().OnClick -= OnNextVehicleButtonClicked;
        bbContext.GetPrevVehicleButton().OnClick -= OnPrevVehicleButtonClicked;
        bbContext.GetNextVehicleButton().SetVisibility(Visibility.GONE);
        bbContext.GetPrevVehicleButton().SetVisibility(Visibility.GONE);

        // vehicleIterator is assigned only in Enter, so Exit assumes Enter ran with a
        // BottombarContext.
        if (vehicleIterator.IsInitialized) {
            vehicleIterator.Deinitialize();
        }
    }

    /// <summary>
    /// After moving, the arrows are re-enabled by the same rule Enter uses, so the player cannot
    /// step past either end of the list.
    /// </summary>
    private void OnNextVehicleButtonClicked(Widget source)
    {
        vehicleIterator.Next();
        bbContext.GetNextVehicleButton().SetEnabled(!vehicleIterator.IsLast);
        bbContext.GetPrevVehicleButton().SetEnabled(!vehicleIterator.IsFirst);
    }

    private void OnPrevVehicleButtonClicked(Widget source)
    {
        vehicleIterator.Previous();
        bbContext.GetNextVehicleButton().SetEnabled(!vehicleIterator.IsLast);
        bbContext.GetPrevVehicleButton().SetEnabled(!vehicleIterator.IsFirst);
    }

    /// <summary>
    /// Deducts the challenge prize from the player's money and saves it before the race. It then
    /// records the chosen vehicle and skin ids under the challenger or challenged keys, depending
    /// on the player's role, and loads the race for the challenge's track.
    /// </summary>
    private void OnPlay(Widget source)
    {
        AsyncChallenge challenge = SessionManager.Instance.Get<AsyncChallenge>(Constants.CHALLENGE_DATA);

        Player player = new SystemInfoDAO().GetPlayer();
        // For example, with Money 1000 and Prize 250, 750 is persisted.
        player.Money -= challenge.Prize;
        new PlayerDAO().Persist(player);
        if (challenge.IsChallenger) {
            challenge.SetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGER_VEHICLE, vehicleIterator.Current().ID.ToString());
            Item skinItem = new VehicleDAO().GetSkinItem(player, vehicleIterator.Current());
            challenge.SetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGER_SKIN_ID, skinItem.ID.ToString());
            // Only skins whose name contains "Custom" (case-sensitive) have their file bytes, read
            // from persistentDataPath joined with ItemPath, attached to the challenge; other skins
            // travel by id alone.
            if (skinItem.Name.Contains("Custom")) {
                challenge.SetMetadata<byte[]>(Constants.ASYNC_CHALLENGE_CHALLENGER_SKIN,
                    File.ReadAllBytes(Path.Combine(Application.persistentDataPath, skinItem.ItemPath)));
            }
        } else {
            challenge.SetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGED_VEHICLE, vehicleIterator.Current().ID.ToString());
            Item skinItem = new VehicleDAO().GetSkinItem(player, vehicleIterator.Current());
            challenge.SetMetadata<string>(Constants.ASYNC_CHALLENGE_CHALLENGED_SKIN_ID, skinItem.ID.ToString());
            if (skinItem.Name.Contains("Custom")) {
                challenge.SetMetadata<byte[]>(Constants.ASYNC_CHALLENGE_CHALLENGED_SKIN,
                    File.ReadAllBytes(Path.Combine(Application.persistentDataPath, skinItem.ItemPath)));
            }
        }

        // The stored track value is one lower than the race order requested: track "2" asks for
        // race order 3.
        Race race = new RaceDAO().GetRaceByOrder(int.Parse(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_TRACK)) + 1);
        // The race type is overwritten with Simple, whatever type the stored race has.
        race.Type = Race.RaceType.Simple;

        SceneUtils.LoadRace(race);
    }

    public IStateController GetController()
    {
        return new BottombarAsyncChallengeVehicleController();
    }
}

/// <summary>
/// Free-roaming bottom bar state; Enter and Exit only cast the context and change no widgets, and
/// GetController supplies no controller.
/// </summary>
public class BottombarFreeRoamingState : IState
{
    public BottombarFreeRoamingState() { }

    public void Enter(StateContext context, IState fromState)
    {
        BottombarContext btContext = context as BottombarContext;

        if (btContext == null) {
            return;
        }
    }

    public void Exit(StateContext context, IState toState)
    {
        BottombarContext btContext = context as BottombarContext;

        if (btContext == null) {
            return;
        }
    }

    public IStateController GetController()
    {
        return null;
    }
}

/// <summary>
/// Free-driving bottom bar state that fades the five mode buttons out on Enter and back in on Exit,
/// and resets the glow image on Exit.
/// </summary>
public class BottombarFreedrivingState : IState
{
    private Timer timer;
    private Image freedrivingGlow;

    public BottombarFreedrivingState() { }

    public void Enter(StateContext context, IState fromState)
    {
        // Proceeds when there is no previous state or when the previous state's runtime type is
        // BottombarMainState or a type it derives from; any other source state leaves the buttons
        // as they are.
        if (fromState != null && !fromState.GetType().IsAssignableFrom(typeof(BottombarMainState))) {
            return;
        }

        BottombarContext btContext = context as BottombarContext;

        if (btContext == null) {
            return;
        }

        Group multiplayerButton = btContext.GetMultiplayerButton();

        if (multiplayerButton != null) {
            // The 0.05 s fade is much shorter than the 0.2 s fade-in used on Exit.
            multiplayerButton.SetWidgetAnimation(new FadeOutAnimation(0.05f));
        }

        Group storyButton = btContext.GetStoryButton();

        if (storyButton != null) {
            storyButton.SetWidgetAnimation(new FadeOutAnimation(0.05f));
        }

        Group raceButton = btContext.GetRaceButton();

        if (raceButton != null) {
            raceButton.SetWidgetAnimation(new FadeOutAnimation(0.05f));
        }

        Group freeRoamingButton = btContext.GetFreeRoamingButton();

        if (freeRoamingButton != null) {
            freeRoamingButton.SetWidgetAnimation(new FadeOutAnimation(0.05F));
        }

        Group garageButton = btContext.GetGarageButton();

        if (garageButton != null) {
            garageButton.SetWidgetAnimation(new FadeOutAnimation(0.05f));
        }
    }

    public void Exit(StateContext context, IState toState)
    {
        // The same filter as on Enter: the buttons are restored only when leaving for
        // BottombarMainState or for no state.
        if (toState != null && !toState.GetType().IsAssignableFrom(typeof(BottombarMainState))) {
            return;
        }

        BottombarContext btContext = context as BottombarContext;

        if (btContext == null) {
            return;
        }

        Group multiplayerButton = btContext.GetMultiplayerButton();

        if (multiplayerButton != null) {
            multiplayerButton.SetWidgetAnimation(new FadeInAnimation(0.2f, 0.2f));
        }

        Group storyButton = btContext.GetStoryButton();

        if (storyButton != null) {
            storyButton.SetWidgetAnimation(new FadeInAnimation(0.2f, 0.2f));
        }

        Group raceButton = btContext.GetRaceButton();

        if (raceButton != null) {
            raceButton.SetWidgetAnimation(new FadeInAnimation(0.2f, 0.2f));
        }

        Group freeRoamingButton = btContext.GetFreeRoamingButton();

        if (freeRoamingButton != null) {
            freeRoamingButton.SetWidgetAnimation(new FadeInAnimation(0.2f, 0.2f));
        }

        Group garageButton = btContext.GetGarageButton();

        if (garageButton != null) {
            garageButton.SetWidgetAnimation(new FadeInAnimation(0.2f, 0.2f));
        }

        // Stops any pending glow timer so Glow does not fire after Exit. The glow image then has
        // its animation cleared, is moved to left offset 770 and is made fully transparent.
        if (timer != null) {
            timer.Stop();
        }

        if (this.freedrivingGlow != null) {
            this.freedrivingGlow.SetWidgetAnimation(null);
            this.freedrivingGlow.SetLeftOffset(770);
            this.freedrivingGlow.SetAlpha(0);
        }
    }

    public IStateController GetController()
    {
        return null;
    }

    /// <summary>
    /// Plays one ease-in-out pass on the glow and schedules itself again after 2 s, so the glow
    /// keeps repeating until Exit stops the timer. The timer parameter is the firing timer; the
    /// field is replaced with the new one so Exit stops the latest.
    /// </summary>
    private void Glow(Timer timer)
    {
        this.freedrivingGlow.SetWidgetAnimation(new EaseInOutAnimation(1f, 0f, 1f, 1f));
        this.timer = new Timer(Glow, 2.0f);
        this.timer.Schedule();
    }
}

/// <summary>
/// Garage bottom bar state. It fades the paintshop and improvements buttons in on Enter and, on
/// Exit, fades them out along with the vehicle arrows.
/// </summary>
public class BottombarGarageState : IState
{
    private BottombarContext btContext;

    public BottombarGarageState() { }

    public void Enter(StateContext context, IState fromState)
    {
        btContext = context as BottombarContext;
        
        if (btContext == null) {
            return;
        }

        // A single animation instance is given to both buttons.
        FadeInAnimation fadeInAnimation = new FadeInAnimation(0.15f, 0.3f);
        btContext.GetPaintshopButton().SetWidgetAnimation(fadeInAnimation);
        btContext.GetImprovementsButton().SetWidgetAnimation(fadeInAnimation);
    }

    public void Exit(StateContext context, IState toState)
    {
        btContext = context as BottombarContext;
        
        if (btContext == null) {
            return;
        }

        FadeOutAnimation fadeOutAnimation = new FadeOutAnimation(0.15f);
        btContext.GetPaintshopButton().SetWidgetAnimation(fadeOutAnimation);
        btContext.GetImprovementsButton().SetWidgetAnimation(fadeOutAnimation);

        // The buy button is faded only when leaving for an actual state; with a null toState it is
        // left as is.
        if (toState != null) {
            btContext.GetBuyButton().SetWidgetAnimation(fadeOutAnimation);
        }

        btContext.GetNextVehicleButton().SetWidgetAnimation(fadeOutAnimation);
        btContext.GetPrevVehicleButton().SetWidgetAnimation(fadeOutAnimation);
    }

    public IStateController GetController()
    {
        return new BottombarGarageController();
    }
}

/// <summary>
/// Main menu bottom bar state. Enter resizes the buttons on phones and, 0.2 s later, slides the
/// five mode buttons into place; Exit slides them back down.
/// </summary>
public class BottombarMainState : IState
{
    /// <summary>
    /// Computed once when the class is first used, as screen height over the GUI reference height:
    /// a 1536 px screen with RelativeHeight 768 gives 2.
    /// </summary>
    private static float SCALE_FACTOR = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;

    private BottombarContext context;

    public BottombarMainState() {}

    public void Enter(StateContext context, IState fromState)
    {
        if (context == null) {
            return;
        }

        this.context = context as BottombarContext;

        if (this.context == null) {
            return;
        }

        // Animate runs 0.2 s later and uses the context field, which is set just above.
        Timer stateInitializeTimer = new Timer(Animate, 0.2f);
        stateInitializeTimer.Schedule();

        // On phones, the buttons get a fixed size of 236 by 89. Their font size is CeilToInt(61 *
        // SCALE_FACTOR): with a factor of 0.75, 45.75 rounds up to 46.
        if (!MobileUtils.IsTablet()) {
            this.context.GetPanelBg().SetHeight(89);
            this.context.GetPaintshopButton().SetWidth(236);
            this.context.GetPaintshopButton().SetHeight(89);
            this.context.GetPaintshopButton().GetStyle().fontSize = Mathf.CeilToInt(61 * SCALE_FACTOR);
            this.context.GetImprovementsButton().SetWidth(236);
            this.context.GetImprovementsButton().SetHeight(89);
            this.context.GetImprovementsButton().GetStyle().fontSize = Mathf.CeilToInt(61 * SCALE_FACTOR);
            this.context.GetNextButton().SetWidth(236);
            this.context.GetNextButton().SetHeight(89);
            this.context.GetNextButton().GetStyle().fontSize = Mathf.CeilToInt(61 * SCALE_FACTOR);
            this.context.GetBuyButton().SetWidth(236);
            this.context.GetBuyButton().SetHeight(89);
            this.context.GetBuyButton().GetStyle().fontSize = Mathf.CeilToInt(61 * SCALE_FACTOR);
            this.context.GetRemoveAdsButton().SetWidth(236);
            this.context.GetRemoveAdsButton().SetHeight(89);
            this.context.GetRemoveAdsButton().GetStyle().fontSize = Mathf.CeilToInt(61 * SCALE_FACTOR);
            this.context.GetRestoreButton().SetWidth(236);
            this.context.GetRestoreButton().SetHeight(89);
            this.context.GetRestoreButton().GetStyle().fontSize = Mathf.CeilToInt(61 * SCALE_FACTOR);
            this.context.GetNextVehicleButton().SetBottomOffset(98);
            this.context.GetPrevVehicleButton().SetBottomOffset(98);
        }
    }

    private void Animate(Timer timer)
    {
        Group multiplayerButton = this.context.GetMultiplayerButton();
        Group storyButton = this.context.GetStoryButton();
        Group raceButton = this.context.GetRaceButton();
        Group garageButton = this.context.GetGarageButton();
        Group freeRoamingButton = this.context.GetFreeRoamingButton();

        // The four buttons other than story are enabled only when story 14 exists; otherwise their
        // enabled state is left as it was.
        if (new StoryDAO().GetStory(14) != null) {
            multiplayerButton.SetEnabled(true);
            raceButton.SetEnabled(true);
            garageButton.SetEnabled(true);
            freeRoamingButton.SetEnabled(true);
        }

        // Slots 0 to 4 spread the buttons across the screen, and each button starts 0.05 s after
        // the one before it.
        ShowButton(multiplayerButton, 0, 0.15f, 0);
        ShowButton(storyButton, 1, 0.15f, 0.05f);
        ShowButton(raceButton, 2, 0.15f, 0.1f);
        ShowButton(freeRoamingButton, 3, 0.15f, 0.15f);
        ShowButton(garageButton, 4, 0.15f, 0.2f);
    }

    public void Exit(StateContext context, IState toState)
    {
        if (context == null) {
            return;
        }

        BottombarContext btContext = context as BottombarContext;

        if (btContext == null) {
            return;
        }

        Group multiplayerButton = btContext.GetMultiplayerButton();
        Group storyButton = btContext.GetStoryButton();
        Group raceButton = btContext.GetRaceButton();
        Group garageButton = btContext.GetGarageButton();
        Group freeRoamingButton = btContext.GetFreeRoamingButton();

        // Hiding uses the same order with a 0.075 s stagger and a longer 0.25 s slide.
        HideButton(multiplayerButton, 0.25f, 0);
        HideButton(storyButton, 0.25f, 0.075f);
        HideButton(raceButton, 0.25f, 0.15f);
        HideButton(freeRoamingButton, 0.25f, 0.225f);
        HideButton(garageButton, 0.25f, 0.3f);
    }

    public IStateController GetController()
    {
        return new BottombarMainController();
    }

    /// <summary>
    /// Places the button horizontally at (screenWidth - buttonWidth) / 4 * slot, so slot 0 sits at
    /// the left edge and slot 4 ends at the right edge. For example, a 1000 px screen and a 200 px
    /// button give 0, 200, 400, 600, 800. It then animates the bottom offset to 5 * SCALE_FACTOR
    /// while fading the button in.
    /// </summary>
    private void ShowButton(Group buttonGroup, float offset, float duration, float delay)
    {
        if (buttonGroup != null) {
            WidgetAnimations widgetAnimations = new WidgetAnimations();

            // Marks the offsets absolute so the pixel value computed next is stored as an absolute
            // measure.
            buttonGroup.GetOffsets().SetAllMeasuresAbsolute(true);
            buttonGroup.SetLeftOffset((GUIManager.GetScreenWidth() - buttonGroup.GetWidthInPixels())/4 * offset);

            // The end state is a copy of the live offsets with only Bottom changed, so the
            // animation moves the button vertically only.
            Widget.Offsets endOffsets = new Widget.Offsets(buttonGroup.GetOffsets());
            endOffsets.SetAllMeasuresAbsolute(true);
            endOffsets.Bottom.Value = 5f * SCALE_FACTOR;

            widgetAnimations.Add(new OffsetsAnimation(buttonGroup.GetOffsets(), endOffsets, duration, delay));
            widgetAnimations.Add(new FadeInAnimation(duration));
            buttonGroup.SetWidgetAnimation(widgetAnimations);
        }
    }

    /// <summary>
    /// Slides the button down until its bottom offset is minus its own pixel height, taking it off
    /// the lower edge; unlike ShowButton it has no fade.
    /// </summary>
    private void HideButton(Group buttonGroup, float duration, float delay)
    {
        if (buttonGroup != null) {
            Widget.Offsets endOffsets = new Widget.Offsets(buttonGroup.GetOffsets());
            endOffsets.SetAllMeasuresAbsolute(true);
            endOffsets.Bottom.Value = - buttonGroup.GetHeightInPixels();

            buttonGroup.SetWidgetAnimation(new OffsetsAnimation(buttonGroup.GetOffsets(), endOffsets,
                duration, delay));
        }
    }
}
