/*
 * Base for the rows of List: a Group with a title, a selected flag and a bottom gap given by
 * CellSpacing. Its widget name comes from a static counter, so every instance gets a distinct
 * name, which List relies on for lookups by name, while the constructor argument only becomes the
 * title. Changing Selected calls the virtual SelectionChange, and OnClicked also raises the
 * internal toggle event that List listens to.
 */
using UnityEngine;
using RenreTo.GUI;
using RenreTo.Gestures;

public class ListItem : Group
{
    protected ItemSelectedHandler ToggleSelectedHandlerInvoker;

    protected bool selected = false;
    protected int cellSpacing = 2; //Usado para gerar uma separação visual entre os itens da lista
    private string title = string.Empty;

    /// <summary>
    /// Each constructor uses the current count as the widget name and then increments it, so the
    /// first item is named 0, the next 1, and so on.
    /// </summary>
    private static int instanceCounter = 0;

    public ListItem(string name) : base (instanceCounter.ToString())
    {
        title = name;

        Initialize();

        // Initialize runs before this increment, and an override of it runs before a subclass
        // constructor body.
        instanceCounter ++;
    }

    internal event ItemSelectedHandler OnToggleSelected
    {
	    add { this.ToggleSelectedHandlerInvoker += value; }
	    remove { this.ToggleSelectedHandlerInvoker -= value; }
    }

    public string Title
    {
        get { return title; }
        set { SetTitle(value); }
    }

    public int CellSpacing
    {
	    get { return cellSpacing; }
	    set { cellSpacing = value; }
    }

    /// <summary>
    /// SelectionChange runs only when the value actually changes, and the setter never raises the
    /// toggle event.
    /// </summary>
    public bool Selected
    {
        get
        {
            return this.selected;
        }
        set
        {
            if (this.selected != value)
            {
                this.selected = value;
                this.SelectionChange(this.selected);
            }
        }
    }

    protected virtual void Initialize()
    {
        this.SetAllAnchors(true);
        // The default row is 50 high plus the spacing, so 52 with the default spacing of 2.
        this.SetHeight(50 + this.CellSpacing);
        this.SetStretchMode(StretchMode.Vertical);
    }

    protected virtual void SetTitle(string title)
    {
        this.title = title;
    }

    /// <summary>
    /// The last item gets no trailing spacing; the others get height plus CellSpacing.
    /// </summary>
    protected virtual void SetItemHeight(float height, bool isLast)
    {
        if (isLast)
        {
            SetHeight(height);
        }
        else
        {
            SetHeight(height + this.CellSpacing);
        }
    }

    /// <summary>
    /// Empty here; subclasses override it to show the selection.
    /// </summary>
    protected virtual void SelectionChange(bool selected)
    {

    }

    /// <summary>
    /// Selects the item and then tells listeners such as List, which deselects whatever it held
    /// before.
    /// </summary>
    protected void OnClicked(Widget w)
    {
        this.Selected = true;
        this.ToggleSelectedHandlerInvoker(this);
    }
}
