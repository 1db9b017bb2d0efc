/*
 * Builds the main menu's three GUI regions and keeps them in step as a state machine. Awake only
 * subscribes to GameStartEvent; that event binds the UI, creates the top bar, content and bottom
 * bar contexts, shows story dialogs and grants the daily reward. After a 0.75 timer it drops the
 * loading screen and enters the main state. Each context's OnStateChanged handler sets matching
 * states on the other two, so a SetState made from one handler can raise another's.
 * VerifyStateChange lets the current content controller allow or cancel any pending change.
 */
using System;
using UnityEngine;
using RenreTo.GUI;
using RenreTo.Concurrency;

public class InterfaceManager : MonoBehaviour, IStateListener
{
    // Atributes
    private Group topbar;
    private Group contents;
    private Group bottombar;

    // Contexts for state-machine pattern
    private TopbarContext topbarContext;
    private ContentContext contentContext;
    private BottombarContext bottombarContext;

    /// <summary>
    /// Gets the current state name.
    /// </summary>
    /// <returns>The current state name.</returns>
    public string GetCurrentStateName()
    {
        // Reports the content context's state, not the top or bottom bar's.
        return contentContext.GetCurrentStateName();
    }

    /// <summary>
    /// Gets the topbar context.
    /// </summary>
    public StateContext TopbarContext
    {
        get
        {
            return topbarContext;
        }
    }

    /// <summary>
    /// Gets the content context.
    /// </summary>
    public StateContext ContentContext
    {
        get
        {
            return contentContext;
        }
    }

    /// <summary>
    /// Gets the bottombar context.
    /// </summary>
    public StateContext BottombarContext
    {
        get
        {
            return bottombarContext;
        }
    }

    /// <summary>
    /// The contexts stay null until GameStartEvent arrives, so the context properties return null
    /// and GetCurrentStateName must not be called before then.
    /// </summary>
    void Awake()
    {
        // Subscribe to game start event
        EventBus.Instance.Subscribe<GameStartEvent>(this);
    }

    void Start()
    {
        MusicManager.Instance.Mode = MusicManager.MusicManagerStyleMode.Menu;
    }

    private void Initialize()
    {
        // Bind user interface
        GUIBinder.BindUi(this, "GUI/Json/Interface/Interface");

        // Configure contexts
        this.topbarContext = new TopbarContext(this.topbar, this);
        // Each context gets this manager as its listener and one handler; the three handlers below
        // mirror a change in one region to the others.
        this.topbarContext.OnStateChanged += OnTopbarContextStateChanged;

        this.contentContext = new ContentContext(this.contents, this);
        this.contentContext.OnStateChanged += OnContentContextStateChanged;

        this.bottombarContext = new BottombarContext(this.bottombar, this);
        this.bottombarContext.OnStateChanged += OnBottombarContextStateChanged;
    }

    private void OnGameStartEvent(object source, GameStartEvent evt)
    {
        // Initialize components
        Initialize();

        // Show story dialogs
        ShowStoryDialogs();

        // Prompt daily reward
        DailyReward();

        #region Achievements
        // Every game start with achievement 24 achieved adds 50000 to leaderboard 1.
        if (AchievementManager.Instance.IsAchieved(24))
        {
            LeaderboardManager.Instance.Increment(1, 50000);
        }
        #endregion

        //Wait for added widgets to be visible before starting
        Timer t = new Timer(new Timer.Handler(DelayedStart), 0.75f);
        // DelayedStart runs once after the 0.75 delay; setting TopbarMainState there drives the
        // bottom bar and content to their main states through OnTopbarContextStateChanged.
        t.Schedule();
    }

