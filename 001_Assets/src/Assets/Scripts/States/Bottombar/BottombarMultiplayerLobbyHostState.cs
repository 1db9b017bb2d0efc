/*
 * Bottom-bar state whose transitions change nothing on screen. GetController returns null instead
 * of a controller object.
 */
using UnityEngine;
using RenreTo.GUI;

public class BottombarMultiplayerLobbyHostState : IState {
	
	public BottombarMultiplayerLobbyHostState () {
	}

	public void Enter(StateContext context, IState fromState) {
		if (context == null) {
			return;
		}

		// Do nothing!
	}

	public void Exit(StateContext context, IState toState) {
		if (context == null) {
			return;
		}

		// Do nothing!
	}

	public IStateController GetController () {
		return null;
	}
}
