/*
 * Animates the multiplayer race-settings screen in and out of a ContentContext; any other
 * StateContext is ignored. Enter shows the title and slides it to a zero left offset, fades the
 * panel group in and pushes the first and third panels in from the screen edges. It then sets the
 * bet-cash money label's font to 70 layout units scaled to pixels and rounded up: a screen 1.25
 * times the relative height gives CeilToInt(87.5) = 88. Exit slides the title off past its own
 * width, hides it afterwards, and fades the panels out.
 */
using UnityEngine;
using RenreTo.GUI;

public class ContentMultiplayerRaceSettingsState : IState
{
    #region Member Variables
    /// <summary>
    /// These are height ratios in both directions, each computed once at construction.
    /// SCALE_FACTOR_Y scales layout sizes up to pixels, and REVERSE_SCALE_FACTOR_Y turns pixels
    /// into layout units.
    /// </summary>
    private float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;
    private float REVERSE_SCALE_FACTOR_Y = (float)GUIManager.RelativeHeight / (float)GUIManager.GetScreenHeight();
    #endregion

    #region Public Methods
    public void Enter(StateContext context, IState fromState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label raceSettingsTitle = content.GetMultiplayerRaceSettingsTitle();
        // The title is made visible before the slide starts so the motion is seen. The slide
        // begins at the title's current offsets, such as the negative width left by Exit.
        raceSettingsTitle.SetVisibility(Visibility.VISIBLE);
        raceSettingsTitle.SetWidgetAnimation(new OffsetsAnimation(
            raceSettingsTitle.GetOffsets(),
            new Widget.Offsets(raceSettingsTitle.GetOffsets()) { Left = new Widget.Measure(0) },
            0.5f), null);
        Group raceSettingsPanels = content.GetMultiplayerRaceSettingsPanels();
        if (raceSettingsPanels != null)
        {
            raceSettingsPanels.SetWidgetAnimation(new FadeInAnimation(0.15f, 0.5f), null);
            int i = 1;
            // The foreach casts each child to Group, so a child of any other type throws an
            // InvalidCastException.
            foreach (Group panel in raceSettingsPanels.GetChildren())
            {
                float space = (((float)GUIManager.GetScreenWidth() - (float)panel.GetWidthInPixels() * 3f) * 0.25f);
                if (i == 1)
                {
                    // The gap is in pixels and is scaled into layout units before it is set. A
                    // 120-pixel gap on a screen twice the relative height gives an offset of 60.
                    panel.SetLeftOffset(space * REVERSE_SCALE_FACTOR_Y);
                }
                else if (i == 3)
                {
                    panel.SetRightOffset(space * REVERSE_SCALE_FACTOR_Y);
                }
                ++i;
            }
        }
        // Bet's cash
        content.GetMultiplayerRaceSettingsBetCashPanelMoney().GetStyle().fontSize = Mathf.CeilToInt(70 * SCALE_FACTOR_Y);
    }

    public void Exit(StateContext context, IState toState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label raceSettingsTitle = content.GetMultiplayerRaceSettingsTitle();
        Widget.Offsets fromOffsets = raceSettingsTitle.GetOffsets();
        // Moving the left offset back by the full width puts the title's right edge where its left
        // edge began, taking it out of view.
        Widget.Offsets toOffsets = new Widget.Offsets(fromOffsets) { Left = new Widget.Measure(-raceSettingsTitle.GetWidth().Value) };
        raceSettingsTitle.SetWidgetAnimation(new OffsetsAnimation(
            fromOffsets,
            toOffsets,
            0.5f,
            () => raceSettingsTitle.SetVisibility(Visibility.GONE)),
            null);
        Group raceSettingsPanels = content.GetMultiplayerRaceSettingsPanels();
        if (raceSettingsPanels != null)
        {
            raceSettingsPanels.SetWidgetAnimation(new FadeOutAnimation(0.15f), null);
        }
    }

    /// <summary>
    /// Returns a new controller instance on every call.
    /// </summary>
    public IStateController GetController()
    {
        return new ContentMultiplayerRaceSettingsController();
    }
    #endregion
}
