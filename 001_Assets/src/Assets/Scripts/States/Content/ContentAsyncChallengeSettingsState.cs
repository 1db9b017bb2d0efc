/*
 * Runs the async challenge settings screen state. On entry it shows the title and slides its left
 * offset to zero, fades in the panel group, spaces the first and third panels, and scales the bet
 * cash money font. On exit it slides the title off to the left, destroying it when the animation
 * finishes, and fades the panels out.
 */
using UnityEngine;
using RenreTo.GUI;

public class ContentAsyncChallengeSettingsState : IState {

	/// <summary>
	/// Computed once per instance as screen height over relative height; the reverse factor
	/// converts pixel values back into relative units.
	/// </summary>
	private float SCALE_FACTOR_Y = (float)RenreTo.GUI.GUIManager.GetScreenHeight() / (float)RenreTo.GUI.GUIManager.RelativeHeight;
	private float REVERSE_SCALE_FACTOR_Y = (float)RenreTo.GUI.GUIManager.RelativeHeight / (float)RenreTo.GUI.GUIManager.GetScreenHeight();

	public ContentAsyncChallengeSettingsState () {
	}
	
	public void Enter(StateContext context, IState fromState) {
		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}
		
		Label title = ctContext.GetAsyncChallengeSettingsTitle ();
		title.SetVisibility (Visibility.VISIBLE);
		
		Widget.Offsets originOffset = title.GetOffsets();
		Widget.Offsets destinationOffset = new Widget.Offsets(originOffset);
		destinationOffset.Left = new Widget.Measure(0f, Widget.MeasureUnit.Pixels);
		
		title.SetWidgetAnimation (new OffsetsAnimation (originOffset, destinationOffset, 0.5f));

		Group panels = ctContext.GetAsyncChallengeSettingsPanels ();

		if (panels != null) {
			panels.SetWidgetAnimation (new FadeInAnimation (0.15f, 0.5f));

			int index = 1;
			foreach (Group panel in panels.GetChildren()) {
				// Splits the leftover width into four equal gaps, e.g. screen 1280 and panel 320
				// gives (1280 - 960) * 0.25 = 80 pixels.
				float increase = (GUIManager.GetScreenWidth () - panel.GetWidthInPixels () * 3f) * 0.25f;

				if (index == 1) {
					panel.SetLeftOffset (increase * REVERSE_SCALE_FACTOR_Y);
				} else if (index == 3) {
					panel.SetRightOffset (increase * REVERSE_SCALE_FACTOR_Y);
				}

				index ++;
			}
		}

		// Scales the 70 size to screen height, e.g. a factor of 1.5 gives 105.
		ctContext.GetAsyncChallengeSettingsBetCashPanelMoney ().GetStyle().fontSize = Mathf.CeilToInt(70 * SCALE_FACTOR_Y);
	}

	public void Exit(StateContext context, IState toState) {
		ContentContext ctContext = context as ContentContext;

		if (ctContext == null) {
			return;
		}
		
		Label title = ctContext.GetAsyncChallengeSettingsTitle ();
		
		Widget.Offsets originOffset = title.GetOffsets();
		Widget.Offsets destinationOffset = new Widget.Offsets(originOffset);
		// A left offset of minus the title's width moves it fully out of view.
		destinationOffset.Left = new Widget.Measure(-title.GetWidth().Value, Widget.MeasureUnit.Pixels);
		title.SetWidgetAnimation (new OffsetsAnimation (originOffset, destinationOffset, 0.5f, delegate { title.SetVisibility (Visibility.DESTROY); }));

		Group panels = ctContext.GetAsyncChallengeSettingsPanels ();
		
		if (panels != null) {
			panels.SetWidgetAnimation (new FadeOutAnimation (0.15f));
		}
	}

	public IStateController GetController () {
		return new ContentAsyncChallengeSettingsController ();
	}
}
