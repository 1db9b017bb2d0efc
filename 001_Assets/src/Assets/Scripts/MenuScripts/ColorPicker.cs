/*
 * Runs one lazily built color panel that offers two ways to pick a color: a scrolling palette
 * filled from stored colors, and a radial picker where a touch on a color circle samples a
 * texture. In the radial picker, the sampled color is blended with the same point of a grayscale
 * texture by the saturation slider, and its alpha comes from the transparency slider. Palette
 * picks, radial picks inside the circle and slider changes are published as a ColorChangedEvent.
 * The event carries the color, the texel position, the indicator offsets and the slider pair.
 * Selecting a layer reads those values back from LayersPanel to restore the indicator and sliders,
 * and mutes the slider broadcast while it does.
 */
using System;
using System.Collections.Generic;
using RenreTo;
using RenreTo.Gestures;
using RenreTo.GUI;
using UnityEngine;

public class ColorPicker
{
    /// <summary>
    /// Ratio of the current screen height to the layout's reference height, e.g. 1080 / 720 = 1.5.
    /// It is read once, when the class is first used, so later resolution changes are not picked
    /// up. It scales the indicator's starting offsets.
    /// </summary>
    private static  float SCALE_FACTOR = (float) GUIManager.GetScreenHeight() / (float) GUIManager.RelativeHeight;

    /// <summary>
    /// Same ratio as SCALE_FACTOR. The constructor uses it to turn the circle's reference-size
    /// center and radius, and the slider thumbs, into screen pixels.
    /// </summary>
    private static readonly float VERTICAL_SCALE_FACTOR = (float) GUIManager.GetScreenHeight() / (float) GUIManager.RelativeHeight;

    private Container colorPickerContainer;

    private  static ColorPicker instance = null;

    /// <summary>
    /// Builds the panel on first access. After Destroy clears instance, the next access builds a
    /// fresh one and binds its UI again.
    /// </summary>
    public  static ColorPicker Instance
    {
        get
        {

            if (instance == null)
            {
                instance = new ColorPicker();
            }

            return instance;
        }
    }

    /// <summary>
    /// Which picker is showing; Hide reads it to decide whether the slider groups fade out first.
    /// </summary>
    private ColorPickerModes colorPickerModes;

    private Toggle colorPickerModeButton;

    private Group radialPicker;
    private Group palettePicker;

    private Group saturationSliderGroup;
    private Group transparencySliderGroup;

    private Slider saturation;
    private Slider transparency;

    private Image colorIndicator;

    private Image colorsCircle;
    private Image colorsCircleGrayScale;

    /// <summary>
    /// Palette list widget, emptied and refilled by every Show.
    /// </summary>
    private List colors;

    private Color colorsCircleColor = Color.black;
    private Color colorsCircleColorGrayScale = Color.black;

    private Texture2D colorsCircleTexture;
    private Texture2D colorsCircleGrayScaleTexture;

    /// <summary>
    /// Texel coordinates of the last sampled point in the circle texture, with y counted from the
    /// bottom. It is reset to (1,1) at the start of each PlaceColorIndicator call.
    /// </summary>
    private Vector2 colorPosition = Vector2.one;
    /// <summary>
    /// Left and top offsets of the indicator widget, as published in ColorChangedEvent and restored
    /// from a layer on selection.
    /// </summary>
    private Vector2 colorIndicatorPosition = new Vector2(256 * SCALE_FACTOR, 256 * SCALE_FACTOR);

    /// <summary>
    /// x holds the transparency slider value and y the saturation slider value, both packed by
    /// FireColorChange.
    /// </summary>
    private Vector2 colorTransparencyAndSaturation = Vector2.one;

    /// <summary>
    /// Circle center in reference units, relative to the circle image's top-left corner. The
    /// constructor scales it, e.g. by 1.5 to (384, 384).
    /// </summary>
    private Vector2 center = new Vector2(256,256);

    private Rect colorsCircleImageRect = new Rect();

    private Vector2 colorIndicatorHalfSize = Vector2.zero;
    private Vector2 lastTouchPosition = new Vector2(256, 256);

    /// <summary>
    /// Circle radius in reference units, scaled in the constructor, e.g. 174 × 1.5 = 261 pixels.
    /// </summary>
    private float radius = 174;

