/*
 * Content state for the garage. Its entry and exit depend on whether the neighbouring state is the
 * paint shop. Moving to or from the paint shop skips the player-panel slide. Returning from the
 * paint shop reloads the vehicle with its applied skin, which discards any preview. Every other
 * transition slides the player panel out to the right on entry and back in on exit. Exit always
 * fades the social panel, destroys the improvements panel and hides vehicle info.
 */
using UnityEngine;
using RenreTo.GUI;

public class ContentGarageState : IState {

	public ContentGarageState () {
	}

	public void Enter(StateContext context, IState fromState) {
		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}

		// Coming back from the paint shop means the player panel was never restored, so only the
		// vehicle and its skin are refreshed.
		if (fromState != null && fromState is ContentPaintshopState) {
			// Just revert the skin to the one applied in the game
			SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
			PlayerDAO playerDAO = new PlayerDAO();
			Player player = systemInfoDAO.GetPlayer();
			// The skin comes from the stored player data, so a skin only previewed in the paint
			// shop does not carry over.
			Skin appliedSkin = playerDAO.GetAppliedSkin(player, player.Vehicle);

			VehicleInfo.Instance.Show();
			VehicleLoader.LoadVehicleSkin(player.Vehicle, appliedSkin, false);
		} else {
			Group playerPanel = ctContext.GetPlayerPanel();
			Widget.Offsets originOffset = playerPanel.GetOffsets();
			Widget.Offsets destinationOffset = new Widget.Offsets(originOffset);
			// A negative right offset equal to the panel's width moves it just past the right
			// edge. The panel is then destroyed when the animation ends.
			destinationOffset.Right = new Widget.Measure(-playerPanel.GetWidth().Value, Widget.MeasureUnit.Pixels);
			
			playerPanel.SetWidgetAnimation(new OffsetsAnimation(originOffset, destinationOffset, 0.25F, 
			                               delegate() { playerPanel.SetVisibility(Visibility.DESTROY); }));
		}

		// On phones, vehicle info also shows improvements. On tablets it does not.
		if (!MobileUtils.IsTablet()) {
			VehicleInfo.Instance.ShowImprovements ();
		}

		ImprovementsPanel.Instance.Hide ();
	}

	public void Exit(StateContext context, IState toState) {
		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}

		// When heading into the paint shop, the player panel stays off-screen and only vehicle
		// info is hidden.
		if (toState != null && toState is ContentPaintshopState) {
			VehicleInfo.Instance.Hide();
		} else {
			Group playerPanel = ctContext.GetPlayerPanel ();
			Widget.Offsets originOffset = playerPanel.GetOffsets ();
			Widget.Offsets destinationOffset = new Widget.Offsets (originOffset);
			destinationOffset.Right = new Widget.Measure (0f, Widget.MeasureUnit.Pixels);

			// Visibility is set back first because Enter's animation callback destroyed the panel.
			playerPanel.SetVisibility (Visibility.VISIBLE);
			playerPanel.SetWidgetAnimation (new OffsetsAnimation (originOffset, destinationOffset, 0.25F));
		}

		Widget socialPanel = ctContext.GetSocialPanel();
		socialPanel.SetWidgetAnimation(new FadeOutAnimation(0.5f));

		if (ImprovementsPanel.Instance.IsVisible) {
			ImprovementsPanel.Instance.Hide();
		}

		// The improvements singleton is destroyed on every exit, whether or not it was visible.
		ImprovementsPanel.Destroy ();
		VehicleInfo.Instance.Hide ();
	}

	public IStateController GetController () {
		return new ContentGarageController ();
	}
}
