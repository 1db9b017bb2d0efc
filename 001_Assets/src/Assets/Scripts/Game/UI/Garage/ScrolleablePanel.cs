using System.Collections.Generic;
using UnityEngine;
using RenreTo;
using RenreTo.GUI;
using RenreTo.Gestures;

/// <summary>
/// Garage scroll view that scrolls by dragging. After the finger lifts, it keeps sliding
/// horizontally for a moment.
/// </summary>
public class ScrolleablePanel : ScrollView
{
    /// <summary>
    /// Loaded once and shared by every panel instance.
    /// </summary>
    private static GUISkin SCROLL_SKIN = (GUISkin) Resources.Load("GUI/Skin/default", typeof(GUISkin));
    private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUI/Skin/default:GarageScroll");
    private LinearInterpolator dampInterpolatorX;
    /// <summary>
    /// The last horizontal drag step. It sets the starting speed of the slide after release.
    /// </summary>
    private Vector2 delta = Vector2.zero; 
	
	/// <summary>
	/// Initializes a new instance of the <see cref="ScrolleablePanel"/> class.
	/// </summary>
	/// <param name="name">name</param>
	public ScrolleablePanel(string name)
		: this(name, new Rect(0.0F, 0.0F, 0.0F, 0.0F), false, false)
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="ScrolleablePanel"/> class.
	/// </summary>
	/// <param name="name">name</param>
	/// <param name="alwayShowHorizontal">alway show horizontal</param>
	/// <param name="alwayShowVertical">alway show vertical</param>
	public ScrolleablePanel(string name, bool alwayShowHorizontal, bool alwayShowVertical)
		: this(name, new Rect(0.0F, 0.0F, 0.0F, 0.0F), alwayShowHorizontal, alwayShowVertical)
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="ScrolleablePanel"/> class.
	/// </summary>
	/// <param name="name">name</param>
	/// <param name="viewRect">view rect</param>
	public ScrolleablePanel(string name, Rect viewRect)
		: this(name, viewRect, false, false)
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="ScrolleablePanel"/> class.
	/// </summary>
	/// <param name="name">name</param>
	/// <param name="viewRect">view rect</param>
	/// <param name="alwayShowHorizontal">alway show horizontal</param>
	/// <param name="alwayShowVertical">alway show vertical</param>
	public ScrolleablePanel(string name, Rect viewRect, bool alwayShowHorizontal, bool alwayShowVertical) 
		: base(name, viewRect, alwayShowHorizontal, alwayShowVertical)
	{
        this.SetSkin(ScrolleablePanel.SCROLL_SKIN);
        this.SetVerticalScrollStyle(ScrolleablePanel.SCROLL_STYLE);
        this.SetHorizontalScrollStyle(ScrolleablePanel.SCROLL_STYLE);
        
		// mandatorio para habilitar el scroll
		this.adjustViewRectAutomatically = true;
		// adjuntar los listeners de gestos del widget
		this.OnDrag += OnDragMethod;
		// The panel's own touches reset and start the slide in the same way its children's touches
		// do.
		this.OnTouchBegan += OnTouchBeganMethod;
		this.OnTouchEnded += OnTouchEndedMethod;
	}

    /// <summary>
    /// Adds the widget if not added already
    /// </summary>
    /// <param name="widget">widget</param>
    public override void Add(Widget widget)
    {
        // Skipping duplicates keeps the handlers from being attached twice to one child.
        if (Contains(widget))
        {
            return;
        }
        // Children forward their touches, so a drag that starts over a child still scrolls the
        // panel.
        widget.OnTap += OnTapMethod;
        widget.OnTouchBegan += OnTouchBeganMethod;
        widget.OnTouchEnded += OnTouchEndedMethod;
        widget.OnDrag += OnDragMethod;
        base.Add(widget);
        Invalidate();
    }

    /// <summary>
    /// Removes the widget
    /// </summary>
    /// <param name="widget">widget</param>
	public override bool Remove(Widget widget)
	{
        if (Contains(widget))
        {
            widget.OnTouchBegan -= OnTouchBeganMethod;
            widget.OnTouchEnded -= OnTouchEndedMethod;
            widget.OnDrag -= OnDragMethod;
            Invalidate();
            return base.Remove(widget);
        }

        return false;
	}

    private void OnTapMethod(TapEvent e)
    {
        // A tap stops any slide in progress.
        this.dampInterpolatorX = null;
    }

    private void OnDragMethod (DragEvent e)
    {
        this.delta.x = e.Touch.DeltaPosition.x;
		// Content follows the finger, so the scroll position moves against the touch delta.
		this.scrollPosition -= e.Touch.DeltaPosition;
	}

    private void OnTouchBeganMethod(TouchBeganEvent e)
    {
        // A new touch clears the old delta, so a tap without a drag starts no slide.
        this.delta = Vector2.zero;
    }

    private void OnTouchEndedMethod(TouchEndedEvent e)
    {
        if (Mathf.Abs(delta.x) > 0)
        {
            // The interpolation length is |delta| × 0.025, clamped to 0.5–1.5. A delta of 40 gives
            // 1.0; a delta of 10 gives 0.25, which is raised to 0.5.
            this.dampInterpolatorX = new LinearInterpolator(this.delta.x, 0, Mathf.Clamp(Mathf.Abs(this.delta.x*0.025f), 0.5f, 1.5f));
        }
    }

    protected override void DrawWidget()
    {
        if (this.dampInterpolatorX != null)
        {
            if (this.dampInterpolatorX.HasFinished())
            {
                this.dampInterpolatorX = null;
            }
            else
            {
                // Each draw moves the content by the decaying value, which runs from the last
                // delta down to zero.
                this.scrollPosition.x -= this.dampInterpolatorX.Interpolate();
            }
        }
        base.DrawWidget();
    }
}
