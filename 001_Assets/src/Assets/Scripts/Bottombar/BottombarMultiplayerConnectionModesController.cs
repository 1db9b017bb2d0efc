/*
 * Bottom bar controller for the multiplayer connection-mode step. Bind hooks the Next button,
 * shrinks its font to fit and subscribes to MultiplayerConnectionModeSelectedEvent; Unbind removes
 * the click hook and the subscription. Clicking Next moves the bar to the race-settings state.
 */
using RenreTo.GUI;
using UnityEngine;

public class BottombarMultiplayerConnectionModesController : IStateController
{
    private BottombarContext bbContext;
    /// <summary>
    /// Ratio of the current screen height to the GUI's reference height, computed once when the
    /// type is first used, so later resolution changes are not picked up.
    /// </summary>
    private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;

    public BottombarMultiplayerConnectionModesController()
    {

    }

    public void Bind(StateContext context)
    {
        bbContext = context as BottombarContext;
        if (bbContext == null)
        {
            return;
        }

        bbContext.GetNextButton().OnClick += OnNextButtonClicked;
        ResizeFont(bbContext.GetNextButton());
        EventBus.Instance.Subscribe<MultiplayerConnectionModeSelectedEvent>(this);
    }

    public void Unbind(StateContext context)
    {
        bbContext = context as BottombarContext;
        if (bbContext == null)
        {
            return;
        }

        bbContext.GetNextButton().OnClick -= OnNextButtonClicked;
        EventBus.Instance.Unsubscribe<MultiplayerConnectionModeSelectedEvent>(this);
    }

    /// <summary>
    /// Scales the padding by the ratio and measures the button text. If the text is wider than 225
    /// scaled units on phones, or 160 on tablets, the font shrinks in proportion. Example: ratio
    /// 1.5, phone, font 30 and width 450 give ceil(337.5 × 30 / 450) = 23.
    /// </summary>
    private void ResizeFont(Button button)
    {
        float min = 0f, max = 0f;
        GUIStyle style = button.GetStyle();
        style.padding.left = Mathf.CeilToInt(4 * SCALE_FACTOR_Y);
        style.padding.right = Mathf.CeilToInt(7 * SCALE_FACTOR_Y);
        style.padding.top = Mathf.CeilToInt(3 * SCALE_FACTOR_Y);
        style.CalcMinMaxWidth(new GUIContent(button.GetText()), out min, out max);
        if (!MobileUtils.IsTablet())
        {
            if (max > 225 * SCALE_FACTOR_Y)
            {
                style.fontSize = Mathf.CeilToInt((225 * SCALE_FACTOR_Y * style.fontSize) / max);
            }
        }
        else
        {
            if (max > 160 * SCALE_FACTOR_Y)
            {
                style.fontSize = Mathf.CeilToInt((160 * SCALE_FACTOR_Y * style.fontSize) / max);
            }
        }
    }

    public void OnChangeStateCancelled()
    {

    }

    public bool CanChangeToState()
    {
        return true;
    }

    private void OnMultiplayerConnectionModeSelectedEvent(object source, MultiplayerConnectionModeSelectedEvent e)
    {

    }

    private void OnNextButtonClicked(Widget source)
    {
        bbContext.SetState(new BottombarMultiplayerRaceSettingsState());
    }
}
