/*
 * Builds one 80-pixel-high row for an achievements list. The row is a group holding a tinted strip
 * behind a fixed icon, a title styled by completion, and a description, with the text inset 50
 * pixels past the icon. Once the row is attached, SetParent sizes it from the parent width minus
 * room for the scroll bar.
 */
using UnityEngine;
using RenreTo.GUI;
using Fusion.Social;

public class AchievementsListItem : ListItem
{
    private Image icon;
    private bool expand;

    /// <summary>
    /// nameNumber is zero-based: the group name uses nameNumber + 1, so item 0 gets a group named
    /// name + "Group1".
    /// </summary>
    public AchievementsListItem(string name, int nameNumber, AchievementDescription achievementDescription, bool isCompleted, bool expand, bool isLast)
        : base(name)
    {
        this.expand = expand;

        // Header
        Group group = new Group(name + "Group" + (nameNumber + 1).ToString());
        group.SetAnchors(new Widget.Anchors(true, true, false, true));
        group.SetHeight(80.0f);
        group.SetStretchMode(Widget.StretchMode.HORIZONTAL);

        // Icon background
        Label iconBackground = new Label("IconBackground");
        iconBackground.SetWidth(50.0f);
        iconBackground.SetHeight(80.0f);
        iconBackground.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        iconBackground.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:Pinkgum"));

        // Icon
        icon = new Image("Icon", "GuiFinal/Social/achievementicon");
        icon.SetTopOffset(15.0f);
        icon.SetWidth(50.0f);
        icon.SetHeight(50.0f);
        icon.SetStretchMode(Widget.StretchMode.HORIZONTAL);

        // Title
        Label title = new Label("Title", achievementDescription.Title);
        title.SetAllAnchors(true);
        title.SetLeftOffset(50.0f);
        title.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        // Completed achievements only change the title style; the description below shows
        // UnachievedDescription whatever isCompleted is.
        if (isCompleted)
            title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:AchievementsTitleCompleted"));
        else
            title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:AchievementsTitle"));

        // Description
        Label description = new Label("Description", achievementDescription.UnachievedDescription);
        description.SetAllAnchors(true);
        description.SetLeftOffset(50.0f);
        description.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        description.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:AchievementsDescription"));

        group.Add(iconBackground);
        group.Add(icon);
        group.Add(title);
        group.Add(description);

        Add(group);

        this.CellSpacing = 9;
        // Same 80-pixel height as the group, so the row matches its contents.
        SetItemHeight(80.0f, isLast);

        this.SetStretchMode(Widget.StretchMode.HORIZONTAL);
    }

    /// <summary>
    /// Only fixedWidth is read from this style, to reserve room for the list's scroll bar.
    /// </summary>
    private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUIFinal/Skin:Scroll");

    protected override void SelectionChange(bool selected)
    {
    }

    public override void SetParent(Widget widget)
    {
        base.SetParent(widget);
        // parent is set by base.SetParent, so the width is only recomputed when a real parent is
        // given; passing null leaves the current width alone.
        if (widget != null)
        {
            // Example: with a 300-pixel parent and a 20-pixel scroll style, an expanded row is 300
            // - 22 = 278 pixels wide and a collapsed one 268.
            if (expand)
                SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f);
            else
                SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f - 10.0f);
        }
    }
}
