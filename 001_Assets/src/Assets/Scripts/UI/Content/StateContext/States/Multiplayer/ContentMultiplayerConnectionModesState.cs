/*
 * Multiplayer connection-modes screen state that also resets the multiplayer race settings. Enter
 * slides the title in and fades in the connection-modes panel when it exists. Coming from
 * ContentMainState, it also marks pink slips as off by setting the Yes data to false and the No
 * data to true. Exit slides the title out and fades the panel. Going back to ContentMainState, it
 * restores the default look and values of the connection, track, pink-slip and bet-cash widgets,
 * so a later visit starts from the same defaults.
 */
using UnityEngine;
using RenreTo.GUI;

public class ContentMultiplayerConnectionModesState : IState
{
    #region Public Methods

    public void Enter(StateContext context, IState fromState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label connectionModesTitle = content.GetMultiplayerConnectionModesTitle();
        connectionModesTitle.SetVisibility(Visibility.VISIBLE);
        connectionModesTitle.SetWidgetAnimation(new OffsetsAnimation(
            connectionModesTitle.GetOffsets(),
            new Widget.Offsets(connectionModesTitle.GetOffsets()) { Left = new Widget.Measure(0) },
            0.5f), null);
        Group connectionModesPanel = content.GetMultiplayerConnectionModesPanel();
        // The panel getter may return null, in which case the fade is skipped instead of failing;
        // the title is used without such a check.
        if (connectionModesPanel != null)
        {
            connectionModesPanel.SetWidgetAnimation(new FadeInAnimation(0.15f, 0.5f), null);
        }
        // The pink-slip data is reset only when arriving from the main state; arriving from any
        // other state keeps the current values.
        if (fromState is ContentMainState)
        {
            content.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton().SetData(false);
            content.GetMultiplayerRaceSettingsPinkSlipsPanelNoButton().SetData(true);
        }
    }

    public void Exit(StateContext context, IState toState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label connectionModesTitle = content.GetMultiplayerConnectionModesTitle();
        Widget.Offsets fromOffsets = connectionModesTitle.GetOffsets();
        Widget.Offsets toOffsets = new Widget.Offsets(fromOffsets) { Left = new Widget.Measure(-connectionModesTitle.GetWidth().Value) };
        connectionModesTitle.SetWidgetAnimation(new OffsetsAnimation(
            fromOffsets,
            toOffsets,
            0.5f,
            () => connectionModesTitle.SetVisibility(Visibility.GONE)),
            null);
        Group connectionModesPanel = content.GetMultiplayerConnectionModesPanel();
        if (connectionModesPanel != null)
        {
            // The panel fades out over 0.15 while the title slides for 0.5.
            connectionModesPanel.SetWidgetAnimation(new FadeOutAnimation(0.15f), null);
        }
        // This reset runs only on the way back to the main state, and each style is parsed from
        // its skin string again on every such exit.
        if (toState is ContentMainState)
        {
            // Connection modes buttons
            content.GetMultiplayerConnectionModesPanelTitle().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MainTitle"));
            content.GetMultiplayerConnectionModesPanelIcon().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:Black50"));
            content.GetMultiplayerConnectionModesPanelCreateNetworkGameButton().Get<Image>("CreateNetworkGameButton").SetColor(Color.white);
            content.GetMultiplayerConnectionModesPanelJoinNetworkGameButton().Get<Image>("JoinNetworkGameButton").SetColor(Color.black);
            // Racing modes buttons
            content.GetMultiplayerRaceSettingsTrackSelectorPanelIcon().SetData(0);
            content.GetMultiplayerRaceSettingsTrackSelectorPanelSimpleRaceMode().SetToggled(true);
            // Pink slips buttons
            content.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButton"));
            content.GetMultiplayerRaceSettingsPinkSlipsPanelYesButton().SetData(false);
            // The No button gets the pressed style and true data, matching the default that Enter
            // sets.
            content.GetMultiplayerRaceSettingsPinkSlipsPanelNoButton().SetStyle(GUIBinder.ParseStyle("GuiFinal/Skin:MessageBoxButtonPress"));
            content.GetMultiplayerRaceSettingsPinkSlipsPanelNoButton().SetData(true);
            // Bet's cash
            content.GetMultiplayerRaceSettingsBetCashPanelMoney().SetData(0);
        }
    }

    public IStateController GetController()
    {
        return new ContentMultiplayerConnectionModesController();
    }
    #endregion
}
