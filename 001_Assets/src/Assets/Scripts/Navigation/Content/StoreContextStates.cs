/*
 * Drives the store page of the content area as a navigation state. Enter shows the store title and
 * slides its left offset to zero over half a second, then fades in the page indicator and player
 * panel. Exit slides the title back out and fades out the indicator and social panel. Both methods
 * return at once unless the context is a ContentContext, and GetController builds a new
 * ContentStoreController on every call.
 */
using UnityEngine;
using RenreTo.GUI;
using Fusion.Social;

/// <summary>
/// Content store state.
/// </summary>
public class ContentStoreState : IState
{
	public ContentStoreState ()
	{
	}
	
	public void Enter(StateContext context, IState fromState)
	{
		ContentContext ctx = context as ContentContext;
		if (ctx == null) {
			return;
		}

		Label title = ctx.GetStoreTitle ();
		title.SetVisibility( Visibility.VISIBLE);
		Widget.Offsets titleAnimationStart = title.GetOffsets ();
		// Copying the current offsets means only Left changes, so the slide is purely horizontal.
		Widget.Offsets titleAnimationEnd = new Widget.Offsets (titleAnimationStart);
		titleAnimationEnd.Left = new Widget.Measure (.0f);
		title.SetWidgetAnimation (new OffsetsAnimation (titleAnimationStart,titleAnimationEnd ,.5f ));

		ctx.GetStorePageIndicator().SetWidgetAnimation(new FadeInAnimation(.5f));
		ctx.GetPlayerPanel().SetWidgetAnimation(new FadeInAnimation(.0f));

	}
	
	public void Exit(StateContext context, IState toState)
	{
		ContentContext ctx = context as ContentContext;
		if (ctx == null) {
			return;
		}

		Label title = ctx.GetStoreTitle ();

		Widget.Offsets titleAnimationStart = title.GetOffsets ();
		Widget.Offsets titleAnimationEnd = new Widget.Offsets (titleAnimationStart);
		// A Left equal to minus the title width moves it fully off the left edge; a 300-wide title
		// ends at Left -300.
		titleAnimationEnd.Left = new Widget.Measure (-title.GetWidth().Value);
		title.SetWidgetAnimation (new OffsetsAnimation (titleAnimationStart,titleAnimationEnd ,.5f, delegate {
			// The title is set GONE only in the completion callback, so it stays drawn while it
			// slides out.
			title.SetVisibility(Visibility.GONE);
		}));


		ctx.GetStorePageIndicator().SetWidgetAnimation(new FadeOutAnimation(.3f));
		ctx.GetSocialPanel().SetWidgetAnimation(new FadeOutAnimation(.5f));

		// VehicleInfo is shown only when the next state is the garage.
		if( toState is ContentGarageState) {
			VehicleInfo.Instance.Show();	
		}
	}
	
	public IStateController GetController()
	{
		return new ContentStoreController();
	}
}
