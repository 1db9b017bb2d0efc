/*
 * Builds one 50-pixel leaderboard row: the player's profile picture, a name shown last-name first,
 * and the score value placed 10 pixels from the right edge. Once attached, the row sizes its width
 * from its parent the same way as the other list items.
 */
using Fusion.Social;
using RenreTo.GUI;
using UnityEngine;

public class ScoreListItem : ListItem
{
    private Image icon;
    private bool expand;
    
    public ScoreListItem(string name, int nameNumber, Score score, bool expand, bool isLast)
        : base(name)
    {
        this.expand = expand;
    
        // Header
        Group group = new Group(name + "Group" + (nameNumber + 1).ToString());
        group.SetAnchors(new Widget.Anchors(true, true, false, true));
        group.SetHeight(50.0f);
        group.SetStretchMode(Widget.StretchMode.HORIZONTAL);

        // Icon
        icon = new Image("Icon", "GuiFinal/Social/friendicon");
        icon.SetWidth(50.0f);
        icon.SetHeight(50.0f);
        icon.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        
        // Unlike the friend and challenge rows, any non-null picture replaces the icon, with no
        // minimum size check.
        score.User.GetProfilePicture((profilePicture) =>
        {
            if (profilePicture != null)
                icon.SetImage(profilePicture);
        });
        
        // Examples: Last "Lee" with First "Ann" gives "Lee, Ann"; only First gives "Ann"; both
        // empty falls back to UserName, then to Id.
        string userName = score.User.LastName;
        
        if (string.IsNullOrEmpty(userName))
            userName = score.User.FirstName;
        else
            userName = userName + (string.IsNullOrEmpty(score.User.FirstName) ? string.Empty  : ", " + score.User.FirstName);
        
        if (string.IsNullOrEmpty(userName))
            userName = score.User.UserName;
        
        if (string.IsNullOrEmpty(userName))
            userName = score.User.Id;

        // Title
        Label title = new Label("Title", userName);
        title.SetAllAnchors(true);
        title.SetLeftOffset(50.0f);
        title.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:OptionsTitle"));

        // Score
        Label value = new Label("Score", score.Value.ToString());
        value.SetAnchors(new Widget.Anchors(true, false, true, true));
        value.SetRightOffset(10.0f);
        value.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        value.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:ImprovementValueXP"));

        group.Add(icon);
        group.Add(title);
        group.Add(value);

        Add(group);

        this.CellSpacing = 9;
        SetItemHeight(50.0f, isLast);

        this.SetStretchMode(Widget.StretchMode.HORIZONTAL);
    }

    private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUIFinal/Skin:Scroll");
    
    protected override void SelectionChange(bool selected)
    {
    
    }
    
    public override void SetParent(Widget widget)
    {
        base.SetParent(widget);
        if (widget != null)
        {
            // The collapsed row is 10 pixels narrower. For example, a 20-pixel scroll style takes
            // 22 or 32 pixels off the parent width.
            if (expand)
                SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f);
            else
                SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f - 10.0f);
        }
    }
}