    private void ShowStoryDialogs()
    {
        var storyDAO = new StoryDAO();

        // Story 6 is shown until a call with a negative page index persists it; that close also
        // schedules Updater notifications 0.5 later, and the game version is passed as the
        // dialog's argument.
        if (storyDAO.GetStory(6) == null)
        {
            NewStoryDialog.Show(6,
            1.7f,
            (pageindex) =>
            {
                if (pageindex < 0)
                {
                    var story = new Story(6);
                    storyDAO.Persist(story);

                    // Schedule show update notifications
                    new Timer((Timer timer) =>
                    {
                        Updater.Instance.ShowNotifications();
                        
                    }, 0.5f).Schedule();
                }
            },
            new string[1] { new GameInfoDAO().GetGameInfo().Version });
        }

        // Migration
        if (storyDAO.GetStory(11) != null &&
            storyDAO.GetStory(14) == null)
        {
            // Runs before the block below, so a player with story 11 but not 14 loses 11 and, if
            // story 9 or 10 exists, sees dialog 11 again.
            storyDAO.Remove(storyDAO.GetStory(11));
        }


        // Story 11 is shown only when 9 or 10 exists and 11 does not. First 9 is ensured and 10
        // removed; closing the dialog persists 11 and after 0.7 moves the top bar to the garage,
        // which the topbar handler mirrors to the other regions.
        if (storyDAO.GetStory(9) != null || storyDAO.GetStory(10) != null)
        {
            if (storyDAO.GetStory(11) == null)
            {
                if (storyDAO.GetStory(9) == null)
                {
                    var story = new Story(9);
                    storyDAO.Persist(story);
                }

                if (storyDAO.GetStory(10) != null)
                {
                    storyDAO.Remove(storyDAO.GetStory(10));
                }

                NewStoryDialog.Show(11,
                1.7f,
                (pageindex) =>
                {
                    if (pageindex < 0)
                    {
                        var story = new Story(11);
                        storyDAO.Persist(story);

                        new Timer((Timer timer) =>
                        {
                            // Set the state to garage
                            topbarContext.SetState(new TopbarGarageState());

                        }, 0.7f).Schedule();
                    }
                });
            }
        }

        // Migration
        if (storyDAO.GetStory(10) != null && storyDAO.GetStory(11) != null)
        {
            // Clears story 10 when 11 is already stored, covering players who skipped the block
            // above because 11 existed.
            storyDAO.Remove(storyDAO.GetStory(10));
        }
    }

    private void DailyReward()
    {
        // Daily reward
        var gameInfoDAO = new GameInfoDAO();
        GameInfo gameInfo = gameInfoDAO.GetGameInfo();

        // No reward when LastSession is null or today. Days counts whole days from midnight of the
        // last session's date: last played yesterday at 23:00 and now 08:00 gives 1 day 8 hours,
        // so Days is 1.
        if (gameInfo.LastSession != null && !gameInfo.LastSession.Value.Date.Equals(DateTime.Now.Date))
        {
            var diff = DateTime.Now.Subtract(gameInfo.LastSession.Value.Date).Days;
            if (diff == 1)
            {
                // A consecutive day advances the streak through 1 to 5 and wraps: 3 becomes 4, 5
                // becomes 1; any other gap resets it to 1. Achievement 30 gains 3.4 per
                // consecutive day and is reset to 0 on a break, unless already achieved.
                gameInfo.Daily = (gameInfo.Daily % 5) + 1;

                if (!AchievementManager.Instance.IsAchieved(30))
                {
                    AchievementManager.Instance.SetProgress(30, AchievementManager.Instance.GetProgress(30) + 3.4);
                }
                
            }
            else
            {
                gameInfo.Daily = 1;

                if (!AchievementManager.Instance.IsAchieved(30))
                {
                    AchievementManager.Instance.SetProgress(30, 0);
                }
            }

            // Persist game info
            gameInfo.LastSession = DateTime.Now;
            // Storing the current time makes the date check fail on any later start the same day.
            gameInfoDAO.Persist(gameInfo);

            // Add money the daily amount
            var systemInfoDAO = new SystemInfoDAO();
            var player = systemInfoDAO.GetPlayer();
            // The reward is 2000 times the streak day, for example 8000 on day 4, and the message
            // shows the same amount.
            player.Money += (2000 * gameInfo.Daily);

            // Persist player
            var playerDAO = new PlayerDAO();
            playerDAO.Persist(player);

            // Notify paintshop
            EventBus.Instance.Dispacth(this, new ItemBuyedEvent(null));

            // Show messagebox confirmation
            Messagebox.SetDelay(4.5f);
            Messagebox.EnableTitleBar(true);
            Messagebox.EnableWidthAdaptable(true);
            Messagebox.Show(
                "@{DailyReward.Title}",
                string.Format(Localize.Instance.LocalizeKey("@{DailyReward.Message}"), (2000 * gameInfo.Daily).ToString()),
                Localize.Instance.LocalizeKey("@{Strings.Ok}").ToUpper());
        }
    }

