/*
 * Builds one tappable race tile for the phone layout. The constructor binds a JSON-defined widget
 * tree and uses a placeholder picture when the race icon does not resolve, and SetRace styles the
 * four mode buttons from the race's per-mode states. A first tap expands the tile, showing the
 * mode buttons and announcing the race on the EventBus, and a second tap collapses it through
 * Clear. Pressing an unlocked mode button stores the mode in raceType through SetGameMode and may
 * first show a one-time story dialog. Play then copies raceType into the race and loads its scene.
 */
using UnityEngine;
using System;
using RenreTo.GUI;
using RenreTo;
using RenreTo.Concurrency;
using RenreTo.Persistence;
using RenreTo.Gestures;
using Vectors = RenreTo.Vectors;

public class PhoneRacePanel : RenreTo.GUI.Group, IRacePanel
{
    private Race race;
    private Group modes;
    private Group description;
    private RenreTo.GUI.Image image; 
    private Button simpleRaceButton;
    private Button timeTrialButton;
    private Button eliminationButton;
    private Button challengeButton;
    private Label title;

    private Race.RaceType raceType = Race.RaceType.Simple;
    private bool bundledPreview;

    /// <summary>
    /// image, title and the buttons are never assigned in this class, yet they are dereferenced
    /// right after BindUi, so the bound interface must supply them before the following lines run.
    /// </summary>
    public PhoneRacePanel(Race race) : base("Race_" + race.ID, new GUIContent()) {
        RenreTo.GUI.Container uiTree = GUIBinder.BindUi(this, "GUI/Json/Interface/PhoneRacePanel");

        SetWidth(uiTree.GetWidth());
        SetHeight(uiTree.GetHeight());
        SetAnchors(new RenreTo.GUI.Widget.Anchors(true, true, true, false));

        image.SetImage(race.Icon);
        // A null image after SetImage(race.Icon) means the icon did not load as a local image.
        // bundledPreview then marks the tile so that LoadPreview and UnloadPreview swap a
        // downloaded picture in and out.
        if (image.GetImage() == null) {
            image.SetImage("GuiFinal/Race/RacelockWhite");
            bundledPreview = true;
        }

        Add(uiTree);
        
        SetRace(race);
    }

    public void LoadPreview()
    {
        if (bundledPreview)
        {
            // Example: on WindowsPlayer the format argument becomes "windows", and an icon of
            // "Races/Desert" yields "/Preview-Desert.unity3d". If Icon has no slash, LastIndexOf
            // returns -1 and the whole icon name is used.
            string path = string.Format(Constants.BUNDLES_URL, Application.platform.ToString().Replace("Player", string.Empty).ToLower()) + "/Preview-" + race.Icon.Substring(race.Icon.LastIndexOf("/") + 1) + ".unity3d";
            Debug.Log((DynamicContentManager.Instance == null) + " " + (this.image == null));
            // The lambda parameter shadows the field, hence this.image. A null texture leaves the
            // placeholder in place.
            DynamicContentManager.Instance.GetTexture(path, (image) => {
                if (image != null) {
                    this.image.SetImage(image);
                }
            });
        }
    }

    public void UnloadPreview()
    {
        // Only tiles that started from the placeholder are reset, so icons loaded from resources
        // stay as they are.
        if (bundledPreview)
        {
            image.SetImage("GuiFinal/Race/RacelockWhite");
        }
    }

    public override void Destroy() {
        // Each null assignment sits outside its if, so every field ends up null and a repeated
        // Destroy skips the child calls.
        if (image != null) image.Destroy(); image = null;
        if (simpleRaceButton != null) simpleRaceButton.Destroy(); simpleRaceButton = null;
        if (timeTrialButton != null) timeTrialButton.Destroy(); timeTrialButton = null;
        if (eliminationButton != null) eliminationButton.Destroy(); eliminationButton = null;
        if (challengeButton != null) challengeButton.Destroy(); challengeButton = null;
        if (title != null) title.Destroy(); title = null;

        base.Destroy();
    }

    public void SetRace(Race race) {
        this.race = race;
        title.SetText(race.Name);

        // A state of 0 leaves the style from the JSON untouched, 1 selects the "_enabled" style,
        // and any other positive value selects "_win". For example, state 2 gives
        // "SimpleRaceButton_win".
        if (race.SimpleRaceModeState > 0) {
            simpleRaceButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:SimpleRaceButton_" + (race.SimpleRaceModeState == 1 ? "enabled" : "win")));
        }
        if (race.TimeTrialModeState > 0) {
            timeTrialButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:TimeTrialButton_" + (race.TimeTrialModeState == 1 ? "enabled" : "win")));
        }
        if (race.EliminationModeState > 0) {
            eliminationButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:EliminationButton_" + (race.EliminationModeState == 1 ? "enabled" : "win")));
        }
        if (race.ChallengeModeState > 0) {
            challengeButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ChallengeButton_" + (race.ChallengeModeState == 1 ? "enabled" : "win")));
        }
        // A total of zero means no mode is playable, so the picture gets COLOR_PINKGUM. Setting
        // white otherwise undoes an earlier tint when SetRace runs again on the same tile.
        if (race.SimpleRaceModeState + race.TimeTrialModeState + race.EliminationModeState + race.ChallengeModeState == 0) {
            image.SetColor(Constants.COLOR_PINKGUM);
        } else {
            image.SetColor(Color.white);
        }
    }

