/*
 * Builds one 80-pixel row for an asynchronous challenge: the other player's name and picture, a
 * description filled in once the track and pink-slip metadata is available, and a button at the
 * right. When IsChallenger is true the row shows the challenged player and the button is a clock
 * image with no click handler. Otherwise it shows the challenger and a plus button that stores the
 * challenge in the session and switches the content area to the challenge settings state.
 * SetParent sizes the row against the scroll bar as the other list items do.
 */
using UnityEngine;
using RenreTo.GUI;
using Fusion.Social;
using System;

public class ChallengesListItem : ListItem
{
    private Image picture;
    private bool expand;

    public ChallengesListItem(string name, int nameNumber, AsyncChallenge challenge, bool expand, bool isLast)
        : base(name)
    {
        this.expand   = expand;
    
        // Parent
        Group group = new Group(name + "Group" + (nameNumber + 1).ToString());
        group.SetAnchors(new Widget.Anchors(true, true, false, true));
        group.SetHeight(80.0f);
        group.SetStretchMode(Widget.StretchMode.HORIZONTAL);

        Label title = new Label("Title");
        title.SetAllAnchors(true);
        title.SetLeftOffset(50.0f);
        title.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:AchievementsTitle"));

        Label description = new Label("Description");
        description.SetAllAnchors(true);
        description.SetLeftOffset(50.0f);
        description.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        description.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:AchievementsDescription"));

        picture = new Image("Picture", "GuiFinal/Social/friendicon");
        picture.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        picture.SetWidth(50.0f);
        picture.SetHeight(50.0f);

        // The description starts empty and is set from this callback, which may run after the
        // constructor returns. The track metadata is a zero-based index, so a stored "2" looks up
        // the race with order 3. Both values are parsed, so a non-numeric track or a non-boolean
        // pink-slip value throws inside the callback.
        challenge.EnsureStringMetadata(new string[] { Constants.ASYNC_CHALLENGE_TRACK, Constants.ASYNC_CHALLENGE_PINKSLIPS }, () =>
        {
            RaceDAO raceDAO = new RaceDAO();
            Race race = raceDAO.GetRaceByOrder(int.Parse(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_TRACK)) + 1);

            // With English strings, prize 500 and pink slips on, the text reads like "Race: X  |
            // Prize:  # 500  |  Pinkslips"; the last part is dropped when pink slips are false.
            description.SetText(string.Format("{0}: {1}  |  {2}:  # {3}{4}", 
                                              Localize.Instance.LocalizeKey("@{Strings.Race}"), 
                                              race.Name,
                                              Localize.Instance.LocalizeKey("@{Strings.Prize}"),
                                              challenge.Prize,
                                              bool.Parse(challenge.GetMetadata<string>(Constants.ASYNC_CHALLENGE_PINKSLIPS)) ? "  |  " + Localize.Instance.LocalizeKey("@{Strings.Pinkslips}") : string.Empty));
        });

        Button infoButton = new Button("ChallengeInfoButton");
        infoButton.SetAnchors(new Widget.Anchors(true, false, true, true));
        infoButton.SetWidth(75.0f);
        // The challenge rides on the button as data, so OnInfoButtonClicked recovers it from the
        // source widget rather than from a field.
        infoButton.SetData(challenge);
        if (challenge.IsChallenger)
        {
            title.SetText(challenge.Challenged.GetName());
            challenge.Challenged.GetProfilePicture((profilePicture) =>
            {
                // Pictures 8 pixels or smaller on either side are ignored, and the default friend
                // icon stays.
                if (profilePicture != null && profilePicture.width > 8 && profilePicture.height > 8)
                    picture.SetImage(profilePicture);
            });

            infoButton.SetColor(Color.white);
            infoButton.SetImage(Resources.Load("GuiFinal/Social/clock", typeof(Texture2D)) as Texture2D);
            infoButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
        }
        else
        {
            title.SetText(challenge.Challenger.GetName());
            challenge.Challenger.GetProfilePicture((profilePicture) =>
            {
                if (profilePicture != null && profilePicture.width > 8 && profilePicture.height > 8)
                    picture.SetImage(profilePicture);
            });

            infoButton.SetText("+");
            infoButton.SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:ChallengePlusButton"));
            infoButton.OnClick += OnInfoButtonClicked;
        }
        
        group.Add(picture);
        group.Add(title);
        group.Add(description);
        group.Add(infoButton);
        
        Add(group);
        
        this.CellSpacing = 9;
        SetItemHeight(80.0f, isLast);
        
        this.SetStretchMode(Widget.StretchMode.HORIZONTAL);
    }
    
    private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUIFinal/Skin:Scroll");

    private void OnInfoButtonClicked(Widget source)
    {
        System.Object obj = source.GetData();
        AsyncChallenge challenge = obj as AsyncChallenge;

        // The challenge is stored before the state change. StateContext.SetState calls Enter
        // synchronously, so the data is already in the session when the new state enters.
        SessionManager.Instance.Set(Constants.CHALLENGE_DATA, challenge, true);

        // FindObjectOfType searches the scene on each click; with no InterfaceManager present this
        // line throws.
        UnityEngine.Object.FindObjectOfType<InterfaceManager>().ContentContext.SetState(new ContentAsyncChallengeSettingsState());
    }

    protected override void SelectionChange(bool selected)
    {

    }

    public override void SetParent(Widget widget)
    {
        base.SetParent(widget);
        if (widget != null)
        {
            if (expand)
                SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f);
            else
                SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f - 10.0f);
        }
    }
}