    private void DelayedStart(Timer timer)
    {
        // Remove loading screen
        Loading.Instance.enabled = false;

        // Set main state
        this.topbarContext.SetState(new TopbarMainState());
    }

    private void OnTopbarContextStateChanged(StateChangedEvent e)
    {
        // Branch order matters: the PreviousState check sits before the options, rush, garage,
        // paintshop, free roaming, multiplayer and async challenge checks. So leaving the paint
        // shop for any of those lands the bottom bar and content in garage; for example, paintshop
        // to options takes the third branch. Top-bar states with no branch leave the other regions
        // unchanged.
        if (e.NextState is TopBarStoreState)
        {
            this.bottombarContext.SetState(new BottomBarStoreState());
            this.contentContext.SetState(new ContentStoreState());
        }
        else if (e.NextState is TopbarMainState)
        {
            this.bottombarContext.SetState(new BottombarMainState());
            this.contentContext.SetState(new ContentMainState());
        }
        else if (e.PreviousState is TopbarPaintshopState)
        {
            this.bottombarContext.SetState(new BottombarGarageState());
            this.contentContext.SetState(new ContentGarageState());
        }
        else if (e.NextState is TopbarOptionsState)
        {
            this.bottombarContext.SetState(new BottombarOptionsState());
            this.contentContext.SetState(new ContentOptionsState());
        }
        else if (e.NextState is TopbarRushState)
        {
            this.bottombarContext.SetState(new BottombarRushState());
            this.contentContext.SetState(new ContentRushState());
        }
        else if (e.NextState is TopbarGarageState)
        {
            this.bottombarContext.SetState(new BottombarGarageState());
            this.contentContext.SetState(new ContentGarageState());
        }
        else if (e.NextState is TopbarPaintshopState)
        {
            this.bottombarContext.SetState(new BottombarPaintshopState());
            this.contentContext.SetState(new ContentPaintshopState());
        }
        else if (e.NextState is TopbarFreeRoamingState)
        {
            this.bottombarContext.SetState(new BottombarFreeRoamingState());
            this.contentContext.SetState(new ContentFreeRoamingState());
        }

        // Multiplayer
        else if (e.NextState is TopbarMultiplayerConnectionModesState)
        {
            this.bottombarContext.SetState(new BottombarMultiplayerConnectionModesState());
            this.contentContext.SetState(new ContentMultiplayerConnectionModesState());
        }
        else if (e.NextState is TopbarMultiplayerRaceSettingsState)
        {
            this.bottombarContext.SetState(new BottombarMultiplayerRaceSettingsState());
            this.contentContext.SetState(new ContentMultiplayerRaceSettingsState());
        }
        else if (e.NextState is TopbarMultiplayerLobbyHostState)
        {
            this.bottombarContext.SetState(new BottombarMultiplayerLobbyHostState());
            this.contentContext.SetState(new ContentMultiplayerLobbyHostState());
        }


        // AsyncChallenge
        else if (e.NextState is TopbarAsyncChallengeSettingsState)
        {
            this.contentContext.SetState(new ContentAsyncChallengeSettingsState());
            this.bottombarContext.SetState(new BottombarAsyncChallengeSettingsState());
        }
        else if (e.NextState is TopbarAsyncChallengeVehicleState)
        {
            this.bottombarContext.SetState(new BottombarAsyncChallengeVehicleState());
            this.contentContext.SetState(new ContentAsyncChallengeVehicleState());
        }
    }

