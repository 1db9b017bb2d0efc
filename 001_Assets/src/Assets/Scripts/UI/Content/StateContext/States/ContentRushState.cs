/*
 * Rush screen state for a ContentContext. Enter makes the rush title visible, slides it to a left
 * offset of zero, fades in the page indicator and shows the player panel. Exit slides the title
 * left by its own width, hides it when the slide finishes, and fades out the page indicator and
 * the social panel. Each GetController call builds a new ContentRushController.
 */
using RenreTo.GUI;

public class ContentRushState : IState
{
    #region Constructor
    public ContentRushState()
    {

    }
    #endregion

    #region Public Methods
    public void Enter(StateContext context, IState fromState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label rushTitle = content.GetRushTitle();
        rushTitle.SetVisibility(Visibility.VISIBLE);
        rushTitle.SetWidgetAnimation(new OffsetsAnimation(
            rushTitle.GetOffsets(),
            new Widget.Offsets(rushTitle.GetOffsets()) { Left = new Widget.Measure(0) },
            0.5f), null);
        content.GetRushPageIndicator().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
		content.GetPlayerPanel().SetWidgetAnimation(new FadeInAnimation(0), null);
	}

    public void Exit(StateContext context, IState toState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label rushTitle = content.GetRushTitle();
        Widget.Offsets fromOffsets = rushTitle.GetOffsets();
        Widget.Offsets toOffsets = new Widget.Offsets(fromOffsets) { Left = new Widget.Measure(-rushTitle.GetWidth().Value) };
        rushTitle.SetWidgetAnimation(new OffsetsAnimation(
            fromOffsets,
            toOffsets,
            0.5f,
            () => rushTitle.SetVisibility(Visibility.GONE)),
            null);
        // The page indicator fades out over 0.3, faster than the 0.5 used for the title and the
        // social panel.
        content.GetRushPageIndicator().SetWidgetAnimation(new FadeOutAnimation(0.3f), null);
        content.GetSocialPanel().SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
    }

    public IStateController GetController()
    {
        return new ContentRushController();
    }
    #endregion
}
