using System;
using System.Collections.Generic;
using UnityEngine;
using RenreTo;
using RenreTo.Gestures;

namespace RenreTo.GUI {
  public class Widget {

    public enum MeasureUnit { Pixels, Percentage, PIXEL = Pixels, PIXELS = Pixels, Value = Pixels };           //!< The measurement unit of the widget coordinate system.

    public enum StretchMode { Individual, Horizontal, Vertical,     //!< Widget's mode of stretching.
      BOTH = Individual, ALL = Individual, WidthAndHeight = Individual, ALWAYS = Individual, StretchBounds = Individual, RightDown = Individual, HORIZONTAL = Horizontal, SideOffsets = Horizontal, WRAP_CONTENT = Vertical };

    public class Anchors {
      private bool top;                             //!< Flag that indicates if widget is anchored to the top.
      private bool left;                            //!< Flag that indicates if widget is anchored to the left.
      private bool bottom;                          //!< Flag that indicates if widget is anchored to the bottom.
      private bool right;                           //!< Flag that indicates if widget is anchored to the right.
      private bool absolute;                        //!< Flag that indicates if anchors should be not affected by the screen factor, but just the GUI container.

      public Anchors () : this (false, false, false, false) { }

      /// <summary>Constructor of the Anchors class.</summary>
      /// <param name="top">true if the widget is anchored to the top, false otherwise.</param>
      /// <param name="left">true if the widget is anchored to the left, false otherwise.</param>
      /// <param name="bottom">true if the widget is anchored to the bottom, false otherwise.</param>
      /// <param name="right">true if the widget is anchored to the right, false otherwise.</param>
      public Anchors (bool top, bool left, bool bottom, bool right) {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
      }

      public bool Top {
        get { return top; }
        set { top = value; }
      }

      public bool Left {
        get { return left; }
        set { left = value; }
      }

      public bool Bottom {
        get { return bottom; }
        set { bottom = value; }
      }

      public bool Right {
        get { return right; }
        set { right = value; }
      }

      public bool Absolute {
        get { return absolute; }
        set { absolute = value; }
      }

      public override string ToString () {
        return "Anchors{" + top + "," + left + "," + bottom + "," + right + "}";
      }
    }


    public class Offsets {
      private Measure top;                          //!< The widget offset from its top edge to the top of its container.
      private Measure left;                         //!< The widget offset from its left edge to the left of its container.
      private Measure bottom;                       //!< The widget offset from its bottom edge to the bottom of its container.
      private Measure right;                        //!< The widget offset from its right edge to the right of its container.

      public Offsets () : this ("0", "0", "0", "0") { }
        
      /// <summary>Constructor of the Offsets class with default Measure parameters.</summary>
      /// <param name="top">
      /// The Measure that represents the widget offset from its top edge to the top of its container.
      /// </param>
      /// <param name="left">
      /// The Measure that represents the widget offsets from its left edge to the left of its container.
      /// </param>
      /// <param name="bottom">
      /// The Measure that represents the widget offsets from its bottom edge to the bottom of its container.
      /// </param>
      /// <param name="right">
      /// The Measure that represents the widget offsets from its right edge to the right of its container.
      /// </param>
      public Offsets (Measure top, Measure left, Measure bottom, Measure right) {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
      }

      /// <summary>Constructor of the Offsets class with default Pixel measurement.</summary>
      /// <param name="top">The offset from its top edge to the top of its container in Pixels.</param>
      /// <param name="left">The offset from its left edge to the left of its container in Pixels.</param>
      /// <param name="bottom">The offset from its bottom edge to the bottom of its container in Pixels.</param>
      /// <param name="right">The offset from its right edge to the right of its container in Pixels.</param>
      public Offsets (float top, float left, float bottom, float right) : this (top, left, bottom, right, false) { }

      public Offsets (float top, float left, float bottom, float right, bool absolute) {
        this.top = new Measure (top, MeasureUnit.Pixels, absolute);
        this.left = new Measure (left, MeasureUnit.Pixels, absolute);
        this.bottom = new Measure (bottom, MeasureUnit.Pixels, absolute);
        this.right = new Measure (right, MeasureUnit.Pixels, absolute);
      }

      /// <summary>Constructor of the Offsets class with text based offsets parameters.</summary>
      /// <param name="top">The offset from its top edge to the top of its container in Pixels or percentage.</param>
      /// <param name="left">The offset from its left edge to the left of its container in Pixels or percentage.</param>
      /// <param name="bottom">The offset from its bottom edge to the bottom of its container in Pixels or percentage.</param>
      /// <param name="right">The width offset from its right edge to the right of its container in Pixels or percentage.</param>
      public Offsets (string top, string left, string bottom, string right) {
        this.top = Measure.Parse (top);
        this.left = Measure.Parse (left);
        this.bottom = Measure.Parse (bottom);
        this.right = Measure.Parse (right);
      }

      /// <summary>Copy constructor of the Offsets class.</summary>
      /// <param name="offsets">The offsets container to be copied.</param>
      public Offsets (Offsets offsets) {
        top = new Measure (offsets.Top.Value, offsets.Top.Unit, offsets.Top.Absolute);
        left = new Measure (offsets.Left.Value, offsets.Left.Unit, offsets.Left.Absolute);
        right = new Measure (offsets.Right.Value, offsets.Right.Unit, offsets.Right.Absolute);
        bottom = new Measure (offsets.Bottom.Value, offsets.Bottom.Unit, offsets.Bottom.Absolute);
      }

      /// <summary>Gets or sets the top Measure of this Offsets container.</summary>
      /// <value>The top Measure.</value>
      public Measure Top { get { return top; } set { top = value; } }
      
      /// <summary>Gets or sets the left Measure of this Offsets container.</summary>
      /// <value>The left Measure.</value>
      public Measure Left { get { return left; } set { left = value; } }
      
      /// <summary>Gets or sets the bottom Measure of this Offsets container.</summary>
      /// <value>The bottom Measure.</value>
      public Measure Bottom { get { return bottom; } set { bottom = value; } }
      
      /// <summary>Gets or sets the right Measure of this Offsets container.</summary>
      /// <value>The right Measure.</value>
      public Measure Right { get { return right; } set { right = value; } }

      public void SetAllMeasuresAbsolute (bool absolute) {
        top.Absolute = absolute;
        left.Absolute = absolute;
        bottom.Absolute = absolute;
        right.Absolute = absolute;
      }

      /// <summary>Retrieves a String representation of this Offset</summary>
      /// <returns>A String representation of this Offset</returns>
      public override string ToString () {
        return "Offsets{" + top.ToString () + "," + left.ToString () + "," + bottom.ToString () + "," + right.ToString () + "}";
      }
    }

