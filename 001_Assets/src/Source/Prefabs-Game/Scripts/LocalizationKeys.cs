/// <summary>
/// Holds fixed dotted string keys as static readonly fields, grouped by UI element, so callers use
/// a field name instead of repeating the literal. Being readonly rather than const, the values are
/// set when the class initializes and cannot be used as switch case labels or attribute arguments.
/// </summary>
public class LocalizationKeys
{
    public static readonly string SKIN = "Skin";

    // Popups
    public static readonly string POPUP_TABLE_ROW_STYLE = "Popup.TableRow.Style";
    public static readonly string POPUP_TABLE_TEXT_1C_STYLE = "Popup.TableText1C.Style";
    public static readonly string POPUP_TABLE_TEXT_2C_STYLE = "Popup.TableText2C.Style";
    /// <summary>
    /// Ready and not-ready client states each have their own key.
    /// </summary>
    public static readonly string POPUP_CLIENT_STATUS_READY_STYLE = "Popup.ClientStatus.Ready.Style";
    public static readonly string POPUP_CLIENT_STATUS_NOTREADY_STYLE = "Popup.ClientStatus.NotReady.Style";

    // Toasts
    public static readonly string TOAST_BACKGROUND_STYLE_LEFT = "Toast.Background.Left";
    public static readonly string TOAST_BACKGROUND_STYLE_RIGHT = "Toast.Background.Right";

    // Dialogs
    public static readonly string DIALOG_TITLE_STYLE = "Dialog.Title";
    /// <summary>
    /// The field name says Text but the key says Message, so a search for one will not find the
    /// other.
    /// </summary>
    public static readonly string DIALOG_TEXT_STYLE = "Dialog.Message";
    public static readonly string DIALOG_BACKGROUND_STYLE = "Dialog.Background";

    // The base popup button style
    public static readonly string POPUP_BUTTON_STYLE = "Popup.Button";

    public static readonly string GRID_ITEM_SELECTED_STYLE = "Grid.Item.Selected";
    public static readonly string GRID_ITEM_NORMAL_STYLE = "Grid.Item.Normal";

    public static readonly string VINYL_PANEL_TITLE_STYLE = "VinylPanel.Title";
    public static readonly string VINYL_PANEL_INSTOCK_STYLE = "VinylPanel.InStock";
    public static readonly string VINYL_PANEL_OUTSTOCK_STYLE = "VinylPanel.OutStock";

    public static readonly string RADIAL_PICKER_BACKGROUND = "RadialPicker.Background";
    /// <summary>
    /// The slider and its thumb have separate keys.
    /// </summary>
    public static readonly string RADIAL_PICKER_HORIZONTAL_SLIDER = "RadialPicker.HorizontalSlider";
    public static readonly string RADIAL_PICKER_HORIZONTAL_SLIDER_THUMB = "RadialPicker.HorizontalSliderThumb";
}
