/*
 * Bottom-bar state that slides the panel background down by its own height on entry and slides it
 * back to the bottom edge on exit. The context cast in Enter is kept in a field and read again in
 * Exit.
 */
using UnityEngine;
using RenreTo.GUI;

public class BottombarShareState : IState {

	/// <summary>
	/// Assigned in Enter and read by Exit, so Exit depends on Enter having run with a
	/// BottombarContext.
	/// </summary>
	private BottombarContext context;
	
	public BottombarShareState () {
	}
	
	public void Enter(StateContext context, IState fromState) {
		if (context == null) {
			return;
		}
		
		this.context = context as BottombarContext;
		
		if (this.context == null) {
			return;
		}
		
		Label panelBg = this.context.GetPanelBg();
		Widget.Offsets originOffset = panelBg.GetOffsets();
		Widget.Offsets destinationOffset = new Widget.Offsets(originOffset);
		// A negative bottom offset equal to the panel's pixel height moves it fully below its
		// resting place. Example: a 120 px panel ends at −120 px.
		destinationOffset.Bottom = new Widget.Measure(-panelBg.GetHeightInPixels(), Widget.MeasureUnit.Pixels);

		panelBg.SetWidgetAnimation (new OffsetsAnimation (originOffset, destinationOffset, 0.75F));
	}

	public void Exit(StateContext context, IState toState) {
		if (context == null) {
			return;
		}
		
		BottombarContext btContext = context as BottombarContext;
		
		if (btContext == null) {
			return;
		}

		Label panelBg = this.context.GetPanelBg();
		Widget.Offsets originOffset = panelBg.GetOffsets();
		Widget.Offsets destinationOffset = new Widget.Offsets(originOffset);
		// A bottom offset of zero returns the panel to its resting position, over a shorter 0.35 s
		// slide.
		destinationOffset.Bottom = new Widget.Measure(0f, Widget.MeasureUnit.Pixels);

		panelBg.SetWidgetAnimation (new OffsetsAnimation (originOffset, destinationOffset, 0.35f));
	}

	public IStateController GetController () {
		return new BottombarShareController ();
	}
}