    public class Measure {
      public enum MeasureFactor { Horizontal, Vertical };

      private MeasureUnit unit;                             //!< The measurement unit of this Measure, can be Pixels or Percentage.
      private float val;                                    //!< The measurement value of this Measure.
      private bool absolute;                                //!< Flag that indicates if this Measure is absolute to the GUI container and not affected by the screen factor.

      /// <summary>Constructor of the Measure class.</summary>
      /// <param name="val">The measurement value.</param>
      /// <param name="type">The measurement unit, can be Pixels or Percentage.</param>
      public Measure (float val, MeasureUnit type) : this (val, type, false) { }

      public Measure (float val) : this (val, MeasureUnit.Pixels) { }

      /// <summary>Constructor of the Measure class.</summary>
      /// <param name="val">The measurement value.</param>
      /// <param name="type">The measurement unit, can be Pixels or Percentage.</param>
      /// <param name="absolute">
      /// The flag that indicates if this Measure is absolute to the GUI container and not affected by the screen factor.
      /// </param>
      public Measure (float val, MeasureUnit type, bool absolute) {
        this.val = val;
        unit = type;
        this.absolute = absolute;
      }

      /// <summary>Copy constructor of the Measure class.</summary>
      /// <param name="m">The Measure object to be copied.</param>
      public Measure (Measure m) {
        unit = m.unit;
        val = m.val;
      }

      /// <summary>Parses a Measure in a String format.</summary>
      /// <param name="str">The String to be parsed.</param>
      /// <returns>A Measure object.</returns>
      public static Measure Parse (string str) {
        Measure m = new Measure (0f, Widget.MeasureUnit.Pixels);    // Default : value = 0, unit = Pixels

        if (string.IsNullOrEmpty (str))
          return m;

        if (str.StartsWith ("$")) {
          m.absolute = true;
          str = str.Substring (1);
        }

        // Set the measurement value (percentage / pixel)
        m.unit = str.Contains ("%") ? Widget.MeasureUnit.Percentage : Widget.MeasureUnit.Pixels;
        // Get the exact value, format : N px | N%
        m.val = float.Parse (str.ToLower ().Replace ("%", string.Empty).Replace ("px", string.Empty));

        return m;
      }

      /// <summary>Gets or sets the measurement unit of this Measure.</summary>
      /// <value>Unit of this Measure.</value>
      public MeasureUnit Unit { get { return unit; } set { unit = value; } }

      /// <summary>Gets or sets the value of this Measure.</summary>
      /// <value>value of this Measure.</value>
      public float Value { get { return val; } set { val = value; } }

      /// <summary>Returns the absolute value of this Measure in term of pixels.</summary>
      /// <param name="relativeTo">The value in pixels to evaluate the percentage in case of the unit being percentage</param>
      /// <param name="measureFactor">The factor applied to the measure according to the screen dimensions.</param>
      /// <returns>The evaluated value of this Measure in Pixels.</returns>
      public float Evaluate (float relativeTo, MeasureFactor measureFactor) {
        float ratio = 1;
        if (!absolute && GUIManager.RelativeWidth > 0 && GUIManager.RelativeHeight > 0) {

          float w = GUIManager.GetScreenWidth();
          float h = GUIManager.GetScreenHeight();

          // relative horizontal measure
          if (measureFactor == MeasureFactor.Horizontal) {
            ratio = w / GUIManager.RelativeWidth;
          }
          // relative vertical measure
          if(measureFactor == MeasureFactor.Vertical) {
            ratio = h / GUIManager.RelativeHeight;
          }
        }

        return (unit == Widget.MeasureUnit.Pixels ? val * ratio : val * relativeTo / 100);
      }

      public float Evaluate (float relativeTo, MeasureFactor measureFactor, StretchMode stretchMode) {
        float ratio = 1;

        if (!Absolute && GUIManager.RelativeWidth > 0 && GUIManager.RelativeHeight > 0) {

          float w = GUIManager.GetScreenWidth();
          float h = GUIManager.GetScreenHeight();

          // relative horizontal measure
          if (measureFactor == MeasureFactor.Horizontal) {
            if (stretchMode == StretchMode.Vertical) {
              ratio = h / GUIManager.RelativeHeight;
            }
            else {
              ratio = w / GUIManager.RelativeWidth;
            }
          }
          // relative vertical measure
          else if (measureFactor == MeasureFactor.Vertical) {
            if (stretchMode == StretchMode.Horizontal) {
              ratio = w / GUIManager.RelativeWidth;
            }
            else {
              ratio = h / GUIManager.RelativeHeight;
            }
          }
        }

        return (unit == Widget.MeasureUnit.Pixels ? val * ratio : val * relativeTo / 100);
      }

      /// <summary>Converts this Measure.</summary>
      /// <param name="unit">The target MeasureUnit to convert to.</param>
      /// <param name="relativeTo">The value in pixels to evaluate the percentage in case of the unit being percentage</param>
      public void Convert (MeasureUnit unit, float relativeTo) {
        // No conversion needed
        if (this.unit == unit)
          return;

        // From pixel to percentage
        if (this.unit == MeasureUnit.Pixels)
          val = val * 100 / relativeTo;
        // From percentage to pixel
        else
          val = val * relativeTo / 100;

        this.unit = unit;
      }

      public bool Absolute {
        get { return absolute; }
        set { absolute = value; }
      }

      /// <summary>Retrieves a String representation of this Measure</summary>
      /// <returns>A String representation of this Measure</returns>
      public override string ToString () {
        return string.Format ("{0} {1}", val, unit);
      }
    }

    private static int nextId;                      //!< Static variable that serves as the id counter for new widget creation.
    private static bool detachedMode = false;       //!< Indicates if the GUIManager should have any effect on the Widget behaviour.

    protected static Widget dragWidget = null;     //!< The widget that is being dragged either with a drag or multi-drag gesture.

    // Events & Delegates
    private EnabledHandler EnabledHandlerInvoker;                          //!< Raises the Enabled event.
    /// <summary>Event raised when the enabled status is changed.</summary>
    public event EnabledHandler OnEnabled {
      add {
        EnabledHandlerInvoker += value;
      }
      remove {
        EnabledHandlerInvoker -= value;
      }
    }

    private TouchBeganHandler TouchBeganHandlerInvoker;                          //!< Raises the TouchBegan event.
    /// <summary>Event raised when the TouchBegan gesture is issued.</summary>
    public event TouchBeganHandler OnTouchBegan {
      add {
        TouchBeganHandlerInvoker += value;
      }
      remove {
        TouchBeganHandlerInvoker -= value;
      }
    }