    /// <summary>
    /// Maps on-screen pixels inside the circle image to texels, treating the texture as 1024
    /// across. An image shown 512 wide gives a factor of 2, so a point 100 pixels in samples texel
    /// 200.
    /// </summary>
    private float textureConvertionFactor = 1.0f;

    private ColorPicker()
    {
        // Binds the interface description. The widget fields read on the next lines are not
        // assigned anywhere else in this class, so this call must set them.
        colorPickerContainer = GUIBinder.BindUi(this, "GUI/Json/Interface/ColorPicker");

        colorsCircleTexture = colorsCircle.GetImage() as Texture2D;
        colorsCircleGrayScaleTexture = colorsCircleGrayScale.GetImage() as Texture2D;
        colorIndicatorHalfSize = colorIndicator.GetSize() * 0.5f;

        colorsCircleImageRect = colorsCircle.GetRect();

        textureConvertionFactor = 1024f / colorsCircleImageRect.width;

        // Scaling radius and center must come before CurrentColor is set below, since its setter
        // positions the indicator from both.
        radius *= VERTICAL_SCALE_FACTOR;
        center *= VERTICAL_SCALE_FACTOR;

        // With black, every channel projection is zero, so the indicator's middle lands on the
        // circle's center.
        CurrentColor = Color.black;

        transparency.GetThumbStyle().fixedHeight *= VERTICAL_SCALE_FACTOR;
        transparency.GetThumbStyle().fixedWidth *= VERTICAL_SCALE_FACTOR;
        saturation.GetThumbStyle().fixedHeight *= VERTICAL_SCALE_FACTOR;
        saturation.GetThumbStyle().fixedWidth *= VERTICAL_SCALE_FACTOR;

        // Starts on the palette; the first toggle switches to the radial picker.
        colorPickerModes = ColorPickerModes.PalettePicker;


        // Stays hidden until Show slides it in.
        colorPickerContainer.SetVisibility(RenreTo.GUI.Visibility.GONE);

        EventBus.Instance.Subscribe<LayerSelectedEvent>(this);
    }

    /// <summary>
    /// The setter stores the color and places the indicator by adding one vector per channel to the
    /// center, each being radius times the channel value along its own direction. Pure red (1,0,0)
    /// with radius 261 puts the indicator's middle 261 pixels above the center. It does not update
    /// colorIndicatorPosition or colorPosition, and it publishes no event.
    /// </summary>
    public Color CurrentColor
    {
        get
        {
            return Color;
        }

        set
        {

            Color = value;

            float red_proj = radius * value.r;
            float green_proj = radius * value.g;
            float blue_proj = radius * value.b;

            Vector2 vec_red = new Vector2(0, -1) * red_proj;
            Vector2 vec_green = new Vector2(Mathf.Cos(-30f), Mathf.Sin(-30f)) * green_proj;
            Vector2 vec_blue = new Vector2(Mathf.Cos(210f), Mathf.Sin(210f)) * blue_proj;

            colorIndicator.SetLeftOffset(center.x + vec_red.x + vec_green.x + vec_blue.x - colorIndicator.GetRect().width * 0.5f);
            colorIndicator.SetTopOffset(center.y + vec_red.y + vec_green.y + vec_blue.y - colorIndicator.GetRect().height * 0.5f);
        }
    }

    public Boolean IsVisible
    {
        get;
        set;
    }

    /// <summary>
    /// Last picked color, shared by the palette, the radial picker and the slider handlers, and
    /// sent in every ColorChangedEvent.
    /// </summary>
    private Color Color
    {
        get;
        set;
    }

    /// <summary>
    /// Set by Show. When true, the player's vehicle colors are loaded, and the transparency slider
    /// is left out of the show animation and out of the transparency recolor.
    /// </summary>
    private bool isCarColor = false;

