/*
 * Shows a slide-in panel with the selected vehicle's name, icon, top speed, 0–100 time and six
 * animated stat bars, each with an improvement extension. A single component is reached through
 * Instance, which reuses the first one found in the scene or creates a GameObject named
 * "__VehicleInfo" for it. Show must run before ShowImprovements and before any event arrives,
 * because it binds the JSON interface. Vehicle selection, shopping cart and purchase events
 * rebuild a VehicleImprovementHelper and set anyValueChanged. Update then eases the displayed
 * values toward the helper's values each frame until they settle, redrawing the bars.
 */
using RenreTo.GUI;
using System;
using UnityEngine;

public sealed class VehicleInfo : MonoBehaviour {
    
    /// <summary>
    /// Warning text logged by Instance when the scene holds more than one VehicleInfo component.
    /// </summary>
    private static readonly string WRN_MORE_THAN_ONE_OBJECT_FOUND = string.Format("More than one {0} found", typeof(VehicleInfo).Name);

    /// <summary>
    /// Relative layout width per screen pixel; UpdateGUI multiplies pixel positions by it to get
    /// back to layout units for SetLeftOffset. Both scale factors are computed once, when the class
    /// is first used.
    /// </summary>
    private static readonly float SCALE_FACTOR = (float)RenreTo.GUI.GUIManager.RelativeWidth / (float)RenreTo.GUI.GUIManager.GetScreenWidth();
    /// <summary>
    /// Screen pixels per relative layout height unit, used to scale font sizes: on a screen twice
    /// the relative height, a size of 40 becomes 80.
    /// </summary>
    private static float SCALE_FACTOR_Y = (float)RenreTo.GUI.GUIManager.GetScreenHeight() / (float)RenreTo.GUI.GUIManager.RelativeHeight;

    /// <summary>
    /// Multiplier on Time.deltaTime, used as the Lerp factor in UpdateGUI.
    /// </summary>
    private static readonly float ANIMATION_SPEED = 1f;

