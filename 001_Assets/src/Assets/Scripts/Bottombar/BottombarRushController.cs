/*
 * Bottom bar controller for the story race list, showing a buy button for locked races and, on
 * phones, a description of the chosen race mode. Bind hooks the buy button only when story 14
 * exists and subscribes to race selection, plus mode selection on phones; Unbind mirrors this and
 * clears the description. A selected race whose four mode states sum to zero becomes currentRace.
 * Buying it deducts its price from the player's money, persists the player and dispatches
 * RaceBuyedEvent.
 */
using RenreTo.GUI;
using UnityEngine;

public class BottombarRushController : IStateController
{
    private BottombarContext bbContext;
    /// <summary>
    /// The last selected race with every mode state at zero; selecting an unlocked race afterwards
    /// leaves it unchanged.
    /// </summary>
    private Race currentRace;
    private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;

    public BottombarRushController()
    {

    }

    public void Bind(StateContext context)
    {
        bbContext = context as BottombarContext;
        if (bbContext == null)
        {
            return;
        }

        StoryDAO storyDAO = new StoryDAO();
        if (storyDAO.GetStory(14) != null)
        {
            bbContext.GetBuyButton().OnClick += OnBuyButtonClicked;
        }
        if (!MobileUtils.IsTablet())
        {
            EventBus.Instance.Subscribe<RaceModeSelectedEvent>(this);
        }
        EventBus.Instance.Subscribe<RaceSelectedEvent>(this);
    }

    public void Unbind(StateContext context)
    {
        bbContext = context as BottombarContext;
        if (bbContext == null)
        {
            return;
        }

        StoryDAO storyDAO = new StoryDAO();
        if (storyDAO.GetStory(14) != null)
        {
            bbContext.GetBuyButton().OnClick -= OnBuyButtonClicked;
        }
        if (!MobileUtils.IsTablet())
        {
            bbContext.GetItemPanelDescription().SetWidgetAnimation(new FadeOutAnimation(0.2f));
            bbContext.GetItemPanelDescription().SetText(string.Empty);
            EventBus.Instance.Unsubscribe<RaceModeSelectedEvent>(this);
        }
        EventBus.Instance.Unsubscribe<RaceSelectedEvent>(this);
    }

    public void OnChangeStateCancelled()
    {

    }

    public bool CanChangeToState()
    {
        return true;
    }

    private void OnBuyButtonClicked(Widget source)
    {
        Messagebox.EnableWidthAdaptable(true);
        Messagebox.Show("@{RacePanel.Buy.Question}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(),
                        OnMessageBoxBuyAcceptClicked, null);
    }

    /// <summary>
    /// Reads the player through SystemInfoDAO and saves through PlayerDAO. Example: money 500 and
    /// price 300 leave 200, fade out the buy button and announce the purchase. Money 200 instead
    /// opens a two-button box whose accept leads to the store state.
    /// </summary>
    private void OnMessageBoxBuyAcceptClicked()
    {
        PlayerDAO playerDAO = new PlayerDAO();

        Player player = new SystemInfoDAO().GetPlayer();
        if (player.Money >= currentRace.Price)
        {
            player.Money -= currentRace.Price;
            playerDAO.Persist(player);

            bbContext.GetBuyButton().SetWidgetAnimation(new FadeOutAnimation(0.2f));
            EventBus.Instance.Dispacth(this, new RaceBuyedEvent(currentRace));
        }
        else
        {
            Messagebox.EnableTitleBar(true);
            Messagebox.Show("@{RacePanel.Buy.MoneyTitle}", "@{RacePanel.Buy.MoneyMessage}", Localize.Instance.LocalizeKey("@{Strings.Accept}").ToUpper(), Localize.Instance.LocalizeKey("@{Strings.Cancel}").ToUpper(),
                            OnMessageBoxmNoMoneyAcceptClicked);
        }
    }

    private void OnMessageBoxmNoMoneyAcceptClicked()
    {
        bbContext.SetState(new BottomBarStoreState());
    }

    /// <summary>
    /// On phones, the description fades out when the same race is chosen again or no race was
    /// tracked yet. The buy button fades in only when it is not already visible and story 14
    /// exists, and its text becomes "# " plus the price. A null race, or one with any unlocked
    /// mode, fades the button out.
    /// </summary>
    private void OnRaceSelectedEvent(object source, RaceSelectedEvent e)
    {
        StoryDAO storyDAO = new StoryDAO();
        Button btnBuy = bbContext.GetBuyButton();
        if (e.Race != null)
        {
            if (!MobileUtils.IsTablet())
            {
                if (currentRace == e.Race || currentRace == null)
                {
                    bbContext.GetItemPanelDescription().SetWidgetAnimation(new FadeOutAnimation(0.2f));
                }
            }
            if (e.Race.SimpleRaceModeState + e.Race.TimeTrialModeState + e.Race.EliminationModeState + e.Race.ChallengeModeState == 0)
            {
                if (!btnBuy.GetVisibility().Equals(Visibility.VISIBLE) && storyDAO.GetStory(14) != null)
                {
                    btnBuy.SetWidgetAnimation(new FadeInAnimation(0.2f));
                }
                currentRace = e.Race;
                btnBuy.SetText("# " + e.Race.Price);
            }
            else
            {
                if (storyDAO.GetStory(14) != null)
                {
                    btnBuy.SetWidgetAnimation(new FadeOutAnimation(0.2f));
                }
            }
        }
        else
        {
            if (storyDAO.GetStory(14) != null)
            {
                btnBuy.SetWidgetAnimation(new FadeOutAnimation(0.2f));
            }
        }
    }

    /// <summary>
    /// Sets the description font to 50 scaled units, then fades the description in with the mode's
    /// text.
    /// </summary>
    private void OnRaceModeSelectedEvent(object source, RaceModeSelectedEvent e)
    {
        bbContext.GetItemPanelDescription().GetStyle().fontSize = Mathf.CeilToInt(50 * SCALE_FACTOR_Y);
        bbContext.GetItemPanelDescription().SetWidgetAnimation(new FadeInAnimation(0.2f));
        bbContext.GetItemPanelDescription().SetText(e.Description);
    }
}