    public void Clear() {
        title.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
        simpleRaceButton.SetVisibility(Visibility.INVISIBLE);
        timeTrialButton.SetVisibility(Visibility.INVISIBLE);
        eliminationButton.SetVisibility(Visibility.INVISIBLE);
        challengeButton.SetVisibility(Visibility.INVISIBLE);
    }

	#region Action handlers

    private void OnPanelDrag(DragEvent e) {
        if (parent != null) parent.PerformDrag(e);
    }

    private void OnPanelTouchBegan(TouchBeganEvent e) {
        if (parent != null) parent.PerformTouchBegan(e);
    }

    private void OnPanelTouchEnded(TouchEndedEvent e) {
        if (parent != null) parent.PerformTouchEnded(e);
    }

    private void OnPanelTap(TapEvent e) {
        // The simple-race button's visibility serves as the expanded flag for all four buttons. A
        // tap on an expanded tile therefore only collapses it, with no event and no forwarding to
        // the parent.
        if (simpleRaceButton.GetVisibility() == Visibility.VISIBLE) {
            Clear();
            return;
        }

        title.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:RacePanelTitle"));
        // The buttons appear only if some mode is unlocked, but the race is announced and the tap
        // is forwarded either way.
        if (race.SimpleRaceModeState + race.TimeTrialModeState + race.EliminationModeState + race.ChallengeModeState > 0) {
            simpleRaceButton.SetVisibility(Visibility.VISIBLE);
            timeTrialButton.SetVisibility(Visibility.VISIBLE);
            eliminationButton.SetVisibility(Visibility.VISIBLE);
            challengeButton.SetVisibility(Visibility.VISIBLE);
        }
        EventBus.Instance.Dispacth(this, new RaceSelectedEvent(race));

        if (parent != null) parent.PerformTap(e);
    }

    private void OnDummyTap(TapEvent e) {
        //do nothing
    }

    /// <summary>
    /// Simple race has no story gate and plays at once; the other three modes check a stored Story
    /// first.
    /// </summary>
    private void OnSimpleRaceClicked(Widget source) {
        if (race.SimpleRaceModeState != 0) {
            AudioManager.Instance.PlaySecondaryButton();
            SetGameMode(Race.RaceType.Simple, Localize.Instance.LocalizeKey("@{RacePanel.RaceType.SingleRace}")); 
			Play();
        }
    }

    private void OnTimeTrialClicked(Widget source)
    {
        if (race.TimeTrialModeState != 0)
        {            
            SetGameMode(Race.RaceType.TimeTrial, Localize.Instance.LocalizeKey("@{RacePanel.RaceType.TimeTrial}"));
            StoryDAO dao = new StoryDAO();
            // With no stored Story 21, the dialog is shown. Only a negative page index in its
            // callback persists the record and starts the race, so later clicks skip the dialog;
            // any other index starts nothing.
            if (dao.GetStory(21) == null) {
                NewStoryDialog.Show(21, (pageindex) => {
                    if (pageindex < 0) {
                        Story s = new Story(21);
                        dao.Persist(s);
						Play();
                    }
                });
            } else {
				Play();
			}
        }
    }

    private void OnEliminationClicked(Widget source)
    {
        if (race.EliminationModeState != 0)
        {
            SetGameMode(Race.RaceType.Elimination, Localize.Instance.LocalizeKey("@{RacePanel.RaceType.Elimination}"));
            StoryDAO dao = new StoryDAO();
            // Same one-time gate as time trial, keyed on Story 22.
            if (dao.GetStory(22) == null) {
                NewStoryDialog.Show(22, (pageindex) => {
                    if (pageindex < 0) {
                        Story s = new Story(22);
                        dao.Persist(s);
						Play();
                    }
                });
            } else {
				Play();
			}
        }
    }

    private void OnChallengeClicked(Widget source)
    {
        if (race.ChallengeModeState != 0)
        {
            SetGameMode(Race.RaceType.Challenge, Localize.Instance.LocalizeKey("@{RacePanel.RaceType.Challenge}"));
            StoryDAO dao = new StoryDAO();
            // Same one-time gate, keyed on Story 23.
            if (dao.GetStory(23) == null) {
                NewStoryDialog.Show(23, (pageindex) => {
                    if (pageindex < 0) {
                        Story s = new Story(23);
                        dao.Persist(s);
						Play();
                    }
                });
            } else {
				Play();
			}
        }
    }

    #endregion

    /// <summary>
    /// This repeats the callers' unlocked check so that raceType never holds a locked mode. On
    /// success the title is highlighted and RaceSelectedEvent is dispatched before
    /// RaceModeSelectedEvent.
    /// </summary>
    private void SetGameMode(Race.RaceType raceType, string raceTypeName) {
        if ((raceType == Race.RaceType.Simple && race.SimpleRaceModeState == 0) ||
            (raceType == Race.RaceType.TimeTrial && race.TimeTrialModeState == 0) ||
            (raceType == Race.RaceType.Elimination && race.EliminationModeState == 0) ||
            (raceType == Race.RaceType.Challenge && race.ChallengeModeState == 0)) {
            return;
        }

        this.raceType = raceType;
        title.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:RacePanelTitle"));
        EventBus.Instance.Dispacth(this, new RaceSelectedEvent(race));
        EventBus.Instance.Dispacth(this, new RaceModeSelectedEvent(raceTypeName));
    }
    
    /// <summary>
    /// race.Type is copied from raceType here, so SetGameMode has to run first. Without a prior
    /// selection, the mode stays Simple.
    /// </summary>
    private void Play() {
        race.Type = raceType;
        SceneUtils.LoadRace(race);
    }
}
