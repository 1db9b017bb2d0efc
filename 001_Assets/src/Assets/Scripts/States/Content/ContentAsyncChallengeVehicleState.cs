/*
 * Content state for the async-challenge vehicle screen. Its only on-screen change is the title:
 * entry makes it visible and slides its left offset to zero, and exit slides it left by its own
 * width and destroys it. Both transitions also write a debug log line.
 */
using UnityEngine;
using RenreTo.GUI;

public class ContentAsyncChallengeVehicleState : IState {

	public ContentAsyncChallengeVehicleState () {
	}
	
	public void Enter(StateContext context, IState fromState) {
		Debug.Log ("ContentAsyncChallengeVehicleState->Enter");

		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}
		
		Label title = ctContext.GetAsyncChallengeVehicleTitle ();
		title.SetVisibility (Visibility.VISIBLE);
		
		Widget.Offsets originOffset = title.GetOffsets();
		Widget.Offsets destinationOffset = new Widget.Offsets(originOffset);
		// A left offset of zero is the title's shown position. Exit reverses this by moving the
		// offset to minus the title's width.
		destinationOffset.Left = new Widget.Measure(0f, Widget.MeasureUnit.Pixels);
		
		title.SetWidgetAnimation (new OffsetsAnimation (originOffset, destinationOffset, 0.5f));
	}

	public void Exit(StateContext context, IState toState) {
		Debug.Log ("ContentAsyncChallengeVehicleState->Exit");

		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}
		
		Label title = ctContext.GetAsyncChallengeVehicleTitle ();
		
		Widget.Offsets originOffset = title.GetOffsets();
		Widget.Offsets destinationOffset = new Widget.Offsets(originOffset);
		destinationOffset.Left = new Widget.Measure(-title.GetWidth().Value, Widget.MeasureUnit.Pixels);
		// The delegate that destroys the title is passed to SetWidgetAnimation together with the
		// animation.
		title.SetWidgetAnimation (new OffsetsAnimation (originOffset, destinationOffset, 0.5f), delegate { title.SetVisibility(Visibility.DESTROY);});
	}

	public IStateController GetController () {
		return new ContentAsyncChallengeVehicleController ();
	}
}
