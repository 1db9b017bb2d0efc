/*
 * Drives a one-slot state machine. SetState exits the current state, unbinds its controller,
 * enters the new state and binds the controller that state returns. It then raises OnStateChanged
 * with the previous and new states. An optional listener can veto a change, and passing null
 * clears the current state.
 */
using System;
using RenreTo.GUI;

public class StateChangedEvent
{
    public StateChangedEvent(IState previousState, IState nextState)
    {
        this.previousState = previousState;
        this.nextState = nextState;
    }
    
    public IState PreviousState { get { return previousState; } }
    public IState NextState { get { return nextState; } }
    
    private IState previousState;
    private IState nextState;
}

public class StateContext 
{
    public delegate void StateChanged(StateChangedEvent e);
    
    public event StateContext.StateChanged OnStateChanged;

    public StateContext(Group group, IStateListener listener)
    {
        this.mainGroup = group;
        this.listener = listener;
    }

    public IStateController GetCurrentController()
    {
        return currentController;
    }

    public virtual void SetState(IState state)
    {
        if (currentState != null)
        {
            // A request for the same type as the current state, or a subclass of it, is ignored,
            // so asking for the active screen again does nothing. A null state skips this check.
            if (state != null && currentState.GetType().IsAssignableFrom(state.GetType()))
                return;
            
            // The listener is only asked while a state is active, so the very first state set
            // cannot be refused.
            if (listener != null && !listener.VerifyStateChange(this, state))
                return;
            
            currentState.Exit(this, state);
            
            if (currentController != null)
                currentController.Unbind(this);
        }

        IState lastState = currentState;
        currentState = state;

        if (currentState != null)
        {
            currentState.Enter(this, lastState);
            currentController = currentState.GetController();
            if (currentController != null)
                currentController.Bind(this);
        }

        // The event fires even when the state goes to or comes from null.
        if (OnStateChanged != null)
            OnStateChanged(new StateChangedEvent(lastState, currentState));
    }
    
    public string GetCurrentStateName()
    {
        if (currentState == null)
            return "Main";
        
        // Only these exact, case-sensitive substrings are removed. Example:
        // ContentAsyncChallengeSettingsState becomes AsyncChallengeSettings, while
        // BottombarOptionsState becomes barOptions.
        return currentState.GetType().Name.Replace("Topbar", string.Empty).Replace("Bottom", string.Empty).Replace("Content", string.Empty).Replace("State", string.Empty);
    }

    #region Fields

    protected Group mainGroup;

    protected IState currentState;
    protected IStateController currentController;
    protected IStateListener listener;

    #endregion
}