    private void OnContentContextStateChanged(StateChangedEvent e)
    {
        // Only these content transitions push states to the other two regions: paint shop entered
        // from the garage or main content, garage entered from the paint shop, share, and async
        // challenge settings. Any other content change leaves the bars alone.
        if (e.NextState is ContentPaintshopState && e.PreviousState is ContentGarageState)
        {
            this.bottombarContext.SetState(new BottombarPaintshopState());
            this.topbarContext.SetState(new TopbarPaintshopState());
        }
        else if (e.NextState is ContentGarageState && e.PreviousState is ContentPaintshopState)
        {
            this.topbarContext.SetState(new TopbarGarageState());
            this.bottombarContext.SetState(new BottombarGarageState());
        }
        else if (e.NextState is ContentPaintshopState && e.PreviousState is ContentMainState)
        {
            this.bottombarContext.SetState(new BottombarPaintshopState());
            this.topbarContext.SetState(new TopbarPaintshopState());
        }
        else if (e.NextState is ContentShareState)
        {
            this.bottombarContext.SetState(new BottombarShareState());
            this.topbarContext.SetState(new TopbarShareState());
        }
        else if (e.NextState is ContentAsyncChallengeSettingsState)
        {
            this.topbarContext.SetState(new TopbarAsyncChallengeSettingsState());
            this.bottombarContext.SetState(new BottombarAsyncChallengeSettingsState());
        }
    }

    private void OnBottombarContextStateChanged(StateChangedEvent e)
    {
        // Every handled bottom-bar state maps to the matching top-bar and content state, and the
        // paint shop branch sets content first. Options, share and async challenge settings have
        // no branch here.
        if (e.NextState is BottombarMainState)
        {
            this.topbarContext.SetState(new TopbarMainState());
            this.contentContext.SetState(new ContentMainState());

        }
        else if (e.NextState is BottombarRushState)
        {
            this.topbarContext.SetState(new TopbarRushState());
            this.contentContext.SetState(new ContentRushState());
        }
        else if (e.NextState is BottombarMultiplayerConnectionModesState)
        {
            this.topbarContext.SetState(new TopbarMultiplayerConnectionModesState());
            this.contentContext.SetState(new ContentMultiplayerConnectionModesState());
        }
        else if (e.NextState is BottombarMultiplayerRaceSettingsState)
        {
            this.topbarContext.SetState(new TopbarMultiplayerRaceSettingsState());
            this.contentContext.SetState(new ContentMultiplayerRaceSettingsState());
        }
        else if (e.NextState is BottombarMultiplayerLobbyHostState)
        {
            this.topbarContext.SetState(new TopbarMultiplayerLobbyHostState());
            this.contentContext.SetState(new ContentMultiplayerLobbyHostState());
        }
        else if (e.NextState is BottombarGarageState)
        {
            this.topbarContext.SetState(new TopbarGarageState());
            this.contentContext.SetState(new ContentGarageState());
        }
        else if (e.NextState is BottomBarStoreState)
        {
            this.topbarContext.SetState(new TopBarStoreState());
            this.contentContext.SetState(new ContentStoreState());
        }
        else if (e.NextState is BottombarPaintshopState)
        {
            this.contentContext.SetState(new ContentPaintshopState());
            this.topbarContext.SetState(new TopbarPaintshopState());
        }
        else if (e.NextState is BottombarFreeRoamingState)
        {
            this.topbarContext.SetState(new TopbarFreeRoamingState());
            this.contentContext.SetState(new ContentFreeRoamingState());
        }
        else if (e.NextState is BottombarAsyncChallengeVehicleState)
        {
            this.topbarContext.SetState(new TopbarAsyncChallengeVehicleState());
            this.contentContext.SetState(new ContentAsyncChallengeVehicleState());
        }
    }

    public bool VerifyStateChange(StateContext context, IState state)
    {
        // Any change in any region, whatever context and state are passed, is decided by the
        // current content controller. With no controller the change is allowed, and a refusal
        // first calls OnChangeStateCancelled on it.
        var controller = contentContext.GetCurrentController();
        if (controller != null)
        {
            if (controller.CanChangeToState())
            {
                return true;
            }
            else
            {
                controller.OnChangeStateCancelled();
                return false;
            }
        }

        return true;
    }
}