    private TouchEndedHandler TouchEndedHandlerInvoker;                          //!< Raises the TouchEnded event.
    /// <summary>Event raised when the TouchEnded gesture is issued.</summary>
    public event TouchEndedHandler OnTouchEnded {
      add {
        TouchEndedHandlerInvoker += value;
      }
      remove {
        TouchEndedHandlerInvoker -= value;
      }
    }

    private TapHandler TapHandlerInvoker;                          //!< Raises the Tap event.
    /// <summary>Event raised when the Tap gesture is issued.</summary>
    public event TapHandler OnTap {
      add {
        TapHandlerInvoker += value;
      }
      remove {
        TapHandlerInvoker -= value;
      }
    }

    private DragHandler DragHandlerInvoker;                              //!< Raises the Drag event.
    /// <summary>Event raised when the Drag gesture is issued.</summary>
    public event DragHandler OnDrag {
      add {
        DragHandlerInvoker += value;
      }
      remove {
        DragHandlerInvoker -= value;
      }
    }

    private MultiDragHandler MultiDragHandlerInvoker;                    //!< Raises the MultiDrag event.
    /// <summary>Event raised when the MultiDrag gesture is issued.</summary>
    public event MultiDragHandler OnMultiDrag {
      add {
        MultiDragHandlerInvoker += value;
      }
      remove {
        MultiDragHandlerInvoker -= value;
      }
    }

    private PinchHandler PinchHandlerInvoker;                              //!< Raises the Pinch event.
    /// <summary>Event raised when the Pinch gesture is issued.</summary>
    public event PinchHandler OnPinch {
      add {
        PinchHandlerInvoker += value;
      }
      remove {
        PinchHandlerInvoker -= value;
      }
    }

    private RotateHandler RotateHandlerInvoker;                          //!< Raises the Rotate event.
    /// <summary>Event raised when the Rotate gesture is issued.</summary>
    public event RotateHandler OnRotate {
      add {
        RotateHandlerInvoker += value;
      }
      remove {
        RotateHandlerInvoker -= value;
      }
    }

    private PatternHandler PatternHandlerInvoker;                        //!< Raises the Pattern event.
    /// <summary>Event raised when the Pattern gesture is issued.</summary>
    public event PatternHandler OnPattern {
      add {
        PatternHandlerInvoker += value;
      }
      remove {
        PatternHandlerInvoker -= value;
      }
    }

    private MouseEnterHandler MouseEnterHandlerInvoker;                  //!< Raises the MouseEnter event.
    /// <summary>Event raised when the MouseEnter is issued.</summary>
    public event MouseEnterHandler OnMouseEnter {
      add {
        MouseEnterHandlerInvoker += value;
      }
      remove {
        MouseEnterHandlerInvoker -= value;
      }
    }

    private MouseExitHandler MouseExitHandlerInvoker;                    //!< Raises the MouseExit event.
    /// <summary>Event raised when the MouseExit is issued.</summary>
    public event MouseExitHandler OnMouseExit {
      add {
        MouseExitHandlerInvoker += value;
      }
      remove {
        MouseExitHandlerInvoker -= value;
      }
    }

    /// <summary>Gets or sets whether new widgets are created without attaching them to the GUIManager.</summary>
    public static bool DetachedMode {
      get { return detachedMode; }
      set { detachedMode = value; }
    }

    protected GUIStyle style;                       //!< The Style of the Widget.
    protected Visibility visibility;                //!< The Visibility of the Widget.
    protected Widget parent;                        //!< The Parent of the Widget.
    protected WidgetAnimation animation;            //!< Animation that should be executed.
    protected Action animationCallback;             //!< Callback method to be executed when animation ends.
    protected Widget.Anchors anchors;               //!< The Anchors of the Widget.
    protected Widget.Offsets offsets;               //!< The Offset of the Widget.
    protected Widget.Measure width,                 //!< The Width of the Widget.
    height;                //!< The Height of the Widget.
    protected Widget.StretchMode stretchMode;       //!< The StreachMode of the Widget.

    protected Color color;                          //!< The Color of the Widget.
    protected object data;                          //!< The associated object.
    protected string name;                          //!< The name of the Widget.

    protected float rotation;                       //!< The rotation in counter clockwise.
    protected float scale;                          //!< The scale with respect to center (0 = Vector2.zero, 1 = original size).
    protected int depth;                            //!< The depth used by the GUI system.
    
    protected bool enabled;                         //!< Defines if the Widget would accept user input or not.

    private Rect rect;                              //!< The rect of this Widget, it is relative to its parent widget (parent's TopLeft position is the origin (0,0))
    private Vector3 _position;                      //!< The position of the Widget. (only the center is used, but a Vector3 is used due to possible matrix transformations)
    private Vector2 _size;                          //!< The size of the Widget. (Using width * height)

    private int id;                                 //!< The id of this Widget.
    private bool attached;                          //!< If true the Widget is being managed by the GUIManager.
    private bool invalidationLocked;                //!< Indicates if the parent is invalidating the widgets to prevent a call to the GUIManager when adding multiple widgets.


    /// <summary>Construct a Widget object with default values.</summary>
    /// <param name="name">The name of this Widget.</param>
    public Widget (string name) : this (name, Vector2.zero, Alignment.MiddleCenter, Vector3.zero) { }

    /// <summary>Construct a Widget object with default size</summary>
    /// <param name="name">The name of this Widget.</param>
    /// <param name="offset">The offsets of this Widget.</param>
    public Widget (string name, Vector2 offset) : this (name, offset, Alignment.MiddleCenter, Vector3.zero) { }

    /// <summary>Construct a Widget object with default size</summary>
    /// <param name="name">The name of this Widget.</param>
    /// <param name="offset">The offsets of this Widget.</param>
    /// <param name="align">The alignment of this Widget.</param>
    public Widget (string name, Vector2 offset, Alignment align) : this (name, offset, align, Vector3.zero) { }

    /// <summary>Construct a Widget object with default offset</summary>
    /// <param name="name">The name of this Widget.</param>
    /// <param name="align">The alignment of this Widget.</param>
    /// <param name="size">The size of this Widget.</param>
    public Widget (string name, Alignment align, Vector2 size) : this (name, Vector2.zero, align, size) { }

