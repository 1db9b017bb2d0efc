/*
 * Controls the top bar while the options state is active: Bind attaches handlers to the back,
 * credits, share, store and help buttons, Unbind detaches them, and each handler plays a button
 * sound before acting. Store switches the bar to its store state, and share only puts a ShareEvent
 * on the bus for subscribers such as ContentStoreController.
 */
using RenreTo.GUI;

public class TopBarOptionsController : IStateController {

	private TopbarContext context;

	public void Bind(StateContext context) {
		if (context == null) {
			return;
		}
		this.context = context as TopbarContext;
		this.context.GetBackButton ().OnClick += HandleBackClick;
		this.context.GetCreditsButton ().OnClick += HandleCreditsButtonClick;
		this.context.GetShareButton ().OnClick += HandleShareButtonClick;
		this.context.GetStoreButton ().OnClick += HandleStoreButtonClick;
		this.context.GetHelpButton ().OnClick += HandleHelpButtonClick;
	}

	public void Unbind(StateContext context) {
		if (context == null) {
			return;
		}
		// Detaches from the context saved by Bind, not from the argument, which is only checked
		// for null.
		this.context.GetBackButton ().OnClick -= HandleBackClick;
		this.context.GetCreditsButton ().OnClick -= HandleCreditsButtonClick;
		this.context.GetShareButton ().OnClick -= HandleShareButtonClick;
		this.context.GetStoreButton ().OnClick -= HandleStoreButtonClick;
		this.context.GetHelpButton ().OnClick -= HandleHelpButtonClick;
	}

	#region IStateController implementation
	
	public void OnChangeStateCancelled () {		
	}
	
	public bool CanChangeToState () {
		return true;
	}
	
	#endregion

	private void HandleBackClick(Widget source) {
		AudioManager.Instance.PlayBackButton ();
		context.GoBack ();
	}

	private void HandleCreditsButtonClick(Widget source) {
		AudioManager.Instance.PlayMainButton ();
		SceneUtils.LoadScene ("Credits", QualityManager.Place.Garage);
	}

	private void HandleStoreButtonClick(Widget source) {
		AudioManager.Instance.PlayBackButton ();
		context.SetState (new TopBarStoreState ());
	}

	private void HandleHelpButtonClick(Widget source) {
		AudioManager.Instance.PlayMainButton ();
		// Help is chosen by the name of the bar's current state.
		Help.Show (context.GetCurrentStateName ());
	}

	private void HandleShareButtonClick(Widget source) {
		AudioManager.Instance.PlayBackButton ();
		EventBus.Instance.Dispacth (this, new ShareEvent ());
	}	
}
