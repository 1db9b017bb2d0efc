/*
 * Animates the multiplayer lobby-host screen in and out of a ContentContext; any other
 * StateContext is ignored. Enter shows the title and slides its left offset to zero. It also fades
 * the panel group in and pushes the first and third child panels in from the screen edges. Exit
 * slides the title left by its own width, hides it when the slide ends, and fades the panels out.
 */
using UnityEngine;
using RenreTo.GUI;

public class ContentMultiplayerLobbyHostState : IState
{
    #region Member Variables
    /// <summary>
    /// Converts screen pixels into the layout's relative units. It is computed once when the state
    /// object is constructed, so it holds the screen height of that moment.
    /// </summary>
    private float REVERSE_SCALE_FACTOR_Y = (float)GUIManager.RelativeHeight / (float)GUIManager.GetScreenHeight();
    #endregion

    #region Public Methods

    public void Enter(StateContext context, IState fromState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label lobbyHostTitle = content.GetMultiplayerLobbyHostTitle();
        lobbyHostTitle.SetVisibility(Visibility.VISIBLE);
        lobbyHostTitle.SetWidgetAnimation(new OffsetsAnimation(
            lobbyHostTitle.GetOffsets(),
            new Widget.Offsets(lobbyHostTitle.GetOffsets()) { Left = new Widget.Measure(0) },
            0.5f), null);
        Group lobbyHostPanels = content.GetMultiplayerLobbyHostPanels();
        if (lobbyHostPanels != null)
        {
            lobbyHostPanels.SetWidgetAnimation(new FadeInAnimation(0.15f, 0.5f), null);
            int i = 1;
            foreach (Group panel in lobbyHostPanels.GetChildren())
            {
                // Splits the width left over by three panels into four equal gaps: both screen
                // edges and the two spaces between panels. For example, a 1920-pixel screen with
                // 480-pixel panels gives (1920 - 1440) * 0.25 = 120 pixels. It is recomputed from
                // each panel's own width.
                float space = (((float)GUIManager.GetScreenWidth() - (float)panel.GetWidthInPixels() * 3f) * 0.25f);
                // Only the first and third children get edge offsets. The second keeps its layout
                // position, and any child after the third is left untouched.
                if (i == 1)
                {
                    panel.SetLeftOffset(space * REVERSE_SCALE_FACTOR_Y);
                }
                else if (i == 3)
                {
                    panel.SetRightOffset(space * REVERSE_SCALE_FACTOR_Y);
                }
                ++i;
            }
        }

    }

    public void Exit(StateContext context, IState toState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label lobbyHostTitle = content.GetMultiplayerLobbyHostTitle();
        Widget.Offsets fromOffsets = lobbyHostTitle.GetOffsets();
        Widget.Offsets toOffsets = new Widget.Offsets(fromOffsets) { Left = new Widget.Measure(-lobbyHostTitle.GetWidth().Value) };
        // Visibility switches to GONE only in the completion callback, so the title stays drawn
        // until the slide ends. A later Enter slides back to zero from wherever this left it.
        lobbyHostTitle.SetWidgetAnimation(new OffsetsAnimation(
            fromOffsets,
            toOffsets,
            0.5f,
            () => lobbyHostTitle.SetVisibility(Visibility.GONE)),
            null);
        Group lobbyHostPanels = content.GetMultiplayerLobbyHostPanels();
        if (lobbyHostPanels != null)
        {
            lobbyHostPanels.SetWidgetAnimation(new FadeOutAnimation(0.15f), null);
        }
    }

    public IStateController GetController()
    {
        return new ContentMultiplayerLobbyHostController();
    }
    #endregion
}
