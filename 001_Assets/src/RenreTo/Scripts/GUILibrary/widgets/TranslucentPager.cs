using UnityEngine;
using RenreTo.Gestures;
using RenreTo.GUI;

/// <summary>
/// A pager to control translucence in screens.
/// If you add more widgets than in the first constructor then all widget sizes will
/// be updated. So pay atention in your code.
/// </summary>
public class TranslucentPager : RenreTo.GUI.Group{
    /// The main container that will hold all the content widgets.
    private RenreTo.GUI.Group mainContainer;

    /// <summary>
    /// Constructor of the pager.
    /// </summary>
    /// <param name="name">Pager's name</param>
    public TranslucentPager(string name) : base(name) {
        // Pages are half the pager's width and the container starts a quarter width in, so the
        // current page sits centred with its neighbours showing at the sides.
        Init();
    }
    /// <summary>
    /// Constructor of the pager.
    /// </summary>
    /// <param name="name">Pager's name</param>
    /// <param name="text">The text for the Widget label if Configured</param>
    public TranslucentPager(string name, string text) : base(name, text) {
        Init();
    }
    /// <summary>
    /// Constructor of the pager.
    /// </summary>
    /// <param name="name">Pager's name</param>
    /// <param name="image">The image for the Widget label if Configured</param>
    public TranslucentPager(string name, Texture image) : base(name, image) {
        Init();
    }
    /// <summary>
    /// Constructor of the pager.
    /// </summary>
    /// <param name="name">Pager's name</param>
    /// <param name="content">The content for the Widget label if configured</param>
    public TranslucentPager(string name, GUIContent content) : base(name, content) {
        Init();
    }

    //Animation lenght for the snap translation
    protected static readonly float ANIMATION_LENGHT = 0.15f;

    /// <summary>
    /// Initializes the widget.
    /// </summary>
    void Init() {
        // The hash code keeps the container name distinct between pagers.
        mainContainer = new RenreTo.GUI.Group("Container_"+this.GetHashCode());
        mainContainer.SetSize(GetWidthInPixels(),GetHeightInPixels());
        mainContainer.SetStyle(GUIStyle.none);
        mainContainer.SetTopOffset(0.0f);

        // base.Add is used because this class's Add would place the container inside itself.
        base.Add(mainContainer);

        OnTouchBegan += OnTouchBeganInternal;
        OnTouchEnded += OnTouchEndedInternal;
        OnDrag += OnDragInternal;
    } 
    
    /// <summary>
    /// Sets the size.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    public override void SetSize (float width, float height){
        base.SetSize(width,height);

        // For width 800 with three pages: container 1200, left offset 200, pages 400 wide at 0,
        // 400 and 800.
        mainContainer.SetSize(width*mainContainer.GetChildCount()*0.5f,height);//Width*Count/2.0f. Height.
        mainContainer.SetLeftOffset(GetWidthInPixels()*0.25f);

        int iter = 0;
        Vector2 childSize = new Vector2(width*0.5f,height);

        foreach(string k in mainContainer.GetChildNames()){
            RenreTo.GUI.Widget widget = mainContainer.Get(k);
            widget.SetSize(childSize.x,childSize.y);
            widget.SetLeftOffset(childSize.x*iter);
            iter++;
        }
    }

    /// <summary>
    /// Sets the height.
    /// </summary>
    /// <param name="height">Height.</param>
    public override void SetHeight(float height){
        // Children are resized first, and the pager's own height last.
        mainContainer.SetHeight(height);

        foreach(string k in mainContainer.GetChildNames()){
            RenreTo.GUI.Widget widget = mainContainer.Get(k);
            widget.SetHeight (height);
        }

        base.SetHeight(height);
    }

    /// <summary>
    /// Sets the width.
    /// </summary>
    /// <param name="width">Width.</param>
    public override void SetWidth(float width){
        base.SetWidth(width);

        mainContainer.SetWidth(width*mainContainer.GetChildCount()*0.5f);//Width*Count/2.0f
        mainContainer.SetLeftOffset(GetWidthInPixels()*0.25f);

        int iter = 0;

        foreach(string k in mainContainer.GetChildNames()){
            RenreTo.GUI.Widget widget = mainContainer.Get(k);
            widget.SetWidth (width*0.5f);
            widget.SetLeftOffset (width*iter*0.5f);
            iter++;
        }
    }

    /// <summary>
    /// Adds the specified widget. This method should NOT be called other than in the constructor.
    /// </summary>
    /// <param name="widget">Widget.</param>
    public override void Add (RenreTo.GUI.Widget widget){
        // Uses the pager's current size, so it must be sized before widgets are added.
        Vector2 childSize = new Vector2(GetWidthInPixels()*0.5f,GetHeightInPixels());
        //Stretch the container
        mainContainer.SetWidth(childSize.x*(mainContainer.GetChildCount()+1));
        widget.SetSize(childSize.x,childSize.y);
        widget.SetTopOffset(0.0f);
        // The child count is read before the widget is inserted, so it is the new page's index.
        widget.SetLeftOffset(mainContainer.GetChildCount()*childSize.x);

        mainContainer.Add(widget);
    }

    /// <summary>
    /// Handles the touch began event.
    /// </summary>
    /// <param name="e">E.</param>
    void OnTouchBeganInternal(TouchBeganEvent e){
        // Stops a running snap so the drag continues from the current position.
        mainContainer.SetWidgetAnimation(null, null);
    }

    /// <summary>
    /// Handles the touch ended event.
    /// </summary>
    /// <param name="e">E.</param>
    void OnTouchEndedInternal(TouchEndedEvent e){
        var halfScreenWidth = GetWidthInPixels()*0.5f;
        var quarterScreenWidth = halfScreenWidth*0.5f;

        // With width 800, a left offset of -250 gives (-250 - 200) / 400 = -1.125, which rounds to
        // -1. The snap target is then -1 * 400 + 200 = -200, centring the second page.
        var index = Mathf.RoundToInt((mainContainer.GetLeftOffset() - quarterScreenWidth) / (halfScreenWidth));
        var offset = index * halfScreenWidth + quarterScreenWidth;// We have to translate the container back 1/4 screen size to compensate its size.

        var dest = new Widget.Offsets();
        dest.Top = mainContainer.GetOffsets().Top;
        dest.Right = mainContainer.GetOffsets().Right;
        dest.Bottom = mainContainer.GetOffsets().Bottom;
        dest.Left = new Widget.Measure(offset, Widget.MeasureUnit.Pixels);

        var animation = new OffsetsAnimation(mainContainer.GetOffsets(), dest,ANIMATION_LENGHT);
        mainContainer.SetWidgetAnimation(animation, null);
    }

    /// <summary>
    /// Handles the drag event.
    /// </summary>
    /// <param name="e">E.</param>
    void OnDragInternal(DragEvent e){
        // The upper limit centres the first page and the lower limit the last. With width 800 and
        // three pages the range is 600 - 1200 = -600 up to 200.
        mainContainer.SetLeftOffset(
            Mathf.Clamp(
                mainContainer.GetLeftOffset() + e.Touch.DeltaPosition.x,
                GetWidthInPixels()*0.75f - mainContainer.GetWidthInPixels(),
                GetWidthInPixels()*0.25f)
            );
    }
}
