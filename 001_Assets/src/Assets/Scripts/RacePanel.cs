/*
 * Builds the larger race tile, and shrinks its bound layout to fixed sizes when the device is not
 * a tablet. Touching the tile highlights its title and announces the race. The four mode toggles
 * act as a radio group through SetGameMode and ClearToggles, and switching one on reveals the mode
 * name and a play button. Time trial, elimination and challenge may show a one-time story dialog
 * when first switched on, but the race starts only from the play button, which copies raceType
 * into the race and loads its scene.
 */
using UnityEngine;
using System;
using RenreTo.GUI;
using RenreTo;
using RenreTo.Concurrency;
using RenreTo.Persistence;
using RenreTo.Gestures;
using Vectors = RenreTo.Vectors;

public class RacePanel : RenreTo.GUI.Group, IRacePanel
{
    private Race race; 
    private Group modes;
    private Group description;
    private RenreTo.GUI.Image image;
    private Button playButton;
    private Toggle simpleRaceToggle;
    private Toggle timeTrialToggle;
    private Toggle eliminationToggle;
    private Toggle challengeToggle;
    private Label title;
    private Label bottomLabel;

    private Race.RaceType raceType = Race.RaceType.Simple;
    private bool bundledPreview;

    /// <summary>
    /// modes, image, playButton, the toggles and the labels are never assigned in this class, yet
    /// they are dereferenced right after BindUi, so the binding must supply them.
    /// </summary>
    public RacePanel(Race race) : base("Race_" + race.ID, new GUIContent()) {
        RenreTo.GUI.Container uiTree = GUIBinder.BindUi(this, "GUI/Json/Interface/RacePanel");
        
        // On non-tablets the tree becomes 350 by 610 pixels. The 89-pixel toggles sit at left
        // offsets 2, 88, 175 and 260, so the last one ends at 349, inside the 350 width. This must
        // run before SetWidth and SetHeight below, which copy the tree's size into the panel.
        if (MobileUtils.IsTablet() == false) {
            uiTree.SetWidth(350);
            uiTree.SetHeight(610);
            uiTree.SetTopOffset(47);
            modes.SetHeight(480);
            image.SetWidth(335);
            image.SetHeight(378);
            image.SetTopOffset(8);
            playButton.SetTopOffset(80);
            simpleRaceToggle.SetWidth(89);
            simpleRaceToggle.SetHeight(89);
            simpleRaceToggle.SetLeftOffset(2);
            timeTrialToggle.SetWidth(89);
            timeTrialToggle.SetHeight(89);
            timeTrialToggle.SetLeftOffset(88);
            eliminationToggle.SetWidth(89);
            eliminationToggle.SetHeight(89);
            eliminationToggle.SetLeftOffset(175);
            challengeToggle.SetWidth(89);
            challengeToggle.SetHeight(89);
            challengeToggle.SetLeftOffset(260);
            description.SetVisibility(Visibility.INVISIBLE);
        }
        
        SetWidth(uiTree.GetWidth());
        SetHeight(uiTree.GetHeight());
        SetAnchors(new RenreTo.GUI.Widget.Anchors(true, true, true, false));

        image.SetImage(race.Icon);
        // A null image means the icon did not load locally. bundledPreview then lets LoadPreview
        // fetch the picture from a bundle and lets UnloadPreview restore the placeholder.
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
            // The platform name loses "Player" and is lowercased, so "WindowsPlayer" becomes
            // "windows". Only the icon's last path segment names the bundle.
            string path = string.Format(Constants.BUNDLES_URL, Application.platform.ToString().Replace("Player", string.Empty).ToLower()) + "/Preview-" + race.Icon.Substring(race.Icon.LastIndexOf("/") + 1) + ".unity3d";
            
            ScreenLog.Log(path);
            // The callback parameter shadows the field, so this.image names the widget. A null
            // texture keeps the placeholder.
            DynamicContentManager.Instance.GetTexture(path, (image) => {
                if (image != null) {
                    this.image.SetImage(image);
                }
            });
        }
    }

    public void UnloadPreview()
    {
        if (bundledPreview)
        {
            image.SetImage("GuiFinal/Race/RacelockWhite");
        }
    }

    public override void Destroy() {
        // Each "= null" runs whatever the if decides, so a second Destroy finds only nulls here
        // before reaching base.Destroy.
        if (image != null) image.Destroy(); image = null;
        if (playButton != null) playButton.Destroy(); playButton = null;
        if (simpleRaceToggle != null) simpleRaceToggle.Destroy(); simpleRaceToggle = null;
        if (timeTrialToggle != null) timeTrialToggle.Destroy(); timeTrialToggle = null;
        if (eliminationToggle != null) eliminationToggle.Destroy(); eliminationToggle = null;
        if (challengeToggle != null) challengeToggle.Destroy(); challengeToggle = null;
        if (bottomLabel != null) bottomLabel.Destroy(); bottomLabel = null;
        if (title != null) title.Destroy(); title = null;

        base.Destroy();
    }

    public void SetRace(Race race) {
        this.race = race;
        title.SetText(race.Name);

        // A state of 0 keeps the toggle's bound style, 1 picks "_enabled", and any other positive
        // state picks "_win". For example, TimeTrialModeState 2 gives "TimeTrialButton_win".
        if (race.SimpleRaceModeState > 0) {
            simpleRaceToggle.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:SimpleRaceButton_" + (race.SimpleRaceModeState == 1 ? "enabled" : "win")));
        }
        if (race.TimeTrialModeState > 0) {
            timeTrialToggle.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:TimeTrialButton_" + (race.TimeTrialModeState == 1 ? "enabled" : "win")));
        }
        if (race.EliminationModeState > 0) {
            eliminationToggle.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:EliminationButton_" + (race.EliminationModeState == 1 ? "enabled" : "win")));
        }
        if (race.ChallengeModeState > 0) {
            challengeToggle.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ChallengeButton_" + (race.ChallengeModeState == 1 ? "enabled" : "win")));
        }
        // A zero total means every mode is locked, and the picture gets COLOR_PINKGUM. Resetting
        // to white matters when SetRace is called again on the same panel.
        if (race.SimpleRaceModeState + race.TimeTrialModeState + race.EliminationModeState + race.ChallengeModeState == 0) {
            image.SetColor(Constants.COLOR_PINKGUM);
        } else {
            image.SetColor(Color.white);
        }
    }

    public void Clear() {
        title.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
        // Passing null switches every toggle off, because no toggle equals null.
        ClearToggles(null);
    }

	#region Action handlers

    private void OnPanelDrag(DragEvent e) {
        if (parent != null) parent.PerformDrag(e);
    }

    /// <summary>
    /// The race is announced on every touch start, before the gesture is passed on to the parent.
    /// </summary>
    private void OnPanelTouchBegan(TouchBeganEvent e) {
        title.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:RacePanelTitle"));
        EventBus.Instance.Dispacth(this, new RaceSelectedEvent(race));

        if (parent != null) parent.PerformTouchBegan(e);
    }

    private void OnPanelTouchEnded(TouchEndedEvent e) {
        if (parent != null) parent.PerformTouchEnded(e);
    }

    private void OnSimpleRaceToggled(Toggle source)
    {
        // There is no state check here: the sound always plays, and SetGameMode's guard ignores a
        // locked simple mode.
        AudioManager.Instance.PlaySecondaryButton();
        SetGameMode(source, Race.RaceType.Simple, Localize.Instance.LocalizeKey("@{RacePanel.RaceType.SingleRace}"));
    }

    private void OnTimeTrialToggled(Toggle source)
    {
        if (race.TimeTrialModeState > 0)
        {
            SetGameMode(source, Race.RaceType.TimeTrial, Localize.Instance.LocalizeKey("@{RacePanel.RaceType.TimeTrial}"));
            // The story check runs only when the toggle was switched on. The dialog callback just
            // persists Story 21, so the race still starts only from the play button.
            if (source.IsToggled()) {
                StoryDAO dao = new StoryDAO();
                if (dao.GetStory(21) == null) {
                    NewStoryDialog.Show(21, (pageindex) => {
                        if (pageindex < 0) {
                            Story s = new Story(21);
                            dao.Persist(s);
                        }
                    });
                }
            }
        }
    }

    private void OnEliminationToggled(Toggle source)
    {
        if (race.EliminationModeState > 0)
        {
            SetGameMode(source, Race.RaceType.Elimination, Localize.Instance.LocalizeKey("@{RacePanel.RaceType.Elimination}"));
            // Same one-time gate, keyed on Story 22.
            if (source.IsToggled()) {
                StoryDAO dao = new StoryDAO();
                if (dao.GetStory(22) == null) {
                    NewStoryDialog.Show(22, (pageindex) => {
                        if (pageindex < 0) {
                            Story s = new Story(22);
                            dao.Persist(s);
                        }
                    });
                }
            }
        }
    }

    private void OnChallengeToggled(Toggle source)
    {
        if (race.ChallengeModeState > 0)
        {
            SetGameMode(source, Race.RaceType.Challenge, Localize.Instance.LocalizeKey("@{RacePanel.RaceType.Challenge}"));
            // Same one-time gate, keyed on Story 23.
            if (source.IsToggled()) {
                StoryDAO dao = new StoryDAO();
                if (dao.GetStory(23) == null) {
                    NewStoryDialog.Show(23, (pageindex) => {
                        if (pageindex < 0) {
                            Story s = new Story(23);
                            dao.Persist(s);
                        }
                    });
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// A locked mode returns before anything changes. Otherwise the label and play button are
    /// hidden first, so switching a toggle off leaves nothing shown while raceType keeps its
    /// previous value. Switching a toggle on stores the mode, clears the other toggles, shows the
    /// mode name and play button, and dispatches RaceSelectedEvent and then RaceModeSelectedEvent.
    /// </summary>
    private void SetGameMode(Toggle source, Race.RaceType raceType, string raceTypeName) {       
        if ((raceType == Race.RaceType.Simple && race.SimpleRaceModeState == 0) ||
            (raceType == Race.RaceType.TimeTrial && race.TimeTrialModeState == 0) ||
            (raceType == Race.RaceType.Elimination && race.EliminationModeState == 0) ||
            (raceType == Race.RaceType.Challenge && race.ChallengeModeState == 0))
        {
            return;
        }

        bottomLabel.SetVisibility(Visibility.INVISIBLE);
        playButton.SetVisibility(Visibility.INVISIBLE);
        if (!source.IsToggled()) {
            return;
        }

        this.raceType = raceType;
        ClearToggles(source);
        bottomLabel.SetVisibility(Visibility.VISIBLE);
        bottomLabel.SetText(raceTypeName);
        playButton.SetVisibility(Visibility.VISIBLE);
        title.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:RacePanelTitle"));
        EventBus.Instance.Dispacth(this, new RaceSelectedEvent(race));
        EventBus.Instance.Dispacth(this, new RaceModeSelectedEvent(raceTypeName));
    }

    /// <summary>
    /// Every toggle except source is switched off, which keeps at most one mode selected.
    /// </summary>
    private void ClearToggles(Toggle source) {
        if (!simpleRaceToggle.Equals(source)) {
            simpleRaceToggle.SetToggled(false);
        }
        if (!timeTrialToggle.Equals(source)) {
            timeTrialToggle.SetToggled(false);
        }
        if (!eliminationToggle.Equals(source)) {
            eliminationToggle.SetToggled(false);
        }
        if (!challengeToggle.Equals(source)) {
            challengeToggle.SetToggled(false);
        }
    }

    private void OnPlayTouchBegan(TouchBeganEvent e) {
        // Press feedback: the button shrinks to 100 by 100 on touch start and goes back to 128 by
        // 128 when released.
        playButton.SetSize(100, 100);
    }

    private void OnPlayTouchEnded(TouchEndedEvent e) {
        playButton.SetSize(128, 128);
    }
    
    private void OnPlayClicked(Widget source) {
        Play();
    }

    private void Play() {
        // Both the checksum flag and race.Type are set before LoadRace. raceType is Simple unless
        // a toggle has been switched on.
        DBManager.EnqueChecksumVerification = true;
        race.Type = raceType;
        SceneUtils.LoadRace(race);
    }
}