    public static VehicleInfo instance = null;
    /// <summary>
    /// Lazily resolves the single component: it reuses the first one found and warns if there are
    /// several, otherwise it creates a new GameObject carrying a VehicleInfo. The result is cached
    /// until Reset or OnDestroy clears it.
    /// </summary>
    public static VehicleInfo Instance {
        get {
            if (instance == null) {
                var objs = FindObjectsOfType(typeof(VehicleInfo)) as VehicleInfo[];
                if (objs.Length > 0) {
                    if (objs.Length > 1) {
                        Debug.LogWarning(WRN_MORE_THAN_ONE_OBJECT_FOUND);
                    }
                    instance = objs[0];
                } else {
                    var obj = new GameObject(string.Format("__{0}", typeof(VehicleInfo).Name), typeof(VehicleInfo));
                    instance = obj.GetComponent<VehicleInfo>();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Hides the current panel with its slide-out animation and drops the cached reference, so the
    /// next Instance access searches or creates again.
    /// </summary>
    public static void Reset() {
        if (instance != null) {
            instance.Hide();
        }
        instance = null;
    }

    private RenreTo.GUI.Container gui;
    private RenreTo.GUI.Group improvements;
    private RenreTo.GUI.Group info;
    private RenreTo.GUI.Label title;
    private RenreTo.GUI.Image logo;
    private RenreTo.GUI.Label accImprovement;
    private RenreTo.GUI.Label speedImprovement;
    private RenreTo.GUI.Label suspensionImprovement;
    private RenreTo.GUI.Label gripImprovement;
    private RenreTo.GUI.Label aeroImprovement;
    private RenreTo.GUI.Label nitroImprovement;
    private RenreTo.GUI.Label accBar;
    private RenreTo.GUI.Label speedBar;
    private RenreTo.GUI.Label suspensionBar;
    private RenreTo.GUI.Label gripBar;
    private RenreTo.GUI.Label aeroBar;
    private RenreTo.GUI.Label nitroBar;
    private RenreTo.GUI.Label accImprovementBar;
    private RenreTo.GUI.Label speedImprovementBar;
    private RenreTo.GUI.Label suspensionImprovementBar;
    private RenreTo.GUI.Label gripImprovementBar;
    private RenreTo.GUI.Label aeroImprovementBar;
    private RenreTo.GUI.Label nitroImprovementBar;
    private RenreTo.GUI.Label topSpeed;
    private RenreTo.GUI.Label acc;
    /// <summary>
    /// Vehicle being shown; it is null until the first VehicleSelectedEvent, and UpdateGUI does
    /// nothing while it is null.
    /// </summary>
    private Vehicle vehicle;

    /// <summary>
    /// Displayed stat values, eased toward the matching helper values each frame; the bar formulas
    /// treat these base values as 0..1 and nitro as 0..4.
    /// </summary>
    private float guiAcc;
    private float guiSpeed;
    private float guiSusp;
    private float guiGrip;
    private float guiAero;
    private float guiNitro;
    
    /// <summary>
    /// Displayed extra amounts from improvements, eased the same way and drawn as bars attached
    /// after the base bars.
    /// </summary>
    private float guiImprovedAcc;
    private float guiImprovedSpeed;
    private float guiImprovedSusp;
    private float guiImprovedGrip;
    private float guiImprovedAero;
    private float guiImprovedNitro;

    /// <summary>
    /// Set by each event handler; UpdateGUI keeps animating while it is true and clears it once the
    /// base values have settled.
    /// </summary>
    private bool anyValueChanged = false;

    /// <summary>
    /// Source of the target values; it is replaced, never mutated, on every event.
    /// </summary>
    VehicleImprovementHelper stats;

    void Awake() {
        // Cleared so that the first Show binds the interface.
        gui = null;
        // Subscriptions are made in Awake, so events can reach this component before Show has
        // built the panel.
        EventBus.Instance.Subscribe<VehicleSelectedEvent>(this);
        EventBus.Instance.Subscribe<ShoppingCartEvent>(this);
        EventBus.Instance.Subscribe<ItemBuyedEvent>(this);
    }

    void Update() {
        UpdateGUI();
    }

    /// <summary>
    /// Detaches and destroys the bound interface, and clears the static cache so Instance will not
    /// return this destroyed component.
    /// </summary>
    void OnDestroy() {
        if (gui != null) {
            gui.Detach();
            gui.Destroy();
        }
        gui = null;
        instance = null;
    }

    public void Show() {
        if (gui == null) {
            // Built once and reused. The widget fields are never assigned in this class, so they
            // depend on this binding.
            gui = GUIBinder.BindUi(this, "GUI/Json/Interface/VehicleInfo");
        }

        gui.SetVisibility(Visibility.Visible);
        title.GetStyle().fontSize = Mathf.CeilToInt(40 * SCALE_FACTOR_Y);

        // Phones get a shorter panel, 472 high, with no improvements group; the info group moves
        // to a top offset of 162 and gets larger text.
        if(!MobileUtils.IsTablet()){
            gui.SetHeight(472f);
            improvements.SetVisibility(Visibility.Gone);

            info.SetAnchors(new Widget.Anchors(true, true, false, true));
            info.SetTopOffset(162);
            info.SetHeight(100);

            #region resize font

            topSpeed.SetHeight(45);
            acc.SetHeight(45);

            topSpeed.GetStyle().fontSize = Mathf.CeilToInt(40 * SCALE_FACTOR_Y);
            acc.GetStyle().fontSize = Mathf.CeilToInt(40 * SCALE_FACTOR_Y);
            #endregion
        }

        // Slide-in: a copy of the current offsets with Left set to 0 pixels is animated to over
        // 0.25 seconds; Hide runs the reverse.
        var originalOffset = gui.GetOffsets();
        var newOffset = new Widget.Offsets(originalOffset);
        newOffset.Left = new Widget.Measure(0, Widget.MeasureUnit.Pixels);

        gui.SetWidgetAnimation(new OffsetsAnimation(originalOffset, newOffset, 0.25f), null);
    }
    /// <summary>
    /// Expects Show to have bound the gui. It enlarges the panel to 589 and lays out the rows 63
    /// units apart, with labels at 10, 73, 136, 199 and 262 and each bar 33 below its label.
    /// </summary>
    public void ShowImprovements() {
        gui.SetHeight(589);
        improvements.SetHeight(327);


        #region resize font
        accImprovement.SetTopOffset(10);
        accImprovement.SetHeight(27);
        accImprovement.GetStyle().fontSize = Mathf.CeilToInt(40 * SCALE_FACTOR_Y);

        accBar.SetTopOffset(43);
        accBar.SetWidth(337);
        accBar.SetHeight(21);
        accBar.GetStyle().fontSize = Mathf.CeilToInt(16 * SCALE_FACTOR_Y);

        accImprovementBar.SetTopOffset(43);
        accImprovementBar.SetHeight(21);

        speedImprovement.SetTopOffset(73);
        speedImprovement.SetHeight(27);
        speedImprovement.GetStyle().fontSize = Mathf.CeilToInt(40 * SCALE_FACTOR_Y);

        speedBar.SetTopOffset(106);
        speedBar.SetWidth(337);
        speedBar.SetHeight(21);
        speedBar.GetStyle().fontSize = Mathf.CeilToInt(16 * SCALE_FACTOR_Y);

        speedImprovementBar.SetTopOffset(106);
        speedImprovementBar.SetHeight(21);

        suspensionImprovement.SetTopOffset(136);
        suspensionImprovement.SetHeight(27);
        suspensionImprovement.GetStyle().fontSize = Mathf.CeilToInt(40 * SCALE_FACTOR_Y);

        suspensionBar.SetTopOffset(169);
        suspensionBar.SetWidth(337);
        suspensionBar.SetHeight(21);
        suspensionBar.GetStyle().fontSize = Mathf.CeilToInt(16 * SCALE_FACTOR_Y);

        suspensionImprovementBar.SetTopOffset(169);
        suspensionImprovementBar.SetHeight(21);

        gripImprovement.SetTopOffset(199);
        gripImprovement.SetHeight(27);
        gripImprovement.GetStyle().fontSize = Mathf.CeilToInt(40 * SCALE_FACTOR_Y);

        gripBar.SetTopOffset(232);
        gripBar.SetWidth(337);
        gripBar.SetHeight(21);
        gripBar.GetStyle().fontSize = Mathf.CeilToInt(16 * SCALE_FACTOR_Y);

        gripImprovementBar.SetTopOffset(232);
        gripImprovementBar.SetHeight(21);

        // The aero row is hidden, so nitro takes the 262 slot right after grip.
        aeroImprovement.SetVisibility(Visibility.Gone);
        aeroBar.SetVisibility(Visibility.Gone);
        aeroImprovementBar.SetVisibility(Visibility.Gone);

        nitroImprovement.SetTopOffset(262);
        nitroImprovement.SetHeight(27);
        nitroImprovement.GetStyle().fontSize = Mathf.CeilToInt(40 * SCALE_FACTOR_Y);

        nitroBar.SetTopOffset(295);
        nitroBar.SetWidth(337);
        nitroBar.SetHeight(21);
        nitroBar.GetStyle().fontSize = Mathf.CeilToInt(16 * SCALE_FACTOR_Y);

        nitroImprovementBar.SetTopOffset(295);
        nitroImprovementBar.SetHeight(21);
        #endregion

        // Fades the improvements group in, then re-anchors the info group.
        improvements.SetWidgetAnimation(new FadeInAnimation(0.5f), null);

        info.SetAnchors(new Widget.Anchors(false, true, true, true));
    }

    /// <summary>
    /// Does nothing if Show never bound the gui.
    /// </summary>
    public void Hide() {
        if (gui == null) {
            return;
        }
        var originalOffset = gui.GetOffsets();
        var newOffset = new Widget.Offsets(originalOffset);
        // Slides left by the panel's full width, moving it just off screen, and marks it Gone only
        // when the animation completes.
        newOffset.Left = new Widget.Measure(-gui.GetWidth().Value, Widget.MeasureUnit.Pixels);

        gui.SetWidgetAnimation(new OffsetsAnimation(originalOffset, newOffset, 0.25f, delegate {
            gui.SetVisibility(Visibility.Gone);
        }), null);
    }

    void UpdateGUI() {
        // Skips all work when no vehicle is selected or the values have settled, so idle frames
        // cost nothing.
        if (vehicle == null || !anyValueChanged) {
            return;
        }

        // Using deltaTime as the Lerp factor closes a fixed share of the remaining gap each frame,
        // about 1.7 percent at 60 fps. The values therefore approach their targets smoothly but
        // never quite reach them on their own.
        var speed = ANIMATION_SPEED * Time.deltaTime;

        guiAcc = Mathf.Lerp(guiAcc, stats.Acceleration, speed);
        guiImprovedAcc = Mathf.Lerp(guiImprovedAcc, stats.ImprovedAcceleration, speed);
        guiSpeed = Mathf.Lerp(guiSpeed, stats.Speed, speed);
        guiImprovedSpeed = Mathf.Lerp(guiImprovedSpeed, stats.ImprovedSpeed, speed);
        guiSusp = Mathf.Lerp(guiSusp, stats.Suspension, speed);
        guiImprovedSusp = Mathf.Lerp(guiImprovedSusp, stats.ImprovedSuspension, speed);
        guiGrip = Mathf.Lerp(guiGrip, stats.Grip, speed);
        guiImprovedGrip = Mathf.Lerp(guiImprovedGrip, stats.ImprovedGrip, speed);
        guiAero = Mathf.Lerp(guiAero, stats.Aerodynamic, speed);
        guiImprovedAero = Mathf.Lerp(guiImprovedAero, stats.ImprovedAerodynamic, speed);
        guiNitro = Mathf.Lerp(guiNitro, stats.Nitro, speed);
        guiImprovedNitro = Mathf.Lerp(guiImprovedNitro, stats.ImprovedNitro, speed);

        // Only the six base values are tested against the 0.01 threshold. Once all of them pass,
        // all twelve values snap exactly to their targets and the animation stops.
        if (Mathf.Abs(guiAcc - stats.Acceleration) < 0.01f && Mathf.Abs(guiSpeed - stats.Speed) < 0.01f && Mathf.Abs(guiSusp - stats.Suspension) < 0.01f && Mathf.Abs(guiGrip - stats.Grip) < 0.01f && Mathf.Abs(guiAero - stats.Aerodynamic) < 0.01f && Mathf.Abs(guiNitro - stats.Nitro) < 0.01f) {
            guiAcc = stats.Acceleration;
            guiImprovedAcc = stats.ImprovedAcceleration;
            guiSpeed = stats.Speed;
            guiImprovedSpeed = stats.ImprovedSpeed;
            guiSusp = stats.Suspension;
            guiImprovedSusp = stats.ImprovedSuspension;
            guiGrip = stats.Grip;
            guiImprovedGrip = stats.ImprovedGrip;
            guiAero = stats.Aerodynamic;
            guiImprovedAero = stats.ImprovedAerodynamic;
            guiNitro = stats.Nitro;
            guiImprovedNitro = stats.ImprovedNitro;
            anyValueChanged = false;
        }

        //PROGRESS BARS
        var val = 0.7f * guiAcc + 0.3f;
        // Base bars map a 0..1 stat to 30..100 percent of a 250-unit width: a stat of 0.5 gives
        // 0.65, so width 162.5 and text "65%".
        accBar.SetWidth(val * 250);
        accBar.SetText(Mathf.RoundToInt(100 * val) + "%");

        val = 0.7f * guiSpeed + 0.3f;
        speedBar.SetWidth(val * 250);
        speedBar.SetText(Mathf.RoundToInt(100 * val) + "%");

        val = 0.7f * guiSusp + 0.3f;
        suspensionBar.SetWidth(val * 250);
        suspensionBar.SetText(Mathf.RoundToInt(100 * val) + "%");


        val = 0.7f * guiGrip + 0.3f;
        gripBar.SetWidth(val * 250);
        gripBar.SetText(Mathf.RoundToInt(100 * val) + "%");

        val = 0.7f * guiAero + 0.3f;
        aeroBar.SetWidth(val * 250);
        aeroBar.SetText(Mathf.RoundToInt(100 * val) + "%");

        // Nitro ranges 0..4 and maps straight to 0..100 percent: nitro 2 gives 0.5, width 125 and
        // text "50%".
        val = guiNitro * 0.25f;
        nitroBar.SetWidth(val * 250);
        nitroBar.SetText(Mathf.RoundToInt(100 * val) + "%");

        //IMPROVEMENT BARS
        val = ((guiAcc + guiImprovedAcc > 1 ? 1 - guiAcc : guiImprovedAcc) * 0.7f);
        // The extension is capped so that base plus improvement never exceeds 1, and it uses the
        // base bar's 0.7 slope. For example, acceleration 0.8 with improvement 0.3 is capped to
        // 0.2, giving width 35, which fills exactly 250 with the 215-wide base bar.
        accImprovementBar.SetWidth(val * 250);
        // Placed at the base bar's right edge (left offset plus pixel width), converted back to
        // layout units with SCALE_FACTOR.
        accImprovementBar.SetLeftOffset((accBar.GetWidthInPixels() + accBar.GetLeftOffset()) * SCALE_FACTOR);


        val = ((guiSpeed + guiImprovedSpeed > 1 ? 1 - guiSpeed : guiImprovedSpeed) * 0.7f);
        speedImprovementBar.SetWidth(val * 250);
        speedImprovementBar.SetLeftOffset((speedBar.GetWidthInPixels() + speedBar.GetLeftOffset()) * SCALE_FACTOR);


        val = ((guiSusp + guiImprovedSusp > 1 ? 1 - guiSusp : guiImprovedSusp) * 0.7f);
        suspensionImprovementBar.SetWidth(val * 250);
        suspensionImprovementBar.SetLeftOffset((suspensionBar.GetWidthInPixels() + suspensionBar.GetLeftOffset())*SCALE_FACTOR);


        val = ((guiGrip + guiImprovedGrip > 1 ? 1 - guiGrip : guiImprovedGrip) * 0.7f);
        gripImprovementBar.SetWidth(val * 250);
        gripImprovementBar.SetLeftOffset((gripBar.GetWidthInPixels() + gripBar.GetLeftOffset())*SCALE_FACTOR);


        val = ((guiAero + guiImprovedAero > 1 ? 1 - guiAero : guiImprovedAero) * 0.7f);
        aeroImprovementBar.SetWidth(val * 250);
        aeroImprovementBar.SetLeftOffset((aeroBar.GetWidthInPixels() + aeroBar.GetLeftOffset()) * SCALE_FACTOR);


        // Nitro uses a cap of 4 and the 0.25 scale, matching its base bar.
        val = ((guiNitro + guiImprovedNitro > 4 ? 4 - guiNitro : guiImprovedNitro) * 0.25f);
        nitroImprovementBar.SetWidth(val * 250);
        nitroImprovementBar.SetLeftOffset((nitroBar.GetWidthInPixels() + nitroBar.GetLeftOffset()) * SCALE_FACTOR);
    }

    /// <summary>
    /// Replaces the shown vehicle and computes stats with no preview items; the bars animate from
    /// whatever values were displayed before.
    /// </summary>
    void OnVehicleSelectedEvent(object source, VehicleSelectedEvent e) {
        vehicle = e.Vehicle;
        stats = new VehicleImprovementHelper(vehicle);

        title.SetText(vehicle.Name.ToUpper());
        var texture = Resources.Load(vehicle.Icon, typeof(Texture2D)) as Texture2D;
        logo.SetImage(texture);
        // Fits the icon into a 250 by 116 box with integer math, keeping the aspect ratio: a
        // 500x200 icon becomes 250 by 100, and a 100x200 icon becomes 58 by 116.
        logo.SetHeight((texture.width > texture.height ? texture.height * 250 / texture.width : 116));
        logo.SetWidth((texture.width > texture.height ? 250 : texture.width * 116 / texture.height));

        // Top speed is converted with Constants.MS_TO_KMS and rounded to whole units; the
        // acceleration time is shown with two decimals.
        topSpeed.SetText(Localize.Instance.LocalizeKey("@{Vehicleinfo.Info.TopSpeed}")+" "+Mathf.RoundToInt(stats.TopSpeed * Constants.MS_TO_KMS) + " KM/H");
        acc.SetText(string.Format(Localize.Instance.LocalizeKey("@{Vehicleinfo.Info.Acceleration}")+" 0/100: {0:0.00} s", stats.AccTime));

        anyValueChanged = true;
    }


    /// <summary>
    /// Previews a cart item: stats are rebuilt with that item applied to the current vehicle, or
    /// with no items when the event carries none.
    /// </summary>
    void OnShoppingCartEvent(object source, ShoppingCartEvent e) {
        if (e.Item != null) {
            stats = new VehicleImprovementHelper(vehicle, new System.Collections.Generic.List<VehicleItem> { e.Item as VehicleItem });
        } else {
            stats = new VehicleImprovementHelper(vehicle);
        }

        topSpeed.SetText(Localize.Instance.LocalizeKey("@{Vehicleinfo.Info.TopSpeed}")+" "+Mathf.RoundToInt(stats.TopSpeed * Constants.MS_TO_KMS) + " KM/H");
        acc.SetText(string.Format(Localize.Instance.LocalizeKey("@{Vehicleinfo.Info.Acceleration}")+" 0/100: {0:0.00} s", stats.AccTime));
        anyValueChanged = true;
    }

    void OnItemBuyedEvent(object source, ItemBuyedEvent e) {
        // Purchases of anything other than a VehicleItem leave the panel unchanged.
        if (!(e.Item is VehicleItem)) {
            return;
        }
        // Rebuilt with no preview item, so the bars settle on the values the helper computes for
        // the vehicle after the purchase.
        stats = new VehicleImprovementHelper(vehicle);

        topSpeed.SetText(Localize.Instance.LocalizeKey("@{Vehicleinfo.Info.TopSpeed}")+" "+Mathf.RoundToInt(stats.TopSpeed * Constants.MS_TO_KMS) + " KM/H");
        acc.SetText(string.Format(Localize.Instance.LocalizeKey("@{Vehicleinfo.Info.Acceleration}")+" 0/100: {0:0.00} s", stats.AccTime));
        anyValueChanged = true;

        // Logs the rebuilt stats.
        stats.Log();
    }
}
