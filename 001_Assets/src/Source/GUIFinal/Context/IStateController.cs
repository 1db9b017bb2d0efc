/// <summary>
/// Binds to a StateContext, may veto changes, hears cancellations.
/// </summary>
public interface IStateController
{
    void Bind(StateContext context);
    void Unbind(StateContext context);
    void OnChangeStateCancelled();
    bool CanChangeToState();
}
