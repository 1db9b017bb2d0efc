/// <summary>
/// Answers whether the context may change to the given state.
/// </summary>
public interface IStateListener
{
    bool VerifyStateChange(StateContext context, IState state);
}