    public void Show(bool isCarColor)
    {
        colorPickerContainer.SetVisibility(RenreTo.GUI.Visibility.VISIBLE);

        this.isCarColor = isCarColor;

        IsVisible = true;

        // Clears the previous items so repeated Show calls don't stack palettes.
        colors.RemoveAll();

        ColorDAO colorDAO = new ColorDAO();
        List<DBColor> colors_aux = null;




        // Car colors come from the player's current vehicle; any other use gets the shared
        // palette.
        if (this.isCarColor)
        {
            colors_aux = colorDAO.GetColors(new SystemInfoDAO().GetPlayer().Vehicle);
        }
        else
        {
            colors_aux = colorDAO.GetPalleteColors();
        }

        // Only the final entry is flagged as last, which ColorListItem passes to SetItemHeight. An
        // empty result leaves the list empty.
        for (int i = 0; i < colors_aux.Count; i++)
        {
            if (i == (colors_aux.Count - 1))
            {
                colors.AddItem(new ColorListItem("Color_" + i, colors_aux[i].Color, true));
            }
            else
            {
                colors.AddItem(new ColorListItem("Color_" + i, colors_aux[i].Color, false));
            }
        }

        var initialOff = colorPickerContainer.GetOffsets();

        var finalOff = new Widget.Offsets(initialOff);

        // Sliding the right offset to 0 pixels brings the panel in over 0.25 seconds; Hide moves
        // it back to minus its width.
        finalOff.Right = new Widget.Measure(0, Widget.MeasureUnit.PIXEL);

        colorPickerContainer.SetWidgetAnimation(new OffsetsAnimation(initialOff, finalOff, 0.25f), null);

        FadeInAnimation anim = new FadeInAnimation(0.2f, 0.25f);
        saturationSliderGroup.SetWidgetAnimation(anim, null);

        // The transparency group is animated only for non-car colors.
        if (!isCarColor)
        {
            transparencySliderGroup.SetWidgetAnimation(anim, null);
        }

    }

    //HIDES

    public void Hide()
    {
        Hide(0.25f);
    }

    /// <summary>
    /// IsVisible turns false at once, while the container stays visible until the slide finishes
    /// and the callback sets it to GONE.
    /// </summary>
    public void Hide(float duration)
    {

        IsVisible = false;
        var initialOff = colorPickerContainer.GetOffsets();

        var finalOff = new Widget.Offsets(initialOff);

        finalOff.Right = new Widget.Measure(-colorPickerContainer.GetWidth().Value, Widget.MeasureUnit.PIXEL);

        float delay = 0.0f;

        // In radial mode, the slider groups fade out over 0.2 seconds first. The slide is delayed
        // by the same 0.2 seconds so they finish before the panel moves.
        if (colorPickerModes.Equals(ColorPickerModes.RadialPicker))
        {
            var fade = new FadeOutAnimation(0.2f);
            saturationSliderGroup.SetWidgetAnimation(fade, null);
            transparencySliderGroup.SetWidgetAnimation(fade, null);
            delay = 0.2f;
        }

        colorPickerContainer.SetWidgetAnimation(
        new OffsetsAnimation(
        initialOff, 
        finalOff, 
        duration,
        delay,
        () =>
        {
            colorPickerContainer.SetVisibility(RenreTo.GUI.Visibility.GONE);
        }),
        null);

    }

    /// <summary>
    /// Palette click: takes the item's color as is. The event reuses the stored position, indicator
    /// offsets and slider pair from the last radial or layer update, which this method doesn't
    /// recompute.
    /// </summary>
    private void OnColorSelected(ListItem source)
    {
        AudioManager.Instance.PlayPauseMenuButton();
        Color = ((ColorListItem)source).Color;
        EventBus.Instance.Dispacth(this, new ColorChangedEvent(Color, colorPosition, colorIndicatorPosition, colorTransparencyAndSaturation, isCarColor));
    }

    //COLOR CIRCLE LOGIC

    private void OnGenericDrag(DragEvent e)
    {

    }

    /// <summary>
    /// Handles a drag over the circle image with the same inside/outside test as OnTouchBeganImg.
    /// Example: a circle image at (100, 50), a touch at (484, 434) and a center of (384, 384) give
    /// a relative point of (0, 0), which is inside, so the indicator moves there.
    /// </summary>
    private void OnDragImg(DragEvent e)
    {
        lastTouchPosition = e.Touch.Position;

        Vector2 colorsCircleRelativePoint
            = new Vector2
            (lastTouchPosition.x - colorsCircle.GetAbsoluteRect().x,
            lastTouchPosition.y - colorsCircle.GetAbsoluteRect().y);

        Vector2 relativeColorsCircleRelativePoint = colorsCircleRelativePoint - center;

        float distance = relativeColorsCircleRelativePoint.magnitude;

        if (radius >= distance)
        {
            PlaceColorIndicator(lastTouchPosition, false);
        }
        else
        {
            PlaceColorIndicator(lastTouchPosition, true);
        }
    }

