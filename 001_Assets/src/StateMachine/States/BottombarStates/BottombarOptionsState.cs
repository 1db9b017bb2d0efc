/*
 * Runs the bottom bar's options state. Entering animates the panel background's bottom offset to
 * minus its own pixel height over 0.75 seconds. Leaving animates it back to zero over 0.35
 * seconds.
 */
using RenreTo.GUI;
using UnityEngine;

public class BottombarOptionsState : IState
{
    public void Enter(StateContext context, IState fromState)
    {
        if (context == null)
            return;

        this.context = context as BottombarContext;
        if (this.context == null)
            return;

        Label panelBg = this.context.GetPanelBg();
        Widget.Offsets initialPosition = panelBg.GetOffsets();
        // The current offsets are copied so that only the bottom edge changes and the other three
        // sides keep their values.
        Widget.Offsets finalPosition   = new Widget.Offsets(initialPosition);
        
        // Example: a 120-pixel-high panel animates its bottom offset from its current value to
        // -120 pixels.
        float cellHeight =  panelBg.GetHeightInPixels();

        finalPosition.Bottom = new Widget.Measure(-cellHeight, Widget.MeasureUnit.PIXEL);

        panelBg.SetWidgetAnimation(new OffsetsAnimation(initialPosition, finalPosition, 0.75f), null);
    }

    public void Exit(StateContext context, IState toState)
    {
        if (context == null)
            return;

        BottombarContext bottombarContext = context as BottombarContext;
        if (bottombarContext == null)
            return;

        Label panelBg = this.context.GetPanelBg();
        Widget.Offsets initialPosition = panelBg.GetOffsets();
        Widget.Offsets finalPosition   = new Widget.Offsets(initialPosition);
        
        // Zero puts the bottom edge back where Enter started it, assuming it began at zero.
        finalPosition.Bottom = new Widget.Measure(0.0f, Widget.MeasureUnit.PIXEL);
        
        panelBg.SetWidgetAnimation(new OffsetsAnimation(initialPosition, finalPosition, 0.35f), null);
    }

    public IStateController GetController()
    {
        return new BottombarOptionsController();
    }

    private BottombarContext context;
}
