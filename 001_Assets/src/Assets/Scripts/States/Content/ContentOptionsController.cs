/*
 * Runs the options screen, which shows a misc panel and a controls panel side by side and scrolls
 * between them as two pages. Bind locks the orbital camera and loads the saved settings once into
 * systemInfo. It then wires the slider, toggle and drag events, sets every control from the saved
 * values, lays out the panels and subscribes to share events. Unbind removes that wiring and
 * unlocks the camera. All handlers write into the shared systemInfo and save it through
 * systemInfoDAO, so they depend on Bind having run first. Releasing a drag snaps to a page, and on
 * the controls page a connected joystick sets blockGameMode, which freezes the control-mode
 * toggles.
 */
using Fusion.Social;
using RenreTo.GUI;
using UnityEngine;
using Fusion;

public class ContentOptionsController : IStateController
{
    /// <summary>
    /// Converts screen pixels into the GUI's relative units; every Set...Offset and SetWidth call
    /// below multiplies by it. Both operands are cast to float so the ratio is not truncated: for
    /// example, 1024 / 2048 gives 0.5 where integer division would give 0. It is a static field, so
    /// the ratio is computed once when the class is first initialized.
    /// </summary>
    private static float SCALE_FACTOR_X = (float)GUIManager.RelativeWidth / (float)GUIManager.GetScreenWidth();
    private static float SCALE_FACTOR_Y = (float)GUIManager.RelativeHeight / (float)GUIManager.GetScreenHeight();

    /// <summary>
    /// Loads the settings in Bind and saves them from each handler that changes a setting.
    /// </summary>
    private SystemInfoDAO systemInfoDAO;
    /// <summary>
    /// The one in-memory settings object that every handler mutates before it calls Persist.
    /// </summary>
    private SystemInfo systemInfo;

    private ContentContext context;
    /// <summary>
    /// startOffset is the absolute left offset of the panels group when a touch began. totalWidth
    /// is the scrollable width given to the group. offset is the margin that centres the misc panel
    /// on screen, and it is also subtracted to get the page width.
    /// </summary>
    private float startOffset, totalWidth, offset;

    /// <summary>
    /// Set by OnTouchEnded when the controls page is shown while a joystick is connected; the four
    /// control-mode handlers do nothing while it is true.
    /// </summary>
    private bool blockGameMode = false;