    private void OnTouchBeganImg(TouchBeganEvent e)
    {
        lastTouchPosition = e.Touch.Position;

        Vector2 colorsCircleRelativePoint
            = new Vector2
            (lastTouchPosition.x - colorsCircle.GetAbsoluteRect().x,
            lastTouchPosition.y - colorsCircle.GetAbsoluteRect().y);

        Vector2 relativeColorsCircleRelativePoint = colorsCircleRelativePoint - center;

        float distance = relativeColorsCircleRelativePoint.magnitude;

        if (radius >= distance)
        {
            PlaceColorIndicator(lastTouchPosition, false);
        }
        else
        {
            PlaceColorIndicator(lastTouchPosition, true);
        }
    }

    /// <summary>
    /// Moves the indicator to a touch and samples the color under it. With ignoreLimits true, all
    /// placement and sampling is skipped, so a point outside the circle coming from the two touch
    /// handlers only resets colorPosition to (1,1). With ignoreLimits false, a point outside is
    /// pulled onto the rim along the line from the center.
    /// </summary>
    private void PlaceColorIndicator(Vector2 absolutePosition, bool ignoreLimits)
    {
        Vector2 colorsCircleRelativePoint
            = new Vector2
            (absolutePosition.x - colorsCircle.GetAbsoluteRect().x,
            absolutePosition.y - colorsCircle.GetAbsoluteRect().y);

        Vector2 relativeColorsCircleRelativePoint = colorsCircleRelativePoint - center;

        colorPosition = Vector2.one;

        float distance = relativeColorsCircleRelativePoint.magnitude;

        if (radius >= distance)
        {
            if (!ignoreLimits)
            {
                colorIndicator.SetLeftOffset(colorsCircleRelativePoint.x - colorIndicatorHalfSize.x);
                colorIndicator.SetTopOffset(colorsCircleRelativePoint.y - colorIndicatorHalfSize.y);
                colorPosition.x = colorsCircleRelativePoint.x;
                // Texture rows count up from the bottom while GUI offsets count down, so y is
                // flipped against the image height: 100 pixels from the top of a 512-high image
                // becomes 412.
                colorPosition.y = colorsCircleImageRect.height - colorsCircleRelativePoint.y;
            }
        }
        else if(!ignoreLimits)
        {
            // Scales the offset to exactly radius, then adds center back to return to
            // image-relative coordinates.
            relativeColorsCircleRelativePoint.Normalize();
            relativeColorsCircleRelativePoint *= radius;

            relativeColorsCircleRelativePoint += center;

            colorIndicator.SetLeftOffset(relativeColorsCircleRelativePoint.x - colorIndicatorHalfSize.x);
            colorIndicator.SetTopOffset(relativeColorsCircleRelativePoint.y - colorIndicatorHalfSize.y);

            colorPosition.x = relativeColorsCircleRelativePoint.x;
            colorPosition.y = colorsCircleImageRect.height - relativeColorsCircleRelativePoint.y;
        }

        if (!ignoreLimits)
        {
            colorIndicatorPosition.x = colorIndicator.GetLeftOffset();
            colorIndicatorPosition.y = colorIndicator.GetTopOffset();
            // Converts to texels, e.g. (100, 412) × 2 = (200, 824); FloorToInt then picks the
            // pixel.
            colorPosition.x *= textureConvertionFactor;
            colorPosition.y *= textureConvertionFactor;

            colorsCircleColor = colorsCircleTexture.GetPixel(Mathf.FloorToInt(colorPosition.x), Mathf.FloorToInt(colorPosition.y));
            colorsCircleColor.a = 1.0f;
            colorsCircleColorGrayScale = colorsCircleGrayScaleTexture.GetPixel(Mathf.FloorToInt(colorPosition.x), Mathf.FloorToInt(colorPosition.y));
            colorsCircleColorGrayScale.a = 1.0f;
            // Linear blend by saturation s: color (1,0,0), gray (0.3,0.3,0.3) and s = 0.5 give
            // (0.65, 0.15, 0.15), while s = 0 gives pure gray.
            Color col = colorsCircleColor * saturation.GetCurrentValue() + colorsCircleColorGrayScale * (1.0f - saturation.GetCurrentValue());
            // Alpha comes only from the transparency slider.
            col.a = transparency.GetCurrentValue();
            Color = col;

            FireColorChange();
        }
    }

