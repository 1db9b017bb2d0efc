/*
 * Hooks touch handlers onto the bottom bar's main-menu buttons and turns each tap into a visual
 * press, a sound and an action. Bind casts the context to BottombarContext and always wires the
 * story button. It wires the multiplayer, race, free-roaming and garage buttons only when StoryDAO
 * returns story 14, and Unbind repeats that check to detach the same handlers. Each button swaps
 * its "Title" label to the press style on touch began and back on touch ended. Story, free roaming
 * and garage ask the context for a new bottom bar state, while race launches a random quick race.
 */
using RenreTo.Gestures;
using RenreTo.GUI;
using UnityEngine;

public class BottombarMainController : IStateController
{
    /// <summary>
    /// Kept from Bind so the touch-ended handlers can call SetState; stays null if Bind got a
    /// context of another type.
    /// </summary>
    private BottombarContext context;
    private Group multiplayerButton;
    private Group storyButton;
    private Group raceButton;
    private Group freeRoamingButton;
    private Group garageButton;

    public BottombarMainController()
    {

    }

    /// <summary>
    /// Returns early for a null or non-BottombarContext context, leaving every button field null,
    /// so Unbind then detaches nothing.
    /// </summary>
    public void Bind(StateContext context)
    {
        if (context == null)
        {
            return;
        }

        this.context = context as BottombarContext;
        if (this.context == null)
        {
            return;
        }

        storyButton = this.context.GetStoryButton();	
        if (storyButton != null)
        {
            storyButton.OnTouchBegan += OnStoryButtonTouchBegan;
            storyButton.OnTouchEnded += OnStoryButtonTouchEnded;
        }

        // The other four buttons get handlers only when story 14 is found; otherwise their fields
        // stay null and this controller ignores taps on them.
        StoryDAO storyDAO = new StoryDAO();
        if (storyDAO.GetStory(14) != null)
        {
            multiplayerButton = this.context.GetMultiplayerButton();
            if (multiplayerButton != null)
            {
                multiplayerButton.OnTouchBegan += OnMultiplayerButtonTouchBegan;
                multiplayerButton.OnTouchEnded += OnMultiplayerButtonTouchEnded;
            }

            raceButton = this.context.GetRaceButton();
            if (raceButton != null)
            {
                raceButton.OnTouchBegan += OnRaceButtonTouchBegan;
                raceButton.OnTouchEnded += OnRaceButtonTouchEnded;
            }

            freeRoamingButton = this.context.GetFreeRoamingButton();
            if (freeRoamingButton != null)
            {
                freeRoamingButton.OnTouchBegan += OnFreeRoamingButtonTouchBegan;
                freeRoamingButton.OnTouchEnded += OnFreeRoamingButtonTouchEnded;
            }

            garageButton = this.context.GetGarageButton();
            if (garageButton != null)
            {
                garageButton.OnTouchBegan += OnGarageButtonTouchBegan;
                garageButton.OnTouchEnded += OnGarageButtonTouchEnded;
            }
        }
    }

    public void Unbind(StateContext context)
    {
        if (storyButton != null)
        {
            storyButton.OnTouchBegan -= OnStoryButtonTouchBegan;
            storyButton.OnTouchEnded -= OnStoryButtonTouchEnded;
        }

        // Reruns the same lookup as Bind; the per-field null checks make detaching a no-op for
        // buttons that were never wired.
        StoryDAO storyDAO = new StoryDAO();
        if (storyDAO.GetStory(14) != null)
        {
            if (multiplayerButton != null)
            {
                multiplayerButton.OnTouchBegan -= OnMultiplayerButtonTouchBegan;
                multiplayerButton.OnTouchEnded -= OnMultiplayerButtonTouchEnded;
            }
            if (raceButton != null)
            {
                raceButton.OnTouchBegan -= OnRaceButtonTouchBegan;
                raceButton.OnTouchEnded -= OnRaceButtonTouchEnded;
            }

            if (freeRoamingButton != null)
            {
                freeRoamingButton.OnTouchBegan -= OnFreeRoamingButtonTouchBegan;
                freeRoamingButton.OnTouchEnded -= OnFreeRoamingButtonTouchEnded;
            }

            if (garageButton != null)
            {
                garageButton.OnTouchBegan -= OnGarageButtonTouchBegan;
                garageButton.OnTouchEnded -= OnGarageButtonTouchEnded;
            }
        }
    }