    /// <summary>Construct a Widget object with the given values.</summary>
    /// <param name="name">The name of this Widget.</param>
    /// <param name="offset">The offsets of this Widget.</param>
    /// <param name="align">The alignment of this Widget.</param>
    /// <param name="size">The size of this Widget.</param>
    public Widget (string name, Vector2 offset, Alignment align, Vector2 size) : this (name, offset, align, new Measure (size.x, MeasureUnit.Pixels), new Measure (size.y, MeasureUnit.Pixels)) { }

    /// <summary>Construct a Widget object with the given values.</summary>
    /// <param name="name">The name of this Widget.</param>
    /// <param name="offset">The offsets of this Widget.</param>
    /// <param name="align">The alignment of this Widget.</param>
    /// <param name="width">The width of this Widget.</param>
    /// <param name="height">The height of this Widget.</param>
    public Widget (string name, Vector2 offset, Alignment align, Measure width, Measure height) {
      this.id = nextId++;
      this.name = string.IsNullOrEmpty (name) ? "Widget" + id : name.Trim ();
      this.anchors = new Anchors ();
      this.offsets = new Offsets (offset.y, offset.x, 0, 0);
      this.enabled = true;
      this.depth = -1;
      this.width = width;
      this.height = height;
      this.rect = new Rect (0f, 0f, 0, 0);
      this.stretchMode = StretchMode.Individual;

      SetRotation (0);
      SetScale (1f);

      style = null;
      visibility = Visibility.Visible;
      color = Color.white;
      attached = false;
      invalidationLocked = false;
      Invalidate ();

      if (!detachedMode) {
        GUIManager manager = GUIManager.SharedInstance;
        manager.Attach (this);
      }
    }

    public Anchors GetAnchors () {
      return anchors;
    }

    public virtual void SetAnchors (Anchors anchors) {
      this.anchors = anchors;
      Invalidate ();
    }

    public virtual void SetAllAnchors (bool b = true) {
      SetAnchors (new Anchors (b, b, b, b));
    }

    public virtual void SetTopAnchor (bool topAnchor) {
      anchors.Top = topAnchor;
      Invalidate ();
    }

    public virtual void SetLeftAnchor (bool leftAnchor) {
      anchors.Left = leftAnchor;
      Invalidate ();
    }

    public virtual void SetBottomAnchor (bool bottomAnchor) {
      anchors.Bottom = bottomAnchor;
      Invalidate ();
    }

    public virtual void SetRightAnchor (bool rightAnchor) {
      anchors.Right = rightAnchor;
      Invalidate ();
    }

    public Offsets GetOffsets () {
      return offsets;
    }