    /// <summary>
    /// For non-car colors, rebuilds Color from the current layer's stored point and the new slider
    /// values, using element 0 directly as texel coordinates. For car colors, Color is left
    /// unchanged, but the event still goes out with the new transparency in the slider pair.
    /// </summary>
    private void OnTransparencyChanged(float oldValue, float newValue)
    {

        if (!isCarColor)
        {
            Vector2[] colorIndicatorPosition = LayersPanel.Instance.GetCurrentLayerColor();
            this.colorPosition.x = colorIndicatorPosition[0].x;
            this.colorPosition.y = colorIndicatorPosition[0].y;

            colorsCircleColor = colorsCircleTexture.GetPixel(Mathf.FloorToInt(colorPosition.x), Mathf.FloorToInt(colorPosition.y));
            colorsCircleColor.a = 1.0f;
            colorsCircleColorGrayScale = colorsCircleGrayScaleTexture.GetPixel(Mathf.FloorToInt(colorPosition.x), Mathf.FloorToInt(colorPosition.y));
            colorsCircleColorGrayScale.a = 1.0f;

            Color col = colorsCircleColor * saturation.GetCurrentValue() + colorsCircleColorGrayScale * (1.0f - saturation.GetCurrentValue());
            col.a = transparency.GetCurrentValue();

            Color = col;
        }

        if (fireColorChange)
        {

            FireColorChange();
        }


    }

    /// <summary>
    /// Cleared by OnLayerSelectedEvent while it sets the sliders. If setting a slider runs its
    /// change handler, the restore therefore does not publish a new color.
    /// </summary>
    private bool fireColorChange = true;

    /// <summary>
    /// Fades the color circle image to the new value, then recolors from the current layer's point
    /// as OnTransparencyChanged does, for car and non-car colors alike.
    /// </summary>
    private void OnSaturationChanged(float oldValue, float newValue)
    {
        colorsCircle.SetAlpha(newValue);

        Vector2[] colorIndicatorPosition = LayersPanel.Instance.GetCurrentLayerColor();
        this.colorPosition.x = colorIndicatorPosition[0].x;
        this.colorPosition.y = colorIndicatorPosition[0].y;

        colorsCircleColor = colorsCircleTexture.GetPixel(Mathf.FloorToInt(colorPosition.x), Mathf.FloorToInt(colorPosition.y));
        colorsCircleColor.a = 1.0f;
        colorsCircleColorGrayScale = colorsCircleGrayScaleTexture.GetPixel(Mathf.FloorToInt(colorPosition.x), Mathf.FloorToInt(colorPosition.y));
        colorsCircleColorGrayScale.a = 1.0f;

        Color col = colorsCircleColor * saturation.GetCurrentValue() + colorsCircleColorGrayScale * (1.0f - saturation.GetCurrentValue());
        col.a = transparency.GetCurrentValue();

        Color = col;

        if (fireColorChange)
        {

            FireColorChange();
        }

    }

    /// <summary>
    /// Flips between the two modes and cross-fades their groups over 0.1 seconds.
    /// </summary>
    private void OnColorPickerModeButtonToggled(Toggle source)
    {

        if (colorPickerModes.Equals(ColorPickerModes.PalettePicker))
        {
            colorPickerModes = ColorPickerModes.RadialPicker;
            radialPicker.SetWidgetAnimation(new FadeInAnimation(0.1f, 0.1f), null);
            palettePicker.SetWidgetAnimation(new FadeOutAnimation(0.1f, 0.1f), null);
        }
        else
        {
            colorPickerModes = ColorPickerModes.PalettePicker;
            palettePicker.SetWidgetAnimation(new FadeInAnimation(0.1f, 0.1f), null);
            radialPicker.SetWidgetAnimation(new FadeOutAnimation(0.1f, 0.1f), null);
        }

    }