    /// <summary>
    /// Returns without doing anything if the context is null or not a ContentContext, so no handler
    /// gets registered in that case.
    /// </summary>
    public void Bind(StateContext context)
    {
        if (context == null)
        {
            return;
        }
        this.context = context as ContentContext;
        if (this.context == null)
        {
            return;
        }

        // The camera stays locked while this screen is bound; Unbind sets Lock back to false.
        OrbitalCamera camera = (OrbitalCamera)UnityEngine.Object.FindObjectOfType(typeof(OrbitalCamera));
        camera.Lock = true;

        systemInfoDAO = new SystemInfoDAO();
        systemInfo = systemInfoDAO.GetSystemInfo();

        Slider musicSlider = this.context.GetOptionsMusicSlider();
        Slider soundSlider = this.context.GetOptionsFxSlider();
        Toggle kmphToggle = this.context.GetOptionsSpeedKMPH();
        Toggle mphToggle = this.context.GetOptionsSpeedMPH();
        Toggle backModeToggle = this.context.GetOptionsBackMode();
        Toggle asphaltModeToggle = this.context.GetOptionsAsphaltMode();
        Toggle spanishToggle = this.context.GetOptionsLanguageSpanish();
        Toggle portugueseToggle = this.context.GetOptionsLanguagePortuguese();
        Toggle italianToggle = this.context.GetOptionsLanguageItalian();
        Toggle germanToggle = this.context.GetOptionsLanguageGerman();
        Toggle koreanToggle = this.context.GetOptionsLanguageKorean();
        Toggle japaneseToggle = this.context.GetOptionsLanguageJapanese();
        Toggle frenchToggle = this.context.GetOptionsLanguageFrench();
        Toggle chineseToggle = this.context.GetOptionsLanguageChinese();
        Toggle englishToggle = this.context.GetOptionsLanguageEnglish();
        Toggle vietnameseToggle = this.context.GetOptionsLanguageVietnamese();
        Toggle tiltToSteerModeToggle = this.context.GetOptionsTiltToSteerMode();
        Toggle tiltAndIconsModeToggle = this.context.GetOptionsTiltAndIconsMode();
        Toggle onScreenControlsModeToggle = this.context.GetOptionsOnScreenControlsMode();
        Toggle tapToSteerModeToggle = this.context.GetOptionsTapToSteerMode();

        // Every subscription added here has a matching removal in Unbind. A handler left attached
        // would keep running against this controller after the state is left.
        musicSlider.OnValueChange += HandleMusicOnValueChange;
        musicSlider.OnTouchEnded += HandleMusicOnTouchEnded;

        soundSlider.OnValueChange += HandleFxOnValueChange;
        soundSlider.OnTouchEnded += HandleFxOnTouchEnded;

        kmphToggle.OnToggled += HandleSpeedKMPHOnToggled;
        mphToggle.OnToggled += HandleSpeedMPHOnToggled;

        // The unit toggles and the language toggles share HandleOnTouchEnded, which hands the
        // release on to the panels group.
        kmphToggle.OnTouchEnded += HandleOnTouchEnded;
        mphToggle.OnTouchEnded += HandleOnTouchEnded;

        backModeToggle.OnToggled += HandleBackModeOnToggled;
        asphaltModeToggle.OnToggled += HandleAsphaltModeModeOnToggled;

        spanishToggle.OnToggled += HandleLanguageOnToggled;
        portugueseToggle.OnToggled += HandleLanguageOnToggled;
        italianToggle.OnToggled += HandleLanguageOnToggled;
        germanToggle.OnToggled += HandleLanguageOnToggled;
        koreanToggle.OnToggled += HandleLanguageOnToggled;
        japaneseToggle.OnToggled += HandleLanguageOnToggled;
        frenchToggle.OnToggled += HandleLanguageOnToggled;
        chineseToggle.OnToggled += HandleLanguageOnToggled;
        englishToggle.OnToggled += HandleLanguageOnToggled;
        vietnameseToggle.OnToggled += HandleLanguageOnToggled;

        spanishToggle.OnTouchEnded += HandleOnTouchEnded;
        portugueseToggle.OnTouchEnded += HandleOnTouchEnded;
        italianToggle.OnTouchEnded += HandleOnTouchEnded;
        germanToggle.OnTouchEnded += HandleOnTouchEnded;
        koreanToggle.OnTouchEnded += HandleOnTouchEnded;
        japaneseToggle.OnTouchEnded += HandleOnTouchEnded;
        frenchToggle.OnTouchEnded += HandleOnTouchEnded;
        chineseToggle.OnTouchEnded += HandleOnTouchEnded;
        englishToggle.OnTouchEnded += HandleOnTouchEnded;
        vietnameseToggle.OnTouchEnded += HandleOnTouchEnded;

        // The control-mode toggles get their own touch-ended handlers, because each of them also
        // forces its own toggle back on.
        tiltToSteerModeToggle.OnToggled += HandleTiltToSteerModeOnToggled;
        tiltToSteerModeToggle.OnTouchEnded += HandleTiltToSteerModeOnTouchEnded;
        tiltAndIconsModeToggle.OnToggled += HandleTiltAndIconsModeOnToggled;
        tiltAndIconsModeToggle.OnTouchEnded += HandleTiltAndIconsModeOnTouchEnded;
        onScreenControlsModeToggle.OnToggled += HandleOnScreenControlsModeOnToggled;
        onScreenControlsModeToggle.OnTouchEnded += HandleOnScreenControlsModeOnTouchEnded;
        tapToSteerModeToggle.OnToggled += HandleTapToSteerModeOnToggled;
        tapToSteerModeToggle.OnTouchEnded += HandleTapToSteerModeOnTouchEnded;

        // The saved choice of each toggle group on first: a toggle set off below in a group with none on would stay on (and be saved)
        (systemInfo.MeasureUnit == SystemInfo.MeasureUnits.Metric ? kmphToggle : mphToggle).SetToggled(true);
        (systemInfo.CameraView == SystemInfo.CameraViews.Car ? backModeToggle : asphaltModeToggle).SetToggled(true);
        // The widget path ends in the enum name of the saved language, so the toggle found is the
        // one named after that language. The null check skips this step when nothing is found at
        // that path.
        Toggle languageToggle = this.context.GetOptionsMiscPanels().Get<Toggle>("LanguagePanel/Controls/OptionsLanguagesToggleGroup/" + systemInfo.Language);
        if (languageToggle != null)
        {
            languageToggle.SetToggled(true);
        }

        // Sliders start at the saved volumes. Each toggle below is then set on only when its
        // group's saved value equals that toggle's value, so a saved value matching one option
        // leaves that option on and its siblings off.
        musicSlider.SetCurrentValue(systemInfo.MusicVolume);
        soundSlider.SetCurrentValue(systemInfo.SoundVolume);
        kmphToggle.SetToggled(systemInfo.MeasureUnit == SystemInfo.MeasureUnits.Metric);
        mphToggle.SetToggled(systemInfo.MeasureUnit == SystemInfo.MeasureUnits.Imperial);
        backModeToggle.SetToggled(systemInfo.CameraView == SystemInfo.CameraViews.Car);
        asphaltModeToggle.SetToggled(systemInfo.CameraView == SystemInfo.CameraViews.Asphalt);
        // Enum.Parse turns the literal name into the matching SystemLanguage member, and it throws
        // ArgumentException if the name is not a member.
        spanishToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "Spanish"));
        portugueseToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "Portuguese"));
        italianToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "Italian"));
        germanToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "German"));
        koreanToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "Korean"));
        japaneseToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "Japanese"));
        frenchToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "French"));
        chineseToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "Chinese"));
        englishToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "English"));
        vietnameseToggle.SetToggled(systemInfo.Language == (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), "Vietnamese"));
        tiltToSteerModeToggle.SetToggled(systemInfo.ControlsMode == SystemInfo.ControlsModes.TiltToSteerMode);
        tiltAndIconsModeToggle.SetToggled(systemInfo.ControlsMode == SystemInfo.ControlsModes.TiltAndIconsMode);
        onScreenControlsModeToggle.SetToggled(systemInfo.ControlsMode == SystemInfo.ControlsModes.OnScreenControlsMode);
        tapToSteerModeToggle.SetToggled(systemInfo.ControlsMode == SystemInfo.ControlsModes.TapToSteerMode);

        VehicleInfo.Instance.Hide();

        Group panelsGroup =  this.context.GetOptionsPanels();

        // Half the spare screen width beside the misc panel. For example, a 1280-pixel screen with
        // an 800-pixel panel gives an offset of 240.
        offset = (GUIManager.GetScreenWidth() - this.context.GetOptionsMiscPanels().GetWidthInPixels()) * 0.5f;
        this.context.GetOptionsMiscPanels().SetLeftOffset(offset * SCALE_FACTOR_X);
        // Places the controls panel one panel width plus two margins from the left. With the
        // numbers above and an 800-pixel controls panel, that is 240 * 2 + 800 = 1280, exactly one
        // screen to the right.
        this.context.GetOptionsControlsPanels().SetLeftOffset(((offset * 2) + this.context.GetOptionsControlsPanels().GetWidthInPixels()) * SCALE_FACTOR_X);
        // The group holds both pages: with the same numbers, (1280 - 240) * 2 = 2080 pixels.
        totalWidth = (GUIManager.GetScreenWidth() - offset) * 2;
        panelsGroup.SetWidth(totalWidth * SCALE_FACTOR_X);

        // Sets the initial visibility of the children for the starting scroll position, before any
        // drag happens.
        Clip(panelsGroup);

        panelsGroup.OnDrag += OnDrag;
        panelsGroup.OnTouchBegan += OnTouchBegan;
        panelsGroup.OnTouchEnded += OnTouchEnded;

        // Unbind removes this subscription with the same type argument.
        EventBus.Instance.Subscribe<ShareEvent>(this);
    }

    /// <summary>
    /// Works on the context that Bind stored; the argument is only checked for null.
    /// </summary>
    public void Unbind(StateContext context)
    {
        if (context == null)
        {
            return;
        }

        OrbitalCamera camera = (OrbitalCamera)UnityEngine.Object.FindObjectOfType(typeof(OrbitalCamera));
        camera.Lock = false;

        Slider musicSlider = this.context.GetOptionsMusicSlider();
        Slider soundSlider = this.context.GetOptionsFxSlider();
        Toggle kmphToggle = this.context.GetOptionsSpeedKMPH();
        Toggle mphToggle = this.context.GetOptionsSpeedMPH();
        Toggle backModeToggle = this.context.GetOptionsBackMode();
        Toggle asphaltModeToggle = this.context.GetOptionsAsphaltMode();

        Toggle spanishToggle = this.context.GetOptionsLanguageSpanish();
        Toggle portugueseToggle = this.context.GetOptionsLanguagePortuguese();
        Toggle italianToggle = this.context.GetOptionsLanguageItalian();
        Toggle germanToggle = this.context.GetOptionsLanguageGerman();
        Toggle koreanToggle = this.context.GetOptionsLanguageKorean();
        Toggle japaneseToggle = this.context.GetOptionsLanguageJapanese();
        Toggle frenchToggle = this.context.GetOptionsLanguageFrench();
        Toggle chineseToggle = this.context.GetOptionsLanguageChinese();
        Toggle englishToggle = this.context.GetOptionsLanguageEnglish();
        Toggle vietnameseToggle = this.context.GetOptionsLanguageVietnamese();
        Toggle tiltToSteerModeToggle = this.context.GetOptionsTiltToSteerMode();
        Toggle tiltAndIconsModeToggle = this.context.GetOptionsTiltAndIconsMode();
        Toggle onScreenControlsModeToggle = this.context.GetOptionsOnScreenControlsMode();
        Toggle tapToSteerModeToggle = this.context.GetOptionsTapToSteerMode();

        musicSlider.OnValueChange -= HandleMusicOnValueChange;
        musicSlider.OnTouchEnded -= HandleMusicOnTouchEnded;

        soundSlider.OnValueChange -= HandleFxOnValueChange;
        soundSlider.OnTouchEnded -= HandleFxOnTouchEnded;

        kmphToggle.OnToggled -= HandleSpeedKMPHOnToggled;
        mphToggle.OnToggled -= HandleSpeedMPHOnToggled;

        kmphToggle.OnTouchEnded -= HandleOnTouchEnded;
        mphToggle.OnTouchEnded -= HandleOnTouchEnded;

        backModeToggle.OnToggled -= HandleBackModeOnToggled;
        asphaltModeToggle.OnToggled -= HandleAsphaltModeModeOnToggled;

        spanishToggle.OnToggled -= HandleLanguageOnToggled;
        portugueseToggle.OnToggled -= HandleLanguageOnToggled;
        italianToggle.OnToggled -= HandleLanguageOnToggled;
        germanToggle.OnToggled -= HandleLanguageOnToggled;
        koreanToggle.OnToggled -= HandleLanguageOnToggled;
        japaneseToggle.OnToggled -= HandleLanguageOnToggled;
        frenchToggle.OnToggled -= HandleLanguageOnToggled;
        chineseToggle.OnToggled -= HandleLanguageOnToggled;
        englishToggle.OnToggled -= HandleLanguageOnToggled;
        vietnameseToggle.OnToggled -= HandleLanguageOnToggled;

        spanishToggle.OnTouchEnded -= HandleOnTouchEnded;
        portugueseToggle.OnTouchEnded -= HandleOnTouchEnded;
        italianToggle.OnTouchEnded -= HandleOnTouchEnded;
        germanToggle.OnTouchEnded -= HandleOnTouchEnded;
        koreanToggle.OnTouchEnded -= HandleOnTouchEnded;
        japaneseToggle.OnTouchEnded -= HandleOnTouchEnded;
        frenchToggle.OnTouchEnded -= HandleOnTouchEnded;
        chineseToggle.OnTouchEnded -= HandleOnTouchEnded;
        englishToggle.OnTouchEnded -= HandleOnTouchEnded;
        vietnameseToggle.OnTouchEnded -= HandleOnTouchEnded;

        tiltToSteerModeToggle.OnToggled -= HandleTiltToSteerModeOnToggled;
        tiltToSteerModeToggle.OnTouchEnded -= HandleTiltToSteerModeOnTouchEnded;
        tiltAndIconsModeToggle.OnToggled -= HandleTiltAndIconsModeOnToggled;
        tiltAndIconsModeToggle.OnTouchEnded -= HandleTiltAndIconsModeOnTouchEnded;
        onScreenControlsModeToggle.OnToggled -= HandleOnScreenControlsModeOnToggled;
        onScreenControlsModeToggle.OnTouchEnded -= HandleOnScreenControlsModeOnTouchEnded;
        tapToSteerModeToggle.OnToggled -= HandleTapToSteerModeOnToggled;
        tapToSteerModeToggle.OnTouchEnded -= HandleTapToSteerModeOnTouchEnded;

        Group panelsGroup = this.context.GetOptionsPanels();

        panelsGroup.OnDrag -= OnDrag;
        panelsGroup.OnTouchBegan -= OnTouchBegan;
        panelsGroup.OnTouchEnded -= OnTouchEnded;

        EventBus.Instance.Unsubscribe<ShareEvent>(this);
        // Also detaches the platform-selection handler that OnShareEvent may have attached.
        // Removing a delegate that was never added leaves a C# event unchanged.
        this.context.GetSocialPanel().OnPlatformSelected -= HandleSocialPanelOnClick;
    }

    /// <summary>
    /// Bind and Unbind hold all the setup and teardown, so there is nothing to restore when a state
    /// change is cancelled.
    /// </summary>
    public void OnChangeStateCancelled()
    {
    }

    /// <summary>
    /// Leaving the options screen is never refused.
    /// </summary>
    public bool CanChangeToState()
    {
        return true;
    }

    /// <summary>
    /// Makes a child visible when its left or right edge, in screen coordinates, falls in [0,
    /// screen width). For example, on a 1280-pixel screen with the group at -1000, a child at 0
    /// that is 800 wide spans -1000 to -200 and is hidden.
    /// </summary>
    private void Clip(Group panelsGroup)
    {
        float panelsGroupOffset = panelsGroup.GetLeftOffset();
        foreach (Widget widget in panelsGroup.GetChildren())
        {
            float xMin = widget.GetLeftOffset() + panelsGroupOffset;
            float xMax = xMin + widget.GetWidthInPixels();
            widget.SetVisibility((xMin >= 0 && xMin < GUIManager.GetScreenWidth()) || (xMax >= 0 && xMax < GUIManager.GetScreenWidth()) ? Visibility.VISIBLE : Visibility.INVISIBLE);
        }
    }

    /// <summary>
    /// Drags that start on either volume slider are ignored, so moving a slider does not also
    /// scroll the pages.
    /// </summary>
    private void OnDrag(RenreTo.Gestures.DragEvent e)
    {
        string activeWidget = GUIManager.SharedInstance.ActiveWidget.GetName();
        if (activeWidget.Equals("MusicSlider") || activeWidget.Equals("FxSlider"))
        {
            return;
        }

        Group panelsGroup = this.context.GetOptionsPanels();

        // Clearing the animation stops any snap that is still running, so the finger takes over
        // from the current position.
        panelsGroup.SetWidgetAnimation(null, null);
        // Scales the touch movement by the ratio of frame time to touch time. A touch time of zero
        // is replaced by 1, which avoids a division by zero.
        float factor = (Time.deltaTime / (e.Touch.DeltaTime == 0 ? 1 : e.Touch.DeltaTime));
        // Clamps the group's left offset between 50 pixels to the right and totalWidth minus the
        // screen width plus 100 to the left. For example, with totalWidth 2080 on a 1280-pixel
        // screen, the lowest allowed value is -900.
        float newLeftOffset = Mathf.Max(Mathf.Min(panelsGroup.GetLeftOffset() + e.Touch.DeltaPosition.x * factor, 50), -totalWidth + GUIManager.GetScreenWidth() - 100);
        panelsGroup.SetLeftOffset(newLeftOffset * SCALE_FACTOR_X);

        // Visibility is recomputed on every drag step, so a panel appears as soon as one of its
        // edges enters the screen.
        Clip(panelsGroup);
    }

    private void OnTouchBegan(RenreTo.Gestures.TouchBeganEvent e)
    {
        string activeWidget = GUIManager.SharedInstance.ActiveWidget.GetName();
        if (activeWidget.Equals("MusicSlider") || activeWidget.Equals("FxSlider"))
        {
            return;
        }

        Group panelsGroup = this.context.GetOptionsPanels();

        // The absolute value lets OnTouchEnded compare distances and tell which way the pages
        // moved.
        startOffset = Mathf.Abs(panelsGroup.GetLeftOffset());
    }

    /// <summary>
    /// Snaps to a page when the finger lifts. The page width is the screen width minus offset. A
    /// move of more than a third of a page in either direction changes the page.
    /// </summary>
    private void OnTouchEnded(RenreTo.Gestures.TouchEndedEvent e)
    {
        string activeWidget = GUIManager.SharedInstance.ActiveWidget.GetName();
        if (activeWidget.Equals("MusicSlider") || activeWidget.Equals("FxSlider"))
        {
            return;
        }

        Group panelsGroup = this.context.GetOptionsPanels();

        float screenWidth = GUIManager.GetScreenWidth() - offset;
        float flickThreshold = screenWidth * 0.333f;
        // This local startOffset holds the target page index and hides the field of the same name.
        // Moving backward adds one third of a page before the floor division, and moving forward
        // adds two thirds. For example, with a 1040-pixel page, going forward from 0 to 400 gives
        // floor((400 + 692.6) / 1040) = 1. Stopping at 300 instead gives floor(992.6 / 1040) = 0.
        float startOffset = Mathf.FloorToInt((Mathf.Abs(panelsGroup.GetLeftOffset()) + (this.startOffset > Mathf.Abs(panelsGroup.GetLeftOffset()) ? flickThreshold : (2 * flickThreshold))) / screenWidth);
        float newLeftOffset = startOffset * screenWidth;

        // The animation copies the current offsets and replaces only Left, so the other offsets
        // are kept. Both callbacks passed to it re-run Clip.
        Widget.Offsets initialOffset = panelsGroup.GetOffsets();
        Widget.Offsets finalOffset = new Widget.Offsets(initialOffset);
        finalOffset.Left = new Widget.Measure(-newLeftOffset * SCALE_FACTOR_X, Widget.MeasureUnit.PIXELS);

        panelsGroup.SetWidgetAnimation(new OffsetsAnimation(initialOffset, finalOffset, 0.35f, () =>
        {
            Clip(panelsGroup);
        }, () =>
        {
            Clip(panelsGroup);
        }), null);

        this.context.GetOptionsPageIndicator().SetCurrentPage((int)startOffset);

        // With no joystick, or on the first page, the control modes are unblocked and the filter
        // over the controls panel is hidden.
        if (Input.GetJoystickNames().Length == 0 || (int)startOffset == 0)
        {
            blockGameMode = false;
            this.context.GetOptionsControlsPanelsFilter().SetVisibility(Visibility.INVISIBLE);
        }
        foreach (Widget widget in panelsGroup.GetChildren())
        {
            // On the controls page with a joystick connected, mode changes are blocked, the filter
            // is shown, and any open message box is closed before the notice is shown.
            if (Input.GetJoystickNames().Length > 0 && (int)startOffset == 1)
            {
                blockGameMode = true;
                this.context.GetOptionsControlsPanelsFilter().SetVisibility(Visibility.VISIBLE);
                Messagebox.Close();
                Messagebox.EnableTitleBar(true);
                Messagebox.Show("Gamepad connected", "A gamepad is connected, if you wish change the game mode, first disconnect the gamepad.", "Ok", null);
            }
        }
    }

    /// <summary>
    /// Handles releases on the unit and language toggles.
    /// </summary>
    private void HandleOnTouchEnded(RenreTo.Gestures.TouchEndedEvent e)
    {
        // HACK: This is so the OptionsPanels don't intercept the touch, do not remove
        if (this.context.GetOptionsPanels() != null)
        {
            this.context.GetOptionsPanels().PerformTouchEnded(e);
        }
    }

    /// <summary>
    /// Places the social panel, using fixed offsets that differ between phone and tablet, and
    /// refills it with the platforms that SocialManager returns. With several platforms, each share
    /// event toggles the panel: a hidden panel fades in over the player panel and starts listening
    /// for a choice, and a visible one fades out and stops listening. With exactly one platform, it
    /// goes straight to ContentShareState. With none, the panel is filled with nothing and no state
    /// change happens.
    /// </summary>
    private void OnShareEvent(object source, ShareEvent e)
    {
        if (!MobileUtils.IsTablet())
        {
            this.context.GetSocialPanel().SetTopOffset(88);
            this.context.GetSocialPanel().SetRightOffset(191);
        }
        else
        {
            this.context.GetSocialPanel().SetRightOffset(111);
        }

        this.context.GetSocialPanel().ClearPlatforms();

        this.context.GetSocialPanel().SetBackgroundVisible(true);
        this.context.GetSocialPanel().SetShankVisible(true);

        ISocialPlatform[] platforms = Singleton<SocialManager>.Instance.GetPlatforms(false);

        foreach (ISocialPlatform platform in platforms)
        {
            this.context.GetSocialPanel().AddPlatform(platform);
        }

        // No need to show social panel if there is only one platform
        if (platforms.Length > 1)
        {
            // The visibility is read before the new animations start. That check is what pairs
            // each += with a later -=, so at most one handler stays attached.
            if (this.context.GetSocialPanel().GetVisibility().Equals(Visibility.INVISIBLE))
            {
                this.context.GetPlayerPanel().SetWidgetAnimation(new FadeOutAnimation(0.0f), null);
                this.context.GetSocialPanel().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
                this.context.GetSocialPanel().OnPlatformSelected += HandleSocialPanelOnClick;
            }
            else
            {
                this.context.GetPlayerPanel().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
                this.context.GetSocialPanel().SetWidgetAnimation(new FadeOutAnimation(0.0f), null);
                this.context.GetSocialPanel().OnPlatformSelected -= HandleSocialPanelOnClick;
            }
        }
        else if (platforms.Length == 1)
        {
            this.context.SetState(new ContentShareState(platforms[0]));
        }
    }

    /// <summary>
    /// Choosing a platform in the social panel leaves this state for the share state of that
    /// platform.
    /// </summary>
    private void HandleSocialPanelOnClick(ISocialPlatform socialPlatform)
    {
        this.context.SetState(new ContentShareState(socialPlatform));
    }

    // Music Slider
    private void HandleMusicOnValueChange(float oldValue, float newValue)
    {
        // The filled width tracks the value over the slider's usable width, which is its width
        // minus 10 pixels, then subtracts 2 and never goes below 0. For example, with a 400-pixel
        // slider, a right value of 1 and a value of 0.5, the width is 0.5 * 390 - 2 = 193. A value
        // of 0 gives -2, which becomes 0.
        float width = Mathf.Max(0.0f, (newValue * (this.context.GetOptionsMusicSlider().GetWidthInPixels() - 10) / (this.context.GetOptionsMusicSlider().GetRightValue())) - 2);
        this.context.GetOptionsMusicSliderFw().SetWidth(width * SCALE_FACTOR_X);
        // The music volume is applied live while dragging but saved only in
        // HandleMusicOnTouchEnded.
        systemInfo.MusicVolume = this.context.GetOptionsMusicSlider().GetCurrentValue();
        MusicManager.Instance.SetMusicVolume(systemInfo.MusicVolume);
    }

    private void HandleMusicOnTouchEnded(RenreTo.Gestures.TouchEndedEvent e)
    {
        // Saves once per release rather than on every value change.
        this.systemInfoDAO.Persist(systemInfo);
        MusicManager.Instance.SetMusicVolume(systemInfo.MusicVolume);
    }

    // Fx Slider
    private void HandleFxOnValueChange(float oldValue, float newValue)
    {
        // Uses the same fill-width formula as the music slider, applied to the effects slider.
        float width = Mathf.Max(0.0f, (newValue * (this.context.GetOptionsFxSlider().GetWidthInPixels() - 10) / (this.context.GetOptionsFxSlider().GetRightValue())) - 2);
        this.context.GetOptionsFxSliderFw().SetWidth(width * SCALE_FACTOR_X);
        systemInfo.SoundVolume = this.context.GetOptionsFxSlider().GetCurrentValue();
        AudioFXs.Instance.SetSFXVolume(systemInfo.SoundVolume);
    }

    /// <summary>
    /// Plays the button sound when the slider is released, then saves the effects volume that
    /// HandleFxOnValueChange already applied.
    /// </summary>
    private void HandleFxOnTouchEnded(RenreTo.Gestures.TouchEndedEvent e)
    {
        AudioManager.Instance.PlaySecondaryButton();
        this.systemInfoDAO.Persist(systemInfo);
        AudioFXs.Instance.SetSFXVolume(systemInfo.SoundVolume);
    }

    // Speed
    private void HandleSpeedKMPHOnToggled(Toggle source)
    {
        AudioManager.Instance.PlaySecondaryButton();
        if (source.IsToggled())
        {
            systemInfo.MeasureUnit = SystemInfo.MeasureUnits.Metric;
            this.systemInfoDAO.Persist(systemInfo);
        }
    }

    private void HandleSpeedMPHOnToggled(Toggle source)
    {
        AudioManager.Instance.PlaySecondaryButton();
        if (source.IsToggled())
        {
            systemInfo.MeasureUnit = SystemInfo.MeasureUnits.Imperial;
            this.systemInfoDAO.Persist(systemInfo);
        }
    }

    // Camera Mode
    private void HandleBackModeOnToggled(Toggle source)
    {
        AudioManager.Instance.PlaySecondaryButton();
        if (source.IsToggled())
        {
            systemInfo.CameraView = SystemInfo.CameraViews.Car;
            this.systemInfoDAO.Persist(systemInfo);
        }
    }

    private void HandleAsphaltModeModeOnToggled(Toggle source)
    {
        AudioManager.Instance.PlaySecondaryButton();
        if (source.IsToggled())
        {
            systemInfo.CameraView = SystemInfo.CameraViews.Asphalt;
            this.systemInfoDAO.Persist(systemInfo);
        }
    }

    // Language
    private void HandleLanguageOnToggled(Toggle source)
    {
        AudioManager.Instance.PlaySecondaryButton();
        if (source.IsToggled())
        {
            systemInfo.Language = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), source.GetName());
            // The comparison with Localize.CurrentLanguage must run before that property is
            // overwritten below. Otherwise the two languages would always be equal and the
            // progress would never be set. The progress is only changed while achievement 28 is
            // not yet achieved.
            if (!Singleton<AchievementManager>.Instance.IsAchieved(28) && !Localize.Instance.CurrentLanguage.Equals(systemInfo.Language))
            {
                Singleton<AchievementManager>.Instance.SetProgress(28, 100);
                Singleton<AchievementManager>.Instance.SetProgress(24, Singleton<AchievementManager>.Instance.GetProgress(24) + 3.45);
            }
            Localize.Instance.CurrentLanguage = systemInfo.Language;
            systemInfoDAO.Persist(systemInfo);
            // The GUI text is refreshed for the new language only after the language has been
            // saved.
            GUIManager.SharedInstance.UpdateLanguage();
            ImprovementsPanel.Instance.RecalculateBuyButtonFontSize();
        }
    }

    // Controls Mode
    private void HandleTiltToSteerModeOnToggled(Toggle source)
    {
        if (!blockGameMode)
        {
            AudioManager.Instance.PlaySecondaryButton();
            if (source.IsToggled())
            {
                this.context.GetOptionsTiltAndIconsMode().SetToggled(false);
                this.context.GetOptionsOnScreenControlsMode().SetToggled(false);
                this.context.GetOptionsTapToSteerMode().SetToggled(false);
                systemInfo.ControlsMode = SystemInfo.ControlsModes.TiltToSteerMode;
                this.systemInfoDAO.Persist(systemInfo);
            }
        }
    }

    /// <summary>
    /// Forcing the toggle on when it is released means tapping the mode that is already selected
    /// cannot leave all four modes off. While blocked, it is not forced.
    /// </summary>
    private void HandleTiltToSteerModeOnTouchEnded(RenreTo.Gestures.TouchEndedEvent e)
    {
        if (!blockGameMode)
        {
            this.context.GetOptionsTiltToSteerMode().SetToggled(true);
        }

        // HACK: This is so the OptionsPanels don't intercept the touch, do not remove
        if (this.context.GetOptionsPanels() != null)
        {
            this.context.GetOptionsPanels().PerformTouchEnded(e);
        }
    }

    /// <summary>
    /// Same as the tilt-to-steer handler, with the three other modes switched off.
    /// </summary>
    private void HandleTiltAndIconsModeOnToggled(Toggle source)
    {
        if (!blockGameMode)
        {
            AudioManager.Instance.PlaySecondaryButton();
            if (source.IsToggled())
            {
                this.context.GetOptionsTiltToSteerMode().SetToggled(false);
                this.context.GetOptionsOnScreenControlsMode().SetToggled(false);
                this.context.GetOptionsTapToSteerMode().SetToggled(false);
                systemInfo.ControlsMode = SystemInfo.ControlsModes.TiltAndIconsMode;
                this.systemInfoDAO.Persist(systemInfo);
            }
        }
    }

    /// <summary>
    /// Same as HandleTiltToSteerModeOnTouchEnded, applied to the tilt-and-icons toggle.
    /// </summary>
    private void HandleTiltAndIconsModeOnTouchEnded(RenreTo.Gestures.TouchEndedEvent e)
    {
        if (!blockGameMode)
        {
            this.context.GetOptionsTiltAndIconsMode().SetToggled(true);
        }
        // HACK: This is so the OptionsPanels don't intercept the touch, do not remove
        if (this.context.GetOptionsPanels() != null)
        {
            this.context.GetOptionsPanels().PerformTouchEnded(e);
        }
    }

    /// <summary>
    /// Same pattern as the other mode handlers: this one selects and saves the on-screen controls
    /// mode.
    /// </summary>
    private void HandleOnScreenControlsModeOnToggled(Toggle source)
    {
        if (!blockGameMode)
        {
            AudioManager.Instance.PlaySecondaryButton();
            if (source.IsToggled())
            {
                this.context.GetOptionsTiltToSteerMode().SetToggled(false);
                this.context.GetOptionsTiltAndIconsMode().SetToggled(false);
                this.context.GetOptionsTapToSteerMode().SetToggled(false);
                systemInfo.ControlsMode = SystemInfo.ControlsModes.OnScreenControlsMode;
                this.systemInfoDAO.Persist(systemInfo);
            }
        }
    }

    /// <summary>
    /// Forces the on-screen controls toggle on unless blocked, then passes the release on to the
    /// panels group.
    /// </summary>
    private void HandleOnScreenControlsModeOnTouchEnded(RenreTo.Gestures.TouchEndedEvent e)
    {
        if (!blockGameMode)
        {
            this.context.GetOptionsOnScreenControlsMode().SetToggled(true);
        }
        // HACK: This is so the OptionsPanels don't intercept the touch, do not remove
        if (this.context.GetOptionsPanels() != null)
        {
            this.context.GetOptionsPanels().PerformTouchEnded(e);
        }
    }

    /// <summary>
    /// The last of the four mode handlers: it switches the other three off and saves the
    /// tap-to-steer mode.
    /// </summary>
    private void HandleTapToSteerModeOnToggled(Toggle source)
    {
        if (!blockGameMode)
        {
            AudioManager.Instance.PlaySecondaryButton();
            if (source.IsToggled())
            {
                this.context.GetOptionsTiltToSteerMode().SetToggled(false);
                this.context.GetOptionsTiltAndIconsMode().SetToggled(false);
                this.context.GetOptionsOnScreenControlsMode().SetToggled(false);
                systemInfo.ControlsMode = SystemInfo.ControlsModes.TapToSteerMode;
                this.systemInfoDAO.Persist(systemInfo);
            }
        }
    }

    /// <summary>
    /// Forces the tap-to-steer toggle on unless blocked, then passes the release on to the panels
    /// group.
    /// </summary>
    private void HandleTapToSteerModeOnTouchEnded(RenreTo.Gestures.TouchEndedEvent e)
    {
        if (!blockGameMode)
        {
            this.context.GetOptionsTapToSteerMode().SetToggled(true);
        }
        // HACK: This is so the OptionsPanels don't intercept the touch, do not remove
        if (this.context.GetOptionsPanels() != null)
        {
            this.context.GetOptionsPanels().PerformTouchEnded(e);
        }
    }
}
