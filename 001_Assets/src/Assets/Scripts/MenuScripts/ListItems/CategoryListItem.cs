/*
 * A selectable category row for a scrolling list: one fixed 150 × 44 button labeled with the
 * lowercased name, whose style switches to a pressed look while the row is selected.
 */
using System;
using RenreTo.GUI;
using RenreTo.Gestures;
using UnityEngine;

public class CategoryListItem : ListItem
{
    private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUIFinal/Skin:Scroll");

    private Button categoryButton;

    public CategoryListItem(string name) : base(name)
    {
        categoryButton = new Button("Category_" + GetHashCode(), name.ToLower());

        categoryButton.SetStretchMode(StretchMode.WidthAndHeight);
        categoryButton.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:PaintShopVinylCategoryLabel"));
        categoryButton.SetWidth(150);
        categoryButton.SetHeight(44);

        categoryButton.OnClick += OnClicked;

        Add(categoryButton);

        SetStretchMode(StretchMode.WidthAndHeight);
    }

    /// <summary>
    /// Picks the pressed or normal style from the base class's selected field.
    /// </summary>
    protected override void SelectionChange(bool selected)
    {
        if (this.selected)
        {
            categoryButton.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:PaintShopVinylCategoryLabelPress"));
        }
        else
        {
            categoryButton.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:PaintShopVinylCategoryLabel"));
        }
    }

    /// <summary>
    /// After attaching, leaves room for the scrollbar: the width becomes the parent's width minus
    /// 1.1 × the scrollbar's fixed width.
    /// </summary>
    public override void SetParent(Widget widget)
    {

        base.SetParent(widget);

        if (widget != null)
        {
            SetWidth(parent.GetWidth().Value - (SCROLL_STYLE.fixedWidth * 1.1f));
        }

    }
}
