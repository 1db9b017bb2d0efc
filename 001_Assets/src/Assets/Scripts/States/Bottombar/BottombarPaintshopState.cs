/*
 * Bottom-bar state for the paint shop that lays out a row of seven layer-tool buttons plus the
 * Layers and Skins buttons, then animates them in. Enter stores the context and fills the buttons
 * list. Exit later reuses that list to animate the row away and then clears it. On phones, Enter
 * first forces fixed sizes and top offsets. On tablets the existing sizes are kept. The horizontal
 * spacing is worked out from the live screen width. Exit also hides and destroys the four
 * singleton panels the paint shop uses.
 */
using UnityEngine;
using RenreTo.GUI;

public class BottombarPaintshopState : IState {
	
	/// <summary>
	/// Set on both Enter and Exit and read by Animate, which needs the Layers button height.
	/// </summary>
	private BottombarContext btContext;
	/// <summary>
	/// Tool buttons in left-to-right order. Their position in the list sets each one's stagger
	/// delay in Animate.
	/// </summary>
	private System.Collections.Generic.List<Widget> buttons;

	public BottombarPaintshopState () {
	}
	
	public void Enter(StateContext context, IState fromState) {
		btContext = context as BottombarContext;

		if (btContext == null) {
			return;
		}

		// These sizes apply only on phones. They are given in the GUI's relative units, not in
		// pixels.
		if (!MobileUtils.IsTablet()) {
			btContext.GetPaintShopTools ().SetTopOffset (69f);

			btContext.GetLayersButton ().SetWidth(175f);			btContext.GetLayersButton ().SetHeight(93f);
			btContext.GetMoveLayerButton().SetWidth(89f);			btContext.GetMoveLayerButton().SetHeight(89f);			btContext.GetMoveLayerButton().SetTopOffset(100f);
			btContext.GetRotateLayerButton().SetWidth(89f);			btContext.GetRotateLayerButton().SetHeight(89f);		btContext.GetRotateLayerButton().SetTopOffset(100f);
			btContext.GetScaleLayerButton().SetWidth(89f);			btContext.GetScaleLayerButton().SetHeight(89f);			btContext.GetScaleLayerButton().SetTopOffset(100f);
			btContext.GetScaleVerticalLayerButton().SetWidth(89f);	btContext.GetScaleVerticalLayerButton().SetHeight(89f);	btContext.GetScaleVerticalLayerButton().SetTopOffset(100f);
			btContext.GetScaleHorizontalLayerButton().SetWidth(89f);btContext.GetScaleHorizontalLayerButton().SetHeight(89f);btContext.GetScaleHorizontalLayerButton().SetTopOffset(100f);
			btContext.GetFlipHorizontalLayerButton().SetWidth(89f);	btContext.GetFlipHorizontalLayerButton().SetHeight(89f);btContext.GetFlipHorizontalLayerButton().SetTopOffset(100f);
			btContext.GetFlipVerticalLayerButton().SetWidth(89f);	btContext.GetFlipVerticalLayerButton().SetHeight(89f);	btContext.GetFlipVerticalLayerButton().SetTopOffset(100f);

			btContext.GetSkinsButton().SetWidth(175f);				btContext.GetSkinsButton().SetHeight(93f);
		}

		// Refresh Layer Tools distribution
		btContext.GetPaintShopTools().Get<Group>("LayerTools").SetWidth((GUIManager.GetScreenWidth() - btContext.GetLayersButton().GetWidthInPixels() * 2f) * REVERSE_SCALE_FACTOR_Y);
		// Seven buttons with eight equal gaps share the LayerTools width. The group is first sized
		// to the screen minus two Layers-button widths. Example: screen 1280 px and Layers button
		// 200 px give 880 px. With 100 px tool buttons, the gap is (880 − 700) / 8 = 22.5 px, then
		// scaled into relative units.
		float gap = (btContext.GetPaintShopTools().Get<Group>("LayerTools").GetWidthInPixels() - btContext.GetMoveLayerButton().GetWidthInPixels() * 7f) / 8f * REVERSE_SCALE_FACTOR_Y;
		// The three left tools are placed from the left edge. The three right tools are placed
		// from the right edge. ScaleVertical, the middle one, gets no offset here.
		btContext.GetMoveLayerButton().SetLeftOffset(gap);
		// Second from the left: two gaps plus one button width.
		btContext.GetRotateLayerButton().SetLeftOffset(gap * 2f + btContext.GetMoveLayerButton().GetWidthInPixels() * REVERSE_SCALE_FACTOR_Y);
		btContext.GetScaleLayerButton().SetLeftOffset(gap * 3f + btContext.GetScaleLayerButton().GetWidthInPixels() * 2f * REVERSE_SCALE_FACTOR_Y);
		// Mirrors the left side. Third from the right means three gaps plus two button widths,
		// measured from the right edge.
		btContext.GetScaleHorizontalLayerButton().SetRightOffset(gap * 3f + btContext.GetFlipHorizontalLayerButton().GetWidthInPixels() * 2f * REVERSE_SCALE_FACTOR_Y);
		btContext.GetFlipHorizontalLayerButton().SetRightOffset(gap * 2f + btContext.GetFlipVerticalLayerButton().GetWidthInPixels() * REVERSE_SCALE_FACTOR_Y);
		btContext.GetFlipVerticalLayerButton().SetRightOffset(gap);

		// One animation object is shared by both the Layers and the Skins button.
		FadeInAnimation animation = new FadeInAnimation (0.2f, 0.3f);
		btContext.GetLayersButton ().SetWidgetAnimation (animation);
		btContext.GetSkinsButton ().SetWidgetAnimation (animation);

		buttons = new System.Collections.Generic.List<Widget> ();
		buttons.Add (btContext.GetMoveLayerButton ());
		buttons.Add (btContext.GetRotateLayerButton ());
		buttons.Add (btContext.GetScaleLayerButton ());
		buttons.Add (btContext.GetScaleVerticalLayerButton ());
		buttons.Add (btContext.GetScaleHorizontalLayerButton ());
		buttons.Add (btContext.GetFlipHorizontalLayerButton ());
		buttons.Add (btContext.GetFlipVerticalLayerButton ());

		// On phones the tools slide to a top offset of 2 pixels' worth in relative units. On
		// tablets they slide to 0.
		if (!MobileUtils.IsTablet()) {
			Animate (2f * REVERSE_SCALE_FACTOR_Y, 0.2f, 0.2f);
		} else {
			Animate(0f, 0.2f, 0.2f);
		}
	}

