/*
 * Content state for the main screen. Entry shows the player panel and vehicle info, but only when
 * a stored player with a vehicle exists. Exit fades out the vehicle arrows and the social panel.
 * It hides vehicle info unless the next state is the garage, which keeps it on screen.
 */
using UnityEngine;
using RenreTo.GUI;

public class ContentMainState : IState {

	public ContentMainState () {
	}

	public void Enter(StateContext context, IState fromState) {
		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}
		
		SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
		Player player = systemInfoDAO.GetPlayer();

		// With no player or no vehicle, the player panel and vehicle info are left untouched.
		if (player == null || player.Vehicle == null) {
			return;
		}

		Group playerPanel = ctContext.GetPlayerPanel();

		// A zero duration makes the player panel appear at once.
		playerPanel.SetWidgetAnimation(new FadeInAnimation(0));
		VehicleInfo.Instance.Show();
	}

	public void Exit(StateContext context, IState toState) {
		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}

		// One fade-out object is shared by the next-vehicle arrow, the previous-vehicle arrow and
		// the social panel.
		RenreTo.GUI.WidgetAnimation fadeOutAnimation = new RenreTo.GUI.FadeOutAnimation(0.15f);
		ctContext.GetNextVehicle().SetWidgetAnimation(fadeOutAnimation);
		ctContext.GetPrevVehicle().SetWidgetAnimation(fadeOutAnimation);
		ctContext.GetSocialPanel().SetWidgetAnimation(fadeOutAnimation);

		// Vehicle info stays visible when going to the garage. ContentGarageState handles it from
		// there.
		if (!(toState is ContentGarageState)) {
			VehicleInfo.Instance.Hide ();
		}
	}

	public IStateController GetController () {
		return new ContentMainController ();
	}
}
