/// <summary>
/// A StateContext state, told which state precedes or follows it.
/// </summary>
public interface IState
{
    void Enter(StateContext context, IState fromState);
    void Exit(StateContext context, IState toState);
    IStateController GetController();
}
