/*
 * Two top bar states for the async challenge settings and vehicle screens. They only write their
 * Enter and Exit calls to the Unity console and change no widgets. Each one returns a new
 * TopbarController from GetController.
 */
using UnityEngine;
using RenreTo.GUI;
public class TopbarAsyncChallengeSettingsState : IState
{
	public TopbarAsyncChallengeSettingsState()
	{

	}

	public void Enter(StateContext context, IState fromState)
	{
		Debug.Log ("TopbarAsyncChallengeSettingsState->Enter");
	}

	public void Exit(StateContext context, IState toState)
	{
		Debug.Log ("TopbarAsyncChallengeSettingsState->Exit");
	}

	public IStateController GetController()
	{
		return new TopbarController();
	}
}

public class TopbarAsyncChallengeVehicleState : IState
{
	public TopbarAsyncChallengeVehicleState()
	{
	}
	
	public void Enter(StateContext context, IState fromState)
	{
		Debug.Log ("TopbarAsyncChallengeVehicleState->Enter");
	}
	
	public void Exit(StateContext context, IState toState)
	{
		Debug.Log ("TopbarAsyncChallengeVehicleState->Exit");
	}
	
	public IStateController GetController()
	{
		return new TopbarController();
	}
}