    public void OnChangeStateCancelled()
    {

    }

    public bool CanChangeToState()
    {
        return true;
    }

    /// <summary>
    /// Only restyles the title; unlike the other buttons, this one plays its click sound on touch
    /// ended.
    /// </summary>
    private void OnMultiplayerButtonTouchBegan(TouchBeganEvent e)
    {
        multiplayerButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitlePress"));
    }

    private void OnMultiplayerButtonTouchEnded(TouchEndedEvent e)
    {
        AudioManager.Instance.PlayMainButton();
        multiplayerButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitle"));

        // Shows a one-button notice with the localized OK text in upper case, instead of changing
        // state.
        Messagebox.EnableTitleBar(true);
        Messagebox.Show("Rusher", "@{Multiplayer.ComingSoon}", Localize.Instance.LocalizeKey("@{Strings.Ok}").ToUpper());
    }

    private void OnStoryButtonTouchBegan(TouchBeganEvent e)
    {
        AudioManager.Instance.PlayMainButton();
        storyButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitlePress"));
    }

    private void OnStoryButtonTouchEnded(TouchEndedEvent e)
    {
        storyButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitle"));
        context.SetState(new BottombarRushState());
    }

    private void OnRaceButtonTouchBegan(TouchBeganEvent e)
    {
        AudioManager.Instance.PlayMainButton();
        raceButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitlePress"));
    }

    private void OnRaceButtonTouchEnded(TouchEndedEvent e)
    {
        raceButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitle"));

        // Draws a random enabled race and a random type value from 0 to 3, repeating until the
        // pair is allowed. Simple always passes, while TimeTrial, Elimination and Challenge need
        // the race's matching mode state above zero. A value that matches no case leaves status
        // false and redraws. Example: race 2 drawn with TimeTrial and TimeTrialModeState 0 loops
        // again; race 2 drawn with Simple stops.
        System.Collections.Generic.List<Race> races = new RaceDAO().GetEnabledRaces();
        int randomRace = 0;
        Race.RaceType type = Race.RaceType.Simple;
        bool status = false;
        while (!status)
        {
            randomRace = Random.Range(0, races.Count);
            type = (Race.RaceType)Random.Range(0, 4);
            switch (type)
            {
                case Race.RaceType.Simple:
                    status = true;
                    break;
                case Race.RaceType.TimeTrial:
                    status = races[randomRace].TimeTrialModeState > 0;
                    break;
                case Race.RaceType.Elimination:
                    status = races[randomRace].EliminationModeState > 0;
                    break;
                case Race.RaceType.Challenge:
                    status = races[randomRace].ChallengeModeState > 0;
                    break;
            }
        }

        // Writes the chosen type onto the race object itself before handing it to the quick-race
        // loader.
        races[randomRace].Type = type;
        SceneUtils.LoadQuickRace(races[randomRace]);
    }

    private void OnFreeRoamingButtonTouchBegan(TouchBeganEvent e)
    {
        AudioManager.Instance.PlayMainButton();
        freeRoamingButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitlePress"));
    }

    private void OnFreeRoamingButtonTouchEnded(TouchEndedEvent e)
    {
        freeRoamingButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitle"));
        context.SetState(new BottombarFreeRoamingState());
    }

    private void OnGarageButtonTouchBegan(TouchBeganEvent e)
    {
        AudioManager.Instance.PlayMainButton();
        garageButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitlePress"));
    }

    private void OnGarageButtonTouchEnded(TouchEndedEvent e)
    {
        garageButton.Get<Label>("Title").SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ButtonTitle"));
        context.SetState(new BottombarGarageState());
    }
}
