/*
 * Lays out and animates the options screen of a ContentContext. Enter slides the options title to
 * a left offset of zero and fades in the misc, controls and page indicator panels. It then places
 * ten language buttons on a five-by-two grid and two mode buttons in a row, all with equal gaps,
 * and turns measured pixels into layout units through the shared static factor. Exit fades those
 * panels and the social panel out and slides the title off to the left, hiding it once the slide
 * ends. GetController returns a new ContentOptionsController on each call.
 */
using RenreTo.GUI;

public class ContentOptionsState : IState
{
    #region Constructor
    public ContentOptionsState()
    {

    }
    #endregion

    #region
    /// <summary>
    /// Ratio of the relative layout height to the screen height in pixels, used to turn measured
    /// pixel distances into offset units; for example, a relative height of 720 on a 1440-pixel
    /// screen gives 0.5. Being static, it is computed once, when the class is first used, not on
    /// each Enter.
    /// </summary>
    private static float factor = (float)RenreTo.GUI.GUIManager.RelativeHeight / (float)RenreTo.GUI.GUIManager.GetScreenHeight();
    #endregion

    #region Public Methods
    public void Enter(StateContext context, IState fromState)
    {
        // Any context other than ContentContext makes Enter do nothing.
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label optionsTitle = content.GetOptionsTitle();
        optionsTitle.SetVisibility(Visibility.VISIBLE);
        optionsTitle.SetWidgetAnimation(new OffsetsAnimation(
            optionsTitle.GetOffsets(),
            new Widget.Offsets(optionsTitle.GetOffsets()) { Left = new Widget.Measure(0) },
            0.5f), null);
        content.GetOptionsMiscPanels().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
        content.GetOptionsControlsPanels().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
        content.GetOptionsPageIndicator().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
        // Grid spacing is measured from the language controls group. Its height is reduced by 9
        // pixels before the vertical gaps are worked out, and the Spanish button's width is used
        // as the size of every button in both directions.
        float width = content.GetOptionsMiscPanels().Get<Group>("LanguagePanel/Controls").GetWidthInPixels();
        float height = content.GetOptionsMiscPanels().Get<Group>("LanguagePanel/Controls").GetHeightInPixels() - 9f;
        float buttonSize = content.GetOptionsLanguageSpanish().GetWidthInPixels();
        // Five columns leave six equal gaps: with width 600 and buttonSize 100, leftOffset is (600
        // - 500) / 6 ≈ 16.7, so column k starts at k gaps plus k - 1 buttons; column 3 starts at 3
        // × 16.7 + 200 = 250 pixels.
        float leftOffset = (width - buttonSize * 5) / 6;
        // Two rows leave three equal vertical gaps, so row 2 starts at two gaps plus one button
        // height.
        float topOffset = (height - buttonSize * 2) / 3;
        //Spanish
        content.GetOptionsLanguageSpanish().SetLeftOffset((leftOffset * 1 + buttonSize * 0) * factor);
        content.GetOptionsLanguageSpanish().SetTopOffset((topOffset * 1 + buttonSize * 0) * factor);
        //Portuguese
        content.GetOptionsLanguagePortuguese().SetLeftOffset((leftOffset * 2 + buttonSize * 1) * factor);
        content.GetOptionsLanguagePortuguese().SetTopOffset((topOffset * 1 + buttonSize * 0) * factor);
        //Italian
        content.GetOptionsLanguageItalian().SetLeftOffset((leftOffset * 3 + buttonSize * 2) * factor);
        content.GetOptionsLanguageItalian().SetTopOffset((topOffset * 1 + buttonSize * 0) * factor);
        //German
        content.GetOptionsLanguageGerman().SetLeftOffset((leftOffset * 4 + buttonSize * 3) * factor);
        content.GetOptionsLanguageGerman().SetTopOffset((topOffset * 1 + buttonSize * 0) * factor);
        //Korean
        content.GetOptionsLanguageKorean().SetLeftOffset((leftOffset * 5 + buttonSize * 4) * factor);
        content.GetOptionsLanguageKorean().SetTopOffset((topOffset * 1 + buttonSize * 0) * factor);
        //Japanese
        content.GetOptionsLanguageJapanese().SetLeftOffset((leftOffset * 1 + buttonSize * 0) * factor);
        content.GetOptionsLanguageJapanese().SetTopOffset((topOffset * 2 + buttonSize * 1) * factor);
        //French
        content.GetOptionsLanguageFrench().SetLeftOffset((leftOffset * 2 + buttonSize * 1) * factor);
        content.GetOptionsLanguageFrench().SetTopOffset((topOffset * 2 + buttonSize * 1) * factor);
        //Chinese
        content.GetOptionsLanguageChinese().SetLeftOffset((leftOffset * 3 + buttonSize * 2) * factor);
        content.GetOptionsLanguageChinese().SetTopOffset((topOffset * 2 + buttonSize * 1) * factor);
        //English
        content.GetOptionsLanguageEnglish().SetLeftOffset((leftOffset * 4 + buttonSize * 3) * factor);
        content.GetOptionsLanguageEnglish().SetTopOffset((topOffset * 2 + buttonSize * 1) * factor);
        //Vietnamese
        content.GetOptionsLanguageVietnamese().SetLeftOffset((leftOffset * 5 + buttonSize * 4) * factor);
        content.GetOptionsLanguageVietnamese().SetTopOffset((topOffset * 2 + buttonSize * 1) * factor);

		// The player panel's fade-in is given 0, unlike the 0.5 used for the panels above.
		content.GetPlayerPanel().SetWidgetAnimation(new FadeInAnimation(0), null);

		// The back and asphalt buttons share the language grid's width but use their own button
		// width. Two buttons leave three equal gaps, so with width 600 and buttonWidth 200 the gap
		// is 66.7 and the second button starts at 266.7 pixels.
		float buttonWidth = content.GetOptionsBackMode().GetWidthInPixels();
        leftOffset = (width - buttonWidth * 2) / 3;
        content.GetOptionsBackMode().SetLeftOffset((leftOffset * 1 + buttonWidth * 0) * factor);
		content.GetOptionsBackMode().SetAnchors(new Widget.Anchors(true, false, true, false));
		content.GetOptionsAsphaltMode().SetLeftOffset((leftOffset * 2 + buttonWidth * 1) * factor);
		content.GetOptionsAsphaltMode().SetAnchors(new Widget.Anchors(true, false, true, false));
	}

    public void Exit(StateContext context, IState toState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label optionsTitle = content.GetOptionsTitle();
        Widget.Offsets fromOffsets = optionsTitle.GetOffsets();
        // The exit target is a left offset of minus the title's own width, one full title width to
        // the left of zero.
        Widget.Offsets toOffsets = new Widget.Offsets(fromOffsets) { Left = new Widget.Measure(-optionsTitle.GetWidth().Value) };
        content.GetOptionsMiscPanels().SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
        content.GetOptionsControlsPanels().SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
        content.GetOptionsPageIndicator().SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
        content.GetSocialPanel().SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
        // Visibility becomes GONE only in the callback passed to the animation, so the title stays
        // visible while it slides out.
        optionsTitle.SetWidgetAnimation(new OffsetsAnimation(
            fromOffsets,
            toOffsets,
            0.5f,
            () => optionsTitle.SetVisibility(Visibility.GONE)),
            null);
        // The vehicle info is shown again only when leaving for the garage.
        if (toState is ContentGarageState)
        {
            VehicleInfo.Instance.Show();
        }
    }

    public IStateController GetController()
    {
        return new ContentOptionsController();
    }
    #endregion
}
