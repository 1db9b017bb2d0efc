/*
 * Builds a 50-pixel menu row for a social feature. The row has a caller-supplied icon, a title and
 * a transparent full-row button wired to the base OnClicked. The title falls back to "Leaderboard"
 * when text is null or empty. The shorter constructor passes nameNumber 0.
 */
using RenreTo.GUI;
using UnityEngine;

public class SocialFeatureListItem : ListItem
{
    public SocialFeatureListItem(string name, string iconPath, string text, bool expand, bool isLast)
        : this(name, 0, iconPath, text, expand, isLast)
    {
    }

    public SocialFeatureListItem(string name, int nameNumber, string iconPath, string text, bool expand, bool isLast)
        : base(name)
    {
        // Header
        Group group = new Group(name + "Group" + (nameNumber == 0 ? string.Empty : nameNumber.ToString()));
        
        // expand only sets this fixed inner width, 288 versus 263 pixels; it is not kept for
        // SetParent.
        if (expand)
            group.SetWidth(288.0f);
        else
            group.SetWidth(263.0f);
        
        group.SetHeight(50.0f);
        group.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        
        Button button = new Button("Button");
        button.SetAllAnchors(true);
        button.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        button.SetStyle(GUIStyle.none);
        button.OnClick += OnClicked;

        // Icon
        Image icon = new Image("Icon", iconPath);
        icon.SetWidth(50.0f);
        icon.SetHeight(50.0f);
        icon.SetStretchMode(Widget.StretchMode.HORIZONTAL);

        // Title
        Label title = new Label("Title", string.IsNullOrEmpty(text) ? "Leaderboard" : text);
        title.SetAllAnchors(true);
        title.SetLeftOffset(50.0f);
        title.SetStretchMode(Widget.StretchMode.HORIZONTAL);
        title.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:Feature"));

        group.Add(icon);
        group.Add(title);
        group.Add(button);

        Add(group);

        this.CellSpacing = 9;
        SetItemHeight(50.0f, isLast);

        this.SetStretchMode(Widget.StretchMode.HORIZONTAL);
    }

    private static float SCALE_FACTOR_Y = (float)GUIManager.RelativeHeight / (float)GUIManager.GetScreenHeight();
    private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUIFinal/Skin:Scroll");
    
    protected override void SelectionChange(bool selected)
    {
    }

    /// <summary>
    /// The row width drops by the scroll style width plus ten percent in both cases; there is no
    /// extra 10-pixel cut for collapsed rows here.
    /// </summary>
    public override void SetParent(Widget widget)
    {
        base.SetParent(widget);
        if (widget != null)
            SetWidth(parent.GetWidth().Value - SCROLL_STYLE.fixedWidth * 1.1f);
    }
}
