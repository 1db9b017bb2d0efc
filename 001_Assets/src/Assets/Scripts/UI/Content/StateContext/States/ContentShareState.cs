/*
 * Share screen state that holds a social platform given at construction and passes it on to each
 * ContentShareController it creates. Enter slides the share title in, shows the player panel and
 * fades in the platform panel. It shows the invite button only when the platform reports invite
 * support. Exit reverses this and always hides the invite button, so the next Enter checks support
 * afresh; it also shows the vehicle info when the garage comes next.
 */
using Fusion.Social;
using Facebook;
using RenreTo.GUI;

public class ContentShareState : IState
{
    #region Member Variables
    /// <summary>
    /// Queried in Enter for feature support and handed to each controller; set only by the
    /// constructor.
    /// </summary>
    private global::Fusion.Social.ISocialPlatform socialPlatform;
    #endregion

    #region Constructor
    public ContentShareState(global::Fusion.Social.ISocialPlatform socialPlatform)
    {
        this.socialPlatform = socialPlatform;
    }
    #endregion

    #region Public Methods
    public void Enter(StateContext context, IState fromState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label shareTitle = content.GetShareTitle();
        shareTitle.SetVisibility(Visibility.VISIBLE);
        shareTitle.SetWidgetAnimation(new OffsetsAnimation(
            shareTitle.GetOffsets(),
            new Widget.Offsets(shareTitle.GetOffsets()) { Left = new Widget.Measure(0) },
            0.5f), null);
        content.GetPlayerPanel().SetWidgetAnimation(new FadeInAnimation(0), null);
        // The invite button is not hidden here when invites are unsupported; this relies on Exit
        // having already set it to GONE.
        if (socialPlatform.IsAvailable(SocialFeatures.Invite))
        {
            content.GetShareInviteButton().SetVisibility(Visibility.VISIBLE);
        }
        content.GetSharePlatformPanel().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
    }

    public void Exit(StateContext context, IState toState)
    {
        ContentContext content = context as ContentContext;
        if (content == null) return;
        Label shareTitle = content.GetShareTitle();
        Widget.Offsets fromOffsets = shareTitle.GetOffsets();
        Widget.Offsets toOffsets = new Widget.Offsets(fromOffsets) { Left = new Widget.Measure(-shareTitle.GetWidth().Value) };
        shareTitle.SetWidgetAnimation(new OffsetsAnimation(
            fromOffsets,
            toOffsets,
            0.5f,
            () => shareTitle.SetVisibility(Visibility.GONE)),
            null);
        content.GetSocialPanel().SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
        content.GetShareInviteButton().SetVisibility(Visibility.GONE);
        content.GetSharePlatformPanel().SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
        if (toState is ContentGarageState)
        {
            VehicleInfo.Instance.Show();
        }
    }

    public IStateController GetController()
    {
        return new ContentShareController(socialPlatform);
    }
    #endregion
}