	public void Exit(StateContext context, IState toState) {
		btContext = context as BottombarContext;

		if (btContext == null) {
			return;
		}

		FadeOutAnimation animation = new FadeOutAnimation (0.20f, 0.30f);
		btContext.GetLayersButton ().SetWidgetAnimation (animation);
		btContext.GetSkinsButton ().SetWidgetAnimation (animation);
		// Passing the Layers button height as the top offset is what makes Animate take its
		// fade-out branch.
		Animate (btContext.GetLayersButton().GetHeightInPixels(), 0f, 0f);
		buttons.Clear ();

		// Layers Panel
		LayersPanel.Instance.Hide (0f);
		
		// Vinyls Panel
		VinylsPanel.Instance.Hide (0f);
		
		// ColorPicker
		ColorPicker.Instance.Hide (0f);
		
		// Skins Panel
		SkinsPanel.Instance.Hide (0f);

		// Each panel is hidden with a zero duration before its singleton is destroyed.
		LayersPanel.Destroy ();
		VinylsPanel.Destroy ();
		ColorPicker.Destroy ();
		SkinsPanel.Destroy ();
	}

	/// <summary>
	/// Gives every tool button the same target top offset, with a staggered start. The stagger
	/// counter starts at 1, so for delay 0.2 the buttons begin at 0.3, 0.4, and so on up to 0.9 for
	/// the seventh.
	/// </summary>
	private void Animate(float topOffset, float delay, float duration) {
		float delta = 1f;
		foreach (Widget widget in buttons) {

			Widget.Offsets offsets = new Widget.Offsets(widget.GetOffsets());
			offsets.Top.Value = topOffset;

			// Exit is told apart from Enter only by the topOffset equalling the Layers button
			// height. In that case the button fades out and its offset is set at once, with no
			// stagger.
			if (topOffset == btContext.GetLayersButton().GetHeightInPixels()) {
				widget.SetWidgetAnimation(new FadeOutAnimation(0.2f, 0.3f));
				widget.SetTopOffset(topOffset * REVERSE_SCALE_FACTOR_Y);
			} else {
				widget.SetWidgetAnimation(new FadeInAnimation(0.2f, 0.3f));
				// The slide goes from the current offsets to the same offsets with only Top
				// replaced.
				widget.SetWidgetAnimation(new OffsetsAnimation(widget.GetOffsets(), offsets, duration, delay + delta * 0.1f));
			}

			delta++;
		}
	}

	public IStateController GetController () {
		return new BottombarPaintshopController ();
	}

	/// <summary>
	/// This field is static, so it is computed once from the screen height at class initialization.
	/// It converts a pixel length into relative units, which is why pixel widths are multiplied by
	/// it before being passed to setters.
	/// </summary>
	private static float REVERSE_SCALE_FACTOR_Y = (float)RenreTo.GUI.GUIManager.RelativeHeight / (float)RenreTo.GUI.GUIManager.GetScreenHeight();
}
