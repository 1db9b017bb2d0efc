/*
 * Top bar state for free roaming that handles only the back button. It fades in over 0.2 s on
 * Enter from any state. On Exit it fades out only when the next state is TopbarMainState. A
 * context that is not a TopbarContext, or a missing back button, makes both methods do nothing.
 */
using RenreTo.GUI;

/// <summary>
/// Top bar free roaming state.
/// 
/// Show/hide the top bar back button.
/// </summary>
public class TopbarFreeRoamingState : IState
{
	public TopbarFreeRoamingState ()
	{
	}
	
	public void Enter(StateContext context, IState fromState)
	{
		TopbarContext ctx = context as TopbarContext;
		if( ctx == null) {
			return;
		}
		Button backButton = ctx.GetBackButton();                     
		if (backButton != null)                                            
		{                                                               
			backButton.SetWidgetAnimation(new FadeInAnimation(.2f));
		}
	}
	
	public void Exit(StateContext context, IState toState)
	{
		TopbarContext ctx = context as TopbarContext;
		if( ctx == null) {
			return;
		}
		// Leaving for any other state keeps the back button showing.
		if( toState != null && toState is TopbarMainState) {
			Button backButton = ctx.GetBackButton();                     
			if (backButton != null)                                            
			{                                                               
				backButton.SetWidgetAnimation(new FadeOutAnimation(.2f));
			}
		}
	}
	
	public IStateController GetController()
	{
		return new TopbarController();
	}
}
