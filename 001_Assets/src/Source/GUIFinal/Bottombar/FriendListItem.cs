/*
 * Builds one 50-pixel row for a friend list. The row has an icon that is swapped for the user's
 * profile picture when one arrives, a display name, and a transparent full-row button. The button
 * carries the SocialUser as data and is wired to the base OnClicked. SetParent narrows the row by
 * the scroll bar width as in the other list items.
 */
using Fusion.Social;
using RenreTo.GUI;
using UnityEngine;

public class FriendListItem : ListItem
{
    private Image icon;
    private bool expand;
    
    public FriendListItem(string name, int nameNumber, SocialUser socialUser, bool expand, bool isLast)
        : base(name)
    {
        this.expand  = expand;
    
        // Header
        Group group = new Group(name + "Group" + (nameNumber + 1).ToString());
        group.SetAnchors(new Widget.Anchors(true, true, false, true));
        group.SetHeight(50.0f);
        group.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        
        Button button = new Button("Button");
        button.SetAllAnchors(true);
        button.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        // GUIStyle.none gives the full-row button no visible background, so the icon and title
        // stay visible.
        button.SetStyle(GUIStyle.none);
        button.SetData(socialUser);
        button.OnClick += OnClicked;

        // Icon
        icon = new Image("Icon", "GuiFinal/Social/friendicon");
        icon.SetWidth(50.0f);
        icon.SetHeight(50.0f);
        icon.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        
        socialUser.GetProfilePicture((profilePicture) =>
        {
            // Pictures 8 pixels or smaller on either side are skipped and the default friend icon
            // remains.
            if (profilePicture != null && profilePicture.width > 8 && profilePicture.height > 8)
                icon.SetImage(profilePicture);
        });
        
        // Examples: First "Ann" with Last "Lee" gives "Ann Lee"; only Last gives "Lee"; both empty
        // falls back to UserName, then to Id.
        string userName = socialUser.FirstName;
        
        if (string.IsNullOrEmpty(userName))
            userName = socialUser.LastName;
        else
            userName = userName + (string.IsNullOrEmpty(socialUser.LastName) ? string.Empty  : " " + socialUser.LastName);
        
        if (string.IsNullOrEmpty(userName))
            userName = socialUser.UserName;
        
        if (string.IsNullOrEmpty(userName))
            userName = socialUser.Id;

        // Title
        Label title = new Label("Title", userName);
        title.SetAllAnchors(true);
        title.SetLeftOffset(50.0f);
        title.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:OptionsTitle"));

        group.Add(icon);
        group.Add(title);
        group.Add(button);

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
            // With a 20-pixel scroll style the row loses 22 pixels of parent width when expanded
            // and 32 when not.
            if (expand)
                SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f);
            else
                SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f - 10.0f);
        }
    }
}