    /// <summary>Sets the offset of this Widget.</summary>
    /// <param name="offsets">The offsets instance.</param>
    public virtual void SetOffsets (Offsets offsets) {
      this.offsets = offsets;

      if ((anchors.Left && anchors.Right) || (anchors.Top && anchors.Bottom)) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    /// <summary>
    /// Sets all the offsets of this Widget.
    /// </summary>
    /// <param name="o">The String representation of the Measure.</param>
    public virtual void SetAllOffsets (string o) {
      SetOffsets (new Offsets (Measure.Parse (o), Measure.Parse (o), Measure.Parse (o), Measure.Parse (o)));

      if ((anchors.Left && anchors.Right) || (anchors.Top && anchors.Bottom)) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public virtual void SetAllOffsets (Measure o) {
      SetOffsets (new Offsets (new Measure (o), new Measure (o), new Measure (o), new Measure (o)));

      if ((anchors.Left && anchors.Right) || (anchors.Top && anchors.Bottom)) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public float GetTopOffset () {
      return offsets.Top.Evaluate (parent == null ? GUIManager.GetScreenHeight () : parent.GetHeightInPixels (), Measure.MeasureFactor.Vertical, stretchMode);
    }

    /// <summary>Sets the top offset of this Widget.</summary>
    /// <param name="topOffset">
    ///   The String describing the new top offset of this Widget.
    ///   Can be [Number][px|%].
    ///   e.g. "35px", "2.5%"
    /// </param>
    public virtual void SetTopOffset (string topOffset) {
      offsets.Top = Measure.Parse (topOffset);

      if (anchors.Top && anchors.Bottom) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    /// <summary>Sets the top offset of this Widget.</summary>
    /// <param name="topOffset">The instance of Measure describing the new top offset of this Widget.</param>
    public virtual void SetTopOffset (Measure topOffset) {
      this.offsets.Top = topOffset;

      if (anchors.Top && anchors.Bottom) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    /// <summary>Sets the top offset of this Widget in pixels.</summary>
    /// <param name="topOffset">The top offset of this Widget in pixels.</param>
    public virtual void SetTopOffset (float topOffset) {
      this.offsets.Top.Value = topOffset;
      offsets.Top.Unit = MeasureUnit.Pixels;

      if (anchors.Top && anchors.Bottom) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public float GetLeftOffset () {
      return offsets.Left.Evaluate (this.parent == null ? GUIManager.GetScreenWidth () : this.parent.GetWidthInPixels (), Measure.MeasureFactor.Horizontal, stretchMode);
    }

    /// <summary>Sets the left offset of this Widget.</summary>
    /// <param name="leftOffset">
    ///   The String describing the new left offset of this Widget.
    ///   Can be [Number][px|%].
    ///   e.g. "35px", "2.5%"
    /// </param>
    public virtual void SetLeftOffset (string leftOffset) {
      offsets.Left = Measure.Parse (leftOffset);

      if (anchors.Left && anchors.Right) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public virtual void SetLeftOffset (Measure leftOffset) {
      this.offsets.Left = leftOffset;

      if (anchors.Left && anchors.Right) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public virtual void SetLeftOffset (float leftOffset) {
      this.offsets.Left.Value = leftOffset;
      offsets.Left.Unit = MeasureUnit.Pixels;

      if (anchors.Left && anchors.Right) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public float GetBottomOffset () {
      return offsets.Bottom.Evaluate (this.parent == null ? GUIManager.GetScreenHeight () : this.parent.GetHeightInPixels (), Measure.MeasureFactor.Vertical, stretchMode);
    }

    public virtual void SetBottomOffset (string bottomOffset) {
      offsets.Bottom = Measure.Parse (bottomOffset);

      if (anchors.Top && anchors.Bottom) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public virtual void SetBottomOffset (Measure bottomOffset) {
      this.offsets.Bottom = bottomOffset;

      if (anchors.Top && anchors.Bottom) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public virtual void SetBottomOffset (float bottomOffset) {
      this.offsets.Bottom.Value = bottomOffset;
      offsets.Bottom.Unit = MeasureUnit.Pixels;

      if (anchors.Top && anchors.Bottom) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public float GetRightOffset () {
      return offsets.Right.Evaluate (this.parent == null ? GUIManager.GetScreenWidth () : this.parent.GetWidthInPixels (), Measure.MeasureFactor.Horizontal, stretchMode);
    }

    public virtual void SetRightOffset (string rightOffset) {
      offsets.Right = Measure.Parse (rightOffset);

      if (anchors.Left && anchors.Right) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public virtual void SetRightOffset (Measure rightOffset) {
      this.offsets.Right = rightOffset;

      if (anchors.Left && anchors.Right) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    public virtual void SetRightOffset (float rightOffset) {
      this.offsets.Right.Value = rightOffset;
      offsets.Right.Unit = MeasureUnit.Pixels;

      if (anchors.Left && anchors.Right) {
        Invalidate ();
      }
      else {
        InvalidatePosition ();
      }
    }

    /// <summary>Indicates if the widget is enabled or not.</summary>
    /// <returns>true if the widget is enabled, false otherwise.</returns>
    public bool IsEnabled () {
      return enabled;
    }

    /// <summary>Enables or disables the widget.</summary>
    /// <param name="enabled">Enables (true) or disables (false) the widget.</param>
    public void SetEnabled (bool enabled) {
      this.enabled = enabled;
      PerformEnabled ();
    }

    /// <summary>Retrieves the Measure of the width of the Widget.</summary>
    /// <returns>The Measure instance of the width.</returns>
    public Measure GetWidth () {
      return width;
    }

    /// <summary>Retrieves the width in Pixels of this Widget.</summary>
    /// <returns>The width in Pixels of this Widget.</returns>
    public float GetWidthInPixels () {
      return _size.x;
    }

    /// <summary>Sets the width of this Widget based on a Measure.</summary>
    /// <param name="measure">The instance of Measure representing the new width.</param>
    public virtual void SetWidth (Measure measure) {
      SetWidth (measure, false);
    }

    /// <summary>Sets the width of this Widget based on a Measure.</summary>
    /// <param name="measure">The instance of Measure representing the new width.</param>
    /// <param name="absolute">If true the Measure will be considered absolute to the container size.</param>
    public virtual void SetWidth (Measure measure, bool absolute) {
      width = new Measure (measure.Value, measure.Unit, absolute);
      Invalidate ();
    }

    /// <summary>Sets the width of this Widget based on a float.</summary>
    /// <param name="width">The float representing the new width.</param>
    public virtual void SetWidth (float width) {
      SetWidth (width, false);
    }

    /// <summary>Sets the width of this Widget based on a float.</summary>
    /// <param name="width">The float representing the new width.</param>
    public virtual void SetWidth (float width, bool absolute) {
      this.width = new Measure (width, MeasureUnit.Pixels, absolute);
      Invalidate ();
    }

    /// <summary>Sets the width of this Widget based on a String.</summary>
    /// <param name="width">
    ///   The String representing the new width.
    ///   Can be [Number][px|%].
    ///   e.g. "35px", "2.5%"
    /// </param>
    public virtual void SetWidth (string width) {
      SetWidth (width, false);
    }

    public virtual void SetWidth (string width, bool absolute) {
      this.width = Measure.Parse (width);
      this.width.Absolute = absolute;

      Invalidate ();
    }

    /// <summary>Retrieves the Measure of the height of this Widget.</summary>
    /// <returns>The Measure instance of the width.</returns>
    public Measure GetHeight () {
      return height;
    }

    /// <summary>Retrieves the height in Pixels of this Widget.</summary>
    /// <returns>The height in Pixels of this Widget.</returns>
    public float GetHeightInPixels () {
      return _size.y;
    }

    /// <summary>Sets the height of this Widget based on a Measure.</summary>
    /// <param name="measure">The instance of Measure representing the new height.</param>
    public virtual void SetHeight (Measure measure) {
      SetHeight (measure, false);
    }

    public virtual void SetHeight (Measure measure, bool absolute) {
      this.height = new Measure (measure.Value, measure.Unit, absolute);

      Invalidate ();
    }

    /// <summary>Sets the height of this Widget based on a float.</summary>
    /// <param name="height">The float representing the new height.</param>
    public virtual void SetHeight (float height) {
      SetHeight (height, false);
    }

    public virtual void SetHeight (float height, bool absolute) {
      this.height = new Measure (height, MeasureUnit.Pixels, absolute);
      Invalidate ();
    }

    /// <summary>Sets the height of this Widget based on a String.</summary>
    /// <param name="height">
    ///   The String representing the new height.
    ///   Can be [Number][px|%].
    ///   e.g. "35px", "2.5%"
    /// </param>
    public virtual void SetHeight (string height) {
      SetHeight (height, false);
    }

    public virtual void SetHeight (string height, bool absolute) {
      this.height = Measure.Parse (height);
      this.height.Absolute = absolute;

      Invalidate ();
    }

    public Vector2 GetSize () {
      return _size;
    }

    /// <summary>Sets the size of this Widget based on a Measure.</summary>
    public virtual void SetSize (Measure width, Measure height) {
      SetSize (width, height, false);
    }

    /// <summary>Sets the size of this Widget based on a Measure.</summary>
    public virtual void SetSize (Measure width, Measure height, bool absolute) {
      SetWidth (width, absolute);
      SetHeight (height, absolute);

      Invalidate ();
    }

    public virtual void SetSize (float width, float height) {
      SetSize (width, height, false);
    }

    /// <summary>Sets the size of this Widget based on a float.</summary>
    /// <param name="width">The float representing the new width.</param>
    /// <param name="height">The float representing the new height.</param>
    public virtual void SetSize (float width, float height, bool absolute) {
      this.width = new Measure (width, MeasureUnit.Pixels, absolute);
      this.height = new Measure (height, MeasureUnit.Pixels, absolute);
      this.height.Absolute = absolute;
      this.width.Absolute = absolute;

      Invalidate ();
    }

    public virtual void SetSize (string width, string height) {
      SetSize (width, height, false);
    }

    /// <summary>Sets the size of this Widget based on a String.</summary>
    /// <param name="width">
    ///   The number representing the new width in pixels.
    /// </param>
    public virtual void SetSize (string width, string height, bool absolute) {
      this.width = new Measure (float.Parse (width), MeasureUnit.Pixels, absolute);
      this.height = new Measure (float.Parse (height), MeasureUnit.Pixels, absolute);

      Invalidate ();
    }

    public int GetDepth () {
      return depth;
    }

    public void SetDepth (int depth) {
      this.depth = depth;
    }

    public Color GetColor () {
      return color;
    }

    /// <summary>Sets the color of the Widget and all of its sub-widgets, if the Widget is a Container.</summary>
    /// <param name="color">The color to set the widget.</param>
    public virtual void SetColor (Color color) {
      this.color = color;
    }

    /// <summary>Sets the alpha value of the Widget and all of its sub-widgets, if the Widget is a Container.</summary>
    /// <param name="alpha">The alpha value to set the widget.</param>
    public virtual void SetAlpha (float alpha) {
      this.color.a = alpha;
    }

    public virtual Vector2 GetPreferredSize () {
      return GetSize ();
    }

    /// <summary>Retrieves the Rect of the widget relative to its parent.</summary>
    /// <returns>The Rect instance.</returns>
    public Rect GetRect () {
      return new Rect (rect.xMin, rect.yMin, rect.width * scale, rect.height * scale);
    }

    /// <summary>Retrieves the Rect of the widget relative to its container.</summary>
    /// <returns>The Rect instance.</returns>
    public Rect GetAbsoluteRect () {
      Vector2 center = GetCenter ();
      Vector2 size = new Vector2 (rect.width * scale, rect.height * scale);

      return new Rect (center.x - size.x * (0.5f), center.y - size.y * (0.5f), size.x, size.y);
    }

    /// <summary>Retrieves the absolute center of the widget.</summary>
    /// <returns>The absolute center of the widget.</returns>
    public Vector2 GetCenter () {
      Rect parentRect = parent == null ? new Rect (0f, 0f, GUIManager.GetScreenWidth (), GUIManager.GetScreenHeight ()) : parent.GetAbsoluteRect ();
      Rect localRect = new Rect (parentRect.x + rect.x, parentRect.y + rect.y, rect.width * scale, rect.height * scale);

      Vector2 center = new Vector2 (localRect.x + localRect.width * (0.5f), localRect.y + localRect.height * (0.5f));

      if (parent == null)
        return center;

      Vector2 parentCenter = parent.GetCenter ();
      // Project the widget center to the coordinate system where its parent is the origin
      Vector2 projectedVector = center - parentCenter;

      // Rotate the vector according to the parent rotation
      center = new Vector3 (parentCenter.x, parentCenter.y, 0) + Quaternion.Euler (0, 0, parent.rotation) * projectedVector;

      return center;
    }

    public Measure GetParentWidth () {
      return this.parent == null ? new Measure (GUIManager.GetScreenWidth (), MeasureUnit.Pixels) : parent.GetWidth ();
    }

    public float GetParentWidthInPixels () {
      return this.parent == null ? GUIManager.GetScreenWidth () : parent.GetWidthInPixels ();
    }

    public Measure GetParentHeight () {
      return this.parent == null ? new Measure (GUIManager.GetScreenHeight (), MeasureUnit.Pixels) : parent.GetHeight ();
    }

    public float GetParentHeightInPixels () {
      return this.parent == null ? GUIManager.GetScreenHeight () : parent.GetHeightInPixels ();
    }

    public Rect GetParentRect () {
      return this.parent == null ? new Rect (0f, 0f, GUIManager.GetScreenWidth (), GUIManager.GetScreenHeight ()) : parent.GetRect ();
    }

    /// <summary>Indicates if the Widget contains the specified point.</summary>
    /// <param name="point">The Vector2 representing the point to check if the Widget contains</param>
    public bool Contains (Vector2 point) {
      Rect absRect = GetAbsoluteRect ();

      // Clear the rotation component from the absolute rect
      Vector3 pivot = new Vector3 (absRect.x + absRect.width / 2, absRect.y + absRect.height / 2, 0);
      Vector3 temp = (Quaternion.Euler (0f, 0f, -rotation) * (new Vector3 (point.x, point.y) - pivot));

      return absRect.Contains (temp + pivot);
    }

    public float GetRotation () {
      return parent == null ? this.rotation : parent.GetRotation () + this.rotation;
    }

    public void SetRotation (float rotation) {
      this.rotation = rotation;
    }

    public float GetScale () {
      return scale;
    }

    public void SetScale (float scale) {
      this.scale = scale;
    }

    /// <summary>Retrieves the GUIStyle (or skin) used by this Widget.</summary>
    /// <returns>The GUIStyle.</returns>
    public GUIStyle GetStyle () {
      return style;
    }

    /// <summary>Sets the GUISyle of the widget.</summary>
    /// <param name="style">The GUIStyle to set this widget.</param>
    public virtual void SetStyle (GUIStyle style) {
      this.style = style;
    }

    public Visibility GetVisibility () {
      return visibility;
    }

    /// <summary>Sets the visibility of the Widget and all of its sub-widgets, if the Widget is a Container.</summary>
    /// <param name="visibility">The Visibility to set.</param>
    public virtual void SetVisibility (Visibility visibility) {
      this.visibility = visibility;
    }

    public object GetData () {
      return data;
    }

    public void SetData (object data) {
      this.data = data;
    }

    public StretchMode GetStretchMode () {
      return stretchMode;
    }

    public void SetStretchMode (StretchMode stretchMode) {
      this.stretchMode = stretchMode;
      this.Invalidate ();
    }

    /// <summary>Retrieves the WidgetAnimation that should be executed by the Widget</summary>
    /// <returns>The animation that should be executed.</returns>
    public WidgetAnimation GetWidgetAnimation () {
      return animation;
    }

    /// <summary>Sets the animation that the widget should execute.</summary>
    /// <param name="animation">The animation class, null (default) to stop current execution of animations.</param>
    /// <param name="animationCallback">Calback method to be called when the animation has ended.</param>
    public virtual void SetWidgetAnimation (WidgetAnimation animation, Action animationCallback = null) {
      // Animation stopped prematurely, invoke the callback so any important tasks can be done
      if (this.animation != null) {
        this.animation.Terminate (this);
        if (this.animationCallback != null)
          this.animationCallback ();
      }

      this.animation = animation;
      this.animationCallback = animationCallback;

      if (this.animation != null)
        this.animation.Execute (this);
    }

    public virtual Widget GetWidgetAtPosition (Vector2 position) {
      return (GetVisibility () == Visibility.Visible && Contains (position)) ? this : null;
    }

    /// <summary>Invalidates the rectangle of this Widget in terms of measures and anchors.</summary>
    /// <remarks>For internal usage only. Don't call directly "InternalInvalidate" on Widgets.</remarks>
    public void Invalidate () {
      if (invalidationLocked)
        return;

      InternalInvalidate ();
    }

    public virtual void InternalInvalidate () {
      Rect parentRect = GetParentRect ();

      // Evaluate the width and height of this widget
      _size.x = width.Evaluate (width.Unit == MeasureUnit.Pixels ? GUIManager.GetScreenWidth () : parentRect.width, Measure.MeasureFactor.Horizontal, this.stretchMode);
      _size.y = height.Evaluate (height.Unit == MeasureUnit.Pixels ? GUIManager.GetScreenHeight () : parentRect.height, Measure.MeasureFactor.Vertical, this.stretchMode);

      // Evaluate de offsets
      float left = offsets.Left.Evaluate (parentRect.width, Measure.MeasureFactor.Horizontal, this.stretchMode);
      float right = offsets.Right.Evaluate (parentRect.width, Measure.MeasureFactor.Horizontal, this.stretchMode);
      float top = offsets.Top.Evaluate (parentRect.height, Measure.MeasureFactor.Vertical, this.stretchMode);
      float bottom = offsets.Bottom.Evaluate (parentRect.height, Measure.MeasureFactor.Vertical, this.stretchMode);

      // Evaluate the width (x) of this Widget
      float x = left;
      // Stretch the widget to its parent's width.
      if (anchors.Left && anchors.Right) {
        if (_size.x > 0)
          x += (parentRect.width - left - right - _size.x) / 2; // Center the widget horizontally
        else
          _size.x = parentRect.width - left - right;
      }
      // Widget aligned to right
      else if (anchors.Right) {
        x = parentRect.width - _size.x - right;
      }

      // Evaluate the height (y) of this Widget
      float y = top;
      // Stretch the widget to its parent's height
      if (anchors.Top && anchors.Bottom) {
        if (_size.y > 0)
          y += (parentRect.height - top - bottom - _size.y) / 2; // Center the widget vertically
        else
          _size.y = parentRect.height - top - bottom;
      }
      // Widget aligned to bottom
      else if (anchors.Bottom) {
        y = parentRect.height - _size.y - bottom;
      }

      float w = _size.x;
      float h = _size.y;

      rect = new Rect (x, y, w, h);
      _position = new Vector3 (rect.x + rect.width * (0.5f), rect.y + rect.height * (0.5f), 0);
    }

    /// <summary>Invalidates the rect of this Widget in terms of anchors.</summary>
    public void InvalidatePosition () {
      Rect parentRect = GetParentRect ();

      float x = anchors.Right ? parentRect.width - _size.x - offsets.Right.Evaluate (parentRect.width, Measure.MeasureFactor.Horizontal, this.stretchMode) : offsets.Left.Evaluate (parentRect.width, Measure.MeasureFactor.Horizontal, this.stretchMode);
      float y = anchors.Bottom ? parentRect.height - _size.y - offsets.Bottom.Evaluate (parentRect.height, Measure.MeasureFactor.Vertical, this.stretchMode) : offsets.Top.Evaluate (parentRect.height, Measure.MeasureFactor.Vertical, this.stretchMode);

      rect.x = x;
      rect.y = y;
      _position = new Vector3 (rect.x + rect.width * (0.5f), rect.y + rect.height * (0.5f), 0);
    }

    /// <summary>Draws this Widget.</summary>
    public void Draw () {
      if (animation != null) {
        animation.Execute (this);

        // Discard animation if it has finished.
        if (animation.HasFinished ()) {
          animation.Terminate (this);

          if (animationCallback != null)
            animationCallback ();

          animation = null;
          animationCallback = null;
        }
      }

      // Don't render if visible = no.
      if (visibility != Visibility.Visible || scale == 0 || color.a <= 0.001f)
        return;

      int curDepth = UnityEngine.GUI.depth;
      UnityEngine.GUI.depth = this.depth;

      bool curEnabled = UnityEngine.GUI.enabled;
      UnityEngine.GUI.enabled = this.enabled && curEnabled;

      Color curColor = UnityEngine.GUI.color;
      UnityEngine.GUI.color = this.color;

      // Save current Matrix4x4, to restore if transformation was performed
      Matrix4x4 curMatrix = UnityEngine.GUI.matrix;

      if (rotation % 360 != 0f)
        GUIUtility.RotateAroundPivot (rotation, _position);

      if (scale != 1f)
        GUIUtility.ScaleAroundPivot (new Vector2 (scale, scale), _position);

      DrawWidget ();

      // Restore previous Matrix4x4 and color
      UnityEngine.GUI.matrix = curMatrix;
      UnityEngine.GUI.color = curColor;
      UnityEngine.GUI.enabled = curEnabled;
      UnityEngine.GUI.depth = curDepth;
    }

    public virtual void Attach () {
      if (GUIManager.Exists () && !attached) {
        GUIManager manager = GUIManager.SharedInstance;
        manager.Attach (this);
        attached = true;
      }
    }

    public virtual void Detach () {
      if (GUIManager.Exists ()) {
        GUIManager manager = GUIManager.SharedInstance;
        manager.Detach (this);
      }

      // Remove the widget from the container
      if (parent != null && parent is Container) {
        (parent as Container).Remove (this);
      }

      attached = false;
    }

    public virtual void UpdateLanguage () {
    }

    public virtual void Destroy () {
      // Destroy the skin images to free memory
      if (style != null)
        DestroyStyle (style);
    }

    public bool IsAttached () {
      return attached;
    }

    public virtual void PerformEnabled () {
      if (EnabledHandlerInvoker != null)
        EnabledHandlerInvoker (this);
    }

    public virtual void PerformTouchBegan (TouchBeganEvent e) {
      if (TouchBeganHandlerInvoker != null)
        TouchBeganHandlerInvoker (e);
    }

    public virtual void PerformTouchEnded (TouchEndedEvent e) {
      if (TouchEndedHandlerInvoker != null)
        TouchEndedHandlerInvoker (e);
    }

    public virtual void PerformTap (TapEvent e) {
      if (TapHandlerInvoker != null)
        TapHandlerInvoker (e);
    }

    public virtual void PerformDrag (DragEvent e) {
      if (DragHandlerInvoker != null)
        DragHandlerInvoker (e);
    }

    public virtual void PerformMultiDrag (DragEvent e) {
      if (MultiDragHandlerInvoker != null)
        MultiDragHandlerInvoker (e);
    }

    public virtual void PerformPinch (PinchEvent e) {
      if (PinchHandlerInvoker != null)
        PinchHandlerInvoker (e);
    }

    public virtual void PerformRotate (RotateEvent e) {
      if (RotateHandlerInvoker != null)
        RotateHandlerInvoker (e);
    }

    public virtual void PerformPattern (PatternEvent e) {
      if (PatternHandlerInvoker != null)
        PatternHandlerInvoker (e);
    }

    public virtual void PerformMouseEnter () {
      if (MouseEnterHandlerInvoker != null)
        MouseEnterHandlerInvoker (this);
    }

    public virtual void PerformMouseExit () {
      if (MouseExitHandlerInvoker != null)
        MouseExitHandlerInvoker (this);
    }

    public bool HasTouchBeganHandlers () {
      return TouchBeganHandlerInvoker != null && TouchBeganHandlerInvoker.GetInvocationList ().Length > 0;
    }

    public bool HasTouchEndedHandlers () {
      return TouchEndedHandlerInvoker != null && TouchEndedHandlerInvoker.GetInvocationList ().Length > 0;
    }

    public bool HasTapHandlers () {
      return TapHandlerInvoker != null && TapHandlerInvoker.GetInvocationList ().Length > 0;
    }

    public bool HasRotateHandlers () {
      return RotateHandlerInvoker != null && RotateHandlerInvoker.GetInvocationList ().Length > 0;
    }

    public bool HasPinchHandlers () {
      return PinchHandlerInvoker != null && PinchHandlerInvoker.GetInvocationList ().Length > 0;
    }

    public bool HasPatternHandlers () {
      return PatternHandlerInvoker != null && PatternHandlerInvoker.GetInvocationList ().Length > 0;
    }

    public bool HasDragHandlers () {
      return DragHandlerInvoker != null && DragHandlerInvoker.GetInvocationList ().Length > 0;
    }

    public bool HasMouseEnterHandlers () {
      return MouseEnterHandlerInvoker != null && MouseEnterHandlerInvoker.GetInvocationList ().Length > 0;
    }

    public bool HasMouseExitHandlers () {
      return MouseExitHandlerInvoker != null && MouseExitHandlerInvoker.GetInvocationList ().Length > 0;
    }

    public virtual bool HasHandlers () {
      return HasTouchBeganHandlers () || HasTouchEndedHandlers () || HasTapHandlers () || HasRotateHandlers () || HasPinchHandlers () || HasPatternHandlers () || HasDragHandlers () || HasMouseEnterHandlers () || HasMouseExitHandlers ();
    }

    /// <summary>Retrieves the id of this Widget.</summary>
    /// <returns>The id of this Widget.</returns>
    public int GetId () {
      return this.id;
    }

    /// <summary>Retrieves the name of this Widget.</summary>
    /// <returns>The String representing the name of this Widget.</returns>
    public string GetName () {
      return this.name;
    }

    public Widget GetParent () {
      return parent;
    }

    /// <summary>
    /// Retrieves the path of this Widget following the hierarchy of its parents.
    /// It always includes the name of this Widget and all the names of its parents,
    /// separated by "/".
    /// 
    /// e.g.: This widget -> Widget "Title", whose parent is a
    ///  "Container" named "Top", whose parent is the root Container named "Root".
    /// 
    /// Then: this.GetPath() = /Root/Top/Title
    /// </summary>
    /// <returns>The hierarchical name of this Widget.</returns>
    public string GetPath () {
      if (parent == null)
        return "/" + name;

      return parent.GetPath () + "/" + name;
    }

    /// <summary>
    /// Tries to find parent container with the specified name. Method will go up until it founds it. If name is not found, returns null.
    /// </summary>
    /// <returns>The specified parent (if any).</returns>
    /// <param name="parentName">Parent name.</param>
    /// <typeparam name="W">Type of class that it is used when searching widget (if parent with that name is not of that type, it will not be returned; for example, searching "Hello" for type UILabel will return null, even though there is a parent with that name, but it's not UILabel.</typeparam>
    public W GetParent<W> (string parentName) where W : Widget {
      if (string.IsNullOrEmpty (parentName))
        return null;

      Widget currentWidget = parent;
      while (currentWidget != null) {
        if (parentName.Equals (currentWidget.GetName ())) {
          if (currentWidget is W)
            return currentWidget as W;
          break;
        }

        // We not found - move to parent
        currentWidget = currentWidget.GetParent ();
      }

      // Nothing found
      return null;
    }

    /// <summary>
    /// Sets the parent of this Widget.
    /// </summary>
    /// <param name="parent">The parent container of this Widget.</param>
    /// <remarks>This method shouldn't be called directly, use Container.Add() instead.</remarks>
    public virtual void SetParent (Widget parent) {
      // Remove the reference from the old parent
      if (this.parent != null && parent is Container) {
        (this.parent as Container).Remove (this);
      }

      this.parent = parent;
      this.Invalidate ();

      if (!GUIManager.DetachedMode) {
        GUIManager manager = GUIManager.SharedInstance;
        manager.Attach (this);
      }
    }

    /// <summary>When set to true all local invalidations will be ignored. Container performs a final
    /// full invalidation when set to false.</summary>
    /// <remarks>For internal usage only.</remarks>
    public bool IsInvalidationLocked () {
      return this.invalidationLocked;
    }

    /// <summary>
    /// When set to true all local invalidations will be ignored. Container performs a final
    /// full invalidation when set to false.
    /// </summary>
    /// <remarks>For internal usage only.</remarks>
    public void SetInvalidationLocked (bool invalidationLocked) {
      this.invalidationLocked = false;
    }

    protected virtual void DrawWidget () {
    }

    /// <summary>
    /// Invoke this method to Destroy a GUIStyle.
    /// Destroying a GUIStyle will also Destroy its images, and will lead to definitive 
    /// lost of the images. Be careful when calling this method, it's better to store the style/skin temporarily in 
    /// another variable to detroy it when no longer needed.
    /// </summary>
    /// <param name="style">The GUIStyle to Destroy.</param> 
    protected void DestroyStyle (GUIStyle style) {
      if (style.normal.background != null)
        Resources.UnloadAsset (style.normal.background);

      if (style.hover.background != null)
        Resources.UnloadAsset (style.hover.background);

      if (style.active.background != null)
        Resources.UnloadAsset (style.active.background);

      if (style.onNormal.background != null)
        Resources.UnloadAsset (style.onNormal.background);

      if (style.onHover.background != null)
        Resources.UnloadAsset (style.onHover.background);

      if (style.onActive.background != null)
        Resources.UnloadAsset (style.onActive.background);
    }

    public void SetAllMeasuresAbsolute (bool absolute) {
      width.Absolute = absolute;
      height.Absolute = absolute;

      GetOffsets ().SetAllMeasuresAbsolute (absolute);
    }
  }
}
