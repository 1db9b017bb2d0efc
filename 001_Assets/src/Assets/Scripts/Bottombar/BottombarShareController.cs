using RenreTo.GUI;

public class BottombarShareController : IStateController
{
    private BottombarContext context;

    public BottombarShareController()
    {

    }

    /// <summary>
    /// Only stores the context. No handlers are attached, which is why Unbind is empty.
    /// </summary>
    public void Bind(StateContext context)
    {
        if (context == null)
        {
            return;
        }

        this.context = context as BottombarContext;
        if (this.context == null)
        {
            return;
        }
    }

    public void Unbind(StateContext context)
    {

    }

    public void OnChangeStateCancelled()
    {

    }

    public bool CanChangeToState()
    {
        return true;
    }
}
