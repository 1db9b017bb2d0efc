/*
 * Runs the bottom bar's store state. While advertising is not removed, Enter fades in the
 * remove-ads button and Exit fades it out. On phones, Enter also anchors that button to the right.
 * Both methods do nothing unless the context is a BottombarContext.
 */
using Fusion;
using RenreTo.GUI;
using UnityEngine;

public class BottomBarStoreState : IState
{
    private static float REVERSE_SCALE_FACTOR_Y = (float)GUIManager.RelativeHeight / (float)GUIManager.GetScreenHeight();
    
    public void Enter(StateContext context, IState fromState)
    {
        this.context = context as BottombarContext;
        if (this.context == null)
            return;
        
        gameInfoDAO = new GameInfoDAO();
        // gameInfo is read once in Enter and reused in Exit. Exit returns early when Enter did not
        // get a BottombarContext, so gameInfo is set whenever it is read.
        gameInfo    = gameInfoDAO.GetGameInfo();
        
        if (!gameInfo.RemoveAdvertising)
        {
            Button removeAdsButton = this.context.GetRemoveAdsButton();
            removeAdsButton.SetWidgetAnimation(new FadeInAnimation(0.2f), null);
        }

        if (!MobileUtils.IsTablet())
            this.context.GetRemoveAdsButton().SetRightAnchor(true);
    }

    public void Exit(StateContext context, IState toState)
    {
        if (this.context == null)
            return;

        if (!gameInfo.RemoveAdvertising)
        {
            Button removeAdsButton = this.context.GetRemoveAdsButton();
            removeAdsButton.SetWidgetAnimation(new FadeOutAnimation(0.2f), null);
        }
    }

    public IStateController GetController()
    {
        // A new controller is created on each call; StateContext asks for one on every entry into
        // this state.
        return new BottombarStoreController();
    }

    private BottombarContext context;
    private GameInfoDAO gameInfoDAO;
    private GameInfo gameInfo;
}