    /// <summary>
    /// Refreshes the slider pair before dispatch so the event carries the values in effect now.
    /// </summary>
    private void FireColorChange()
    {
        colorTransparencyAndSaturation.x = transparency.GetCurrentValue();
        colorTransparencyAndSaturation.y = saturation.GetCurrentValue();
        EventBus.Instance.Dispacth(this, new ColorChangedEvent(Color, colorPosition, colorIndicatorPosition, colorTransparencyAndSaturation, isCarColor));
    }

    /// <summary>
    /// Restores from the layer's stored array: element 1 holds the indicator offsets and element 2
    /// the (transparency, saturation) pair, matching what ColorChangedEvent carried. Color and
    /// colorPosition are not touched here.
    /// </summary>
    private void OnLayerSelectedEvent(object sender, LayerSelectedEvent evt)
    {

        Vector2[] colorIndicatorPosition = LayersPanel.Instance.GetCurrentLayerColor();
        this.colorIndicatorPosition.x = colorIndicatorPosition[1].x;
        this.colorIndicatorPosition.y = colorIndicatorPosition[1].y;

        colorIndicator.SetLeftOffset(this.colorIndicatorPosition.x);
        colorIndicator.SetTopOffset(this.colorIndicatorPosition.y);

        // Muting covers only the two slider writes and is turned back on right after them.
        fireColorChange = false;
        transparency.SetCurrentValue(colorIndicatorPosition[2].x);
        saturation.SetCurrentValue(colorIndicatorPosition[2].y);
        fireColorChange = true;
    }

    /// <summary>
    /// Detaches and destroys the container and clears the singleton; does nothing when no panel was
    /// built.
    /// </summary>
    public static void Destroy()
    {
        if (instance != null)
        {

            instance.colorPickerContainer.Detach();
            instance.colorPickerContainer.Destroy();
            instance = null;
        }
    }



    /// <summary>
    /// Palette entry: a 68-unit square button tinted with its color, with a reflection image laid
    /// over it. Clicks go to the base ListItem's OnClicked.
    /// </summary>
    public class ColorListItem : ListItem
    {

        private static GUIStyle SCROLL_STYLE = GUIBinder.ParseStyle("GUIFinal/Skin:Scroll");

        public Color Color
        {
            get;
            private set;
        }

        private Button colorButton;

        public ColorListItem(string name, Color color, bool isLast) : base(name)
        {

            this.Color = color;

            var group = new Group(name + "Group");

            group.SetStretchMode(StretchMode.WidthAndHeight);
            group.SetWidth(AbsoluteLengthSizeController.KeepRatio(68));
            group.SetHeight(AbsoluteLengthSizeController.KeepRatio(68));

            colorButton = new Button("Button");

            colorButton.SetStretchMode(StretchMode.WidthAndHeight);
            colorButton.SetStyle(GUIBinder.ParseStyle("GUIFinal/Skin:PaintShopColorButton"));
            colorButton.SetAllAnchors(true);
            colorButton.SetColor(color);

            colorButton.OnClick += OnClicked;

            var image = new Image("Image", "GuiFinal/Paint/ColorSlotReflect");

            image.SetStretchMode(StretchMode.WidthAndHeight);
            image.SetAllAnchors(true);

            group.Add(colorButton);

            group.Add(image);

            Add(group);
            CellSpacing = 5;
            SetItemHeight(68, isLast);
            SetStretchMode(StretchMode.WidthAndHeight);
        }

        protected override void SelectionChange(bool selected)
        {

        }

        /// <summary>
        /// Once attached, narrows the item to the parent's width minus 1.1 × the scrollbar width,
        /// e.g. 300 − 20 × 1.1 = 278.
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


    /// <summary>
    /// Selects which picker group is shown; OnColorPickerModeButtonToggled flips between them.
    /// </summary>
    public enum ColorPickerModes
    {
        RadialPicker,
        PalettePicker
    }
}
