/*
 * Wires six top-bar buttons for the share screen. Bind attaches the handlers to the TopbarContext
 * and Unbind detaches the same six through the field Bind stored, not through its own argument.
 * Back returns to the previous state, credits loads the Credits scene, store and options switch
 * the top-bar state, help opens help for the current state and share dispatches a ShareEvent.
 */
using GUIWidget = RenreTo.GUI.Widget;

public class TopbarShareController : IStateController
{
    private TopbarContext context;

    public void Bind(StateContext context)
    {
        if (context == null) return;
        
        // The cast yields null for any other context type; this stored field is what Unbind and
        // every handler later use.
        this.context = context as TopbarContext;

        this.context.GetBackButton().OnClick += HandleBackClick;
        this.context.GetCreditsButton().OnClick += HandleCreditsButtonClick;
        this.context.GetShareButton().OnClick += HandleShareButtonClick;
        this.context.GetStoreButton().OnClick += HandleStoreButtonClick;
        this.context.GetOptionButton().OnClick += HandleOptionsButtonClick;
        this.context.GetHelpButton().OnClick += HandleHelpButtonClick;
    }

    public void Unbind(StateContext context)
    {
        if (context == null) return;

        this.context.GetBackButton().OnClick -= HandleBackClick;
        this.context.GetCreditsButton().OnClick -= HandleCreditsButtonClick;
        this.context.GetShareButton().OnClick -= HandleShareButtonClick;
        this.context.GetStoreButton().OnClick -= HandleStoreButtonClick;
        this.context.GetOptionButton().OnClick -= HandleOptionsButtonClick; 
        this.context.GetHelpButton().OnClick -= HandleHelpButtonClick;
    }

    public void OnChangeStateCancelled()
    {
    }

    public bool CanChangeToState()
    {
        return true;
    }

    private void HandleBackClick(GUIWidget source)
    {
        // Play back sound
        AudioManager.Instance.PlayBackButton();

        context.GoBack();
    }
    
    private void HandleCreditsButtonClick(GUIWidget source)
    {
        // Play main sound
        AudioManager.Instance.PlayMainButton();
        
        SceneUtils.LoadScene("Credits",
            QualityManager.Place.Garage,
            string.Empty);
    }
    
    private void HandleStoreButtonClick(GUIWidget source)
    {
        // Play back sound
        AudioManager.Instance.PlayBackButton();

        // Changing the top-bar state here also switches the bottom bar and content to their store
        // states through InterfaceManager's topbar handler.
        context.SetState(new TopBarStoreState());
    }
    
    private void HandleOptionsButtonClick(GUIWidget source)
    {
        // Play back sound
        AudioManager.Instance.PlayBackButton();

        // The same handler puts the bottom bar and content into their options states.
        context.SetState(new TopbarOptionsState());
    }
    
    private void HandleHelpButtonClick(GUIWidget source)
    {
        // Play main sound
        AudioManager.Instance.PlayMainButton();

        Help.Show(context.GetCurrentStateName());
    }

    private void HandleShareButtonClick(GUIWidget source)
    {
        // Play back sound
        AudioManager.Instance.PlayBackButton();
        
        EventBus.Instance.Dispacth(this, new ShareEvent());
    }
}
