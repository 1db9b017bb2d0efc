/*
 * Paintshop screen state. Entering changes nothing on the ContentContext, while leaving fades the
 * social panel out over 0.5, and GetController returns a new ContentPaintshopController on each
 * call.
 */
using Facebook;
using RenreTo.GUI;

public class ContentPaintshopState : IState
{
    #region Constructor
    public ContentPaintshopState()
    {

    }
    #endregion

    #region Public Methods
    public void Enter(StateContext context, IState fromState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
    }

    public void Exit(StateContext context, IState toState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        content.GetSocialPanel().SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
    }

    public IStateController GetController()
    {
        return new ContentPaintshopController();
    }
    #endregion
}
