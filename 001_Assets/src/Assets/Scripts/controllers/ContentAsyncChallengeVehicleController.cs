/*
 * Implements the state-controller contract with nothing beyond storing the context cast to
 * ContentContext on bind and unbind; it attaches no handlers and never blocks a state change.
 */
using UnityEngine;
using RenreTo.GUI;

public class ContentAsyncChallengeVehicleController : IStateController {
	private ContentContext cContext = null;
	
	public ContentAsyncChallengeVehicleController() {
	}

	public void Bind(StateContext context) {
		cContext = context as ContentContext;

		if (cContext == null) {
			return;
		}
	}

	public void Unbind(StateContext context) {
		cContext = context as ContentContext;

		if (cContext == null) {
			return;
		}
	}

	public void OnChangeStateCancelled() {
	}
	
	public bool CanChangeToState() {
		return true;
	}
}
