/*
 * Singleton side panel that lists the layers, slides in and out, and keeps one color entry per
 * layer. Toggling a layer sets currentLayer, which decides where color changes are stored and
 * which layer vinyl picks and deletes apply to. Add/Replace hides this panel for VinylsPanel, and
 * a later VinylSelectedEvent brings it back and fills that same layer. Other parts learn of
 * changes through LayerSelectedEvent and UpdateVinylEvent on the EventBus.
 */
using System;
using System.Collections.Generic;
using RenreTo.GUI;
using UnityEngine;

public class LayersPanel {
	
	/// <summary>
	/// Computed once when the class loads, from the screen height at that moment; the reverse
	/// factor below turns pixel offsets back into relative units.
	/// </summary>
	private static float SCALE_FACTOR_Y = (float)GUIManager.GetScreenHeight () / (float)GUIManager.RelativeHeight;
	
	private static float REVERSE_SCALE_FACTOR_Y = (float)GUIManager.RelativeHeight / (float)GUIManager.GetScreenHeight ();
	
	private Container layerPanelContainer;
	
	private Group vinylsTools;
	
	private ToggleGroup currentLayers;
	
	private Toggle currentLayer;
	
	/// <summary>
	/// Seven entries: index 0 for the car color, the rest indexed by a layer toggle's data. Each
	/// entry holds position, indicator position and transparency/saturation.
	/// </summary>
	private List<Vector2[]> layersColors;
	
	/// <summary>
	/// Counts car color changes and, in SaveSkin, layers that have an image; only Destroy resets
	/// it.
	/// </summary>
	private int saveSkin;
	
	private static LayersPanel instance = null;
	
	public static LayersPanel Instance {
		get {
			if (instance == null)
				instance = new LayersPanel ();
			return instance;
		}
	}
	
	private LayersPanel() {
		EventBus.Instance.Subscribe<ColorChangedEvent> (this);
		EventBus.Instance.Subscribe<VinylSelectedEvent> (this);
		layerPanelContainer = GUIBinder.BindUi (this, "GUI/Json/Interface/LayersPanel");
		
		this.layerPanelContainer.SetVisibility(Visibility.INVISIBLE);

		layersColors = new List<Vector2[]> ();
		
		// The indicator starts at 256 scaled to the screen, e.g. (384, 384) when the screen is 1.5
		// times the relative height.
		for (int i = 0; i < 7; i++) {
			Vector2 position = Vector2.one;
			Vector2 indicatorPosition = new Vector2 (256 * SCALE_FACTOR_Y, 256 * SCALE_FACTOR_Y);
			Vector2 transparencyAndSaturation = Vector2.one;
			
			Vector2[] values = {position, indicatorPosition, transparencyAndSaturation};
			
			layersColors.Add (values);
		}
	}
	
	/// <summary>
	/// Unsubscribes and tears down the bound UI; clearing instance makes the next Instance access
	/// build and bind a fresh panel.
	/// </summary>
	public static void Destroy () {
		if (instance != null) {
			EventBus.Instance.Unsubscribe<ColorChangedEvent> (Instance);
			EventBus.Instance.Unsubscribe<VinylSelectedEvent> (Instance);
			
			instance.layerPanelContainer.Detach ();
			instance.layerPanelContainer.Destroy ();
			instance.saveSkin = 0;
			instance.vinylsTools = null;
			instance.currentLayers = null;
			instance.currentLayer = null;
			instance = null;
		}
	}
	
	public bool IsVisible {
		get;
		set;
	}
	
	public void Show() {
		this.layerPanelContainer.SetVisibility(Visibility.VISIBLE);
		IsVisible = true;
		Widget.Offsets offsets = this.layerPanelContainer.GetOffsets ();
		Widget.Offsets newOffsets = new Widget.Offsets (offsets);
		
		newOffsets.Left = new Widget.Measure (0.0f, Widget.MeasureUnit.PIXEL);
		
		// Slides the panel in by animating its left offset to 0 over 0.25 s.
		this.layerPanelContainer.SetWidgetAnimation (new OffsetsAnimation (offsets, newOffsets, 0.25f), null);


		// If the active toggle has an image, the picker opens in car mode for a toggle whose name
		// contains CarLayer and in vinyl mode otherwise. With no active toggle, or one without an
		// image, the picker is hidden.
		if (currentLayers != null && currentLayers.GetChildCount () > 0) {
			if (currentLayers.GetActiveToggle () != null && currentLayers.GetActiveToggle ().GetImage () != null) {
				if (currentLayers.GetActiveToggle ().GetName ().Contains ("CarLayer")) {
					ColorPicker.Instance.Show (true);
				} else {
					ColorPicker.Instance.Show (false);
				}
			} else {
				ColorPicker.Instance.Hide ();
			}
		}
	}
	
	public void Hide() {
		Hide (0.25f);
	}

	public void Hide(float duration) {
		IsVisible = false;
		Widget.Offsets offsets = this.layerPanelContainer.GetOffsets ();
		Widget.Offsets newOffsets = new Widget.Offsets (offsets);
		
		// Sets the left offset to minus the panel width so the panel ends fully off the left edge.
		// It turns invisible only when the animation finishes, but IsVisible drops at once.
		newOffsets.Left = new Widget.Measure (-this.layerPanelContainer.GetWidth ().Value, Widget.MeasureUnit.PIXEL);
		
		OffsetsAnimation.AnimationFinish animationFinish = delegate () {
			this.layerPanelContainer.SetVisibility(Visibility.INVISIBLE);
		};
		
		this.layerPanelContainer.SetWidgetAnimation (new OffsetsAnimation (offsets, newOffsets, duration, animationFinish), null);
	}

	public bool SaveSkin(){
		// Adds every child layer with an image to saveSkin, on top of any car color changes
		// counted so far, and returns true once the total passes one.
		foreach (Toggle l in currentLayers.GetChildren()) {
			if(l.GetImage () != null)
				saveSkin ++;
		}
		if(saveSkin > 1)
			return true;
		return false;
	}
	
	public Vector2[] GetCurrentLayerColor() {
		// With no vinyl layer chosen this returns the car entry. The array returned is the stored
		// one, so editing it changes the kept color.
		if (currentLayer == null)
			return layersColors [0];
		return layersColors [int.Parse (currentLayer.GetData ().ToString ())];
	}
	
	private void OnCarLayerButtonToggled(Toggle source) {
		AudioManager.Instance.PlayTracksSroll ();
		// Clearing currentLayer sends later color changes and GetCurrentLayerColor to entry 0;
		// layer 0 is then announced.
		currentLayer = null;
		ColorPicker.Instance.Show (true);
		SetVinylToolsPosition(Visibility.INVISIBLE, source.GetAnchors(), source.GetTopOffset(), source.GetBottomOffset());

		EventBus.Instance.Dispacth (this, new LayerSelectedEvent (0));
	}
	
	private void OnVinylLayerButtonToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton ();
		currentLayer = source;

		// The picker is switched only when the layer already shows a vinyl.
		if (currentLayer.GetImage () != null) {
			if (source.IsToggled ()) {
				ColorPicker.Instance.Show (false);
			}
			else {
				ColorPicker.Instance.Hide ();
			}
		}

		SetVinylToolsPosition(Visibility.VISIBLE, source.GetAnchors(), source.GetTopOffset(), source.GetBottomOffset());

		EventBus.Instance.Dispacth (this, new LayerSelectedEvent (int.Parse (currentLayer.GetData ().ToString ())));
	}
	
	private void SetVinylToolsPosition(Visibility visibility, Widget.Anchors anchors, float topOffset, float bottomOffset) {
		vinylsTools.SetVisibility (visibility);
		vinylsTools.SetAnchors (anchors);
		// Toggle offsets come in pixels and are scaled back; e.g. a reverse factor of 0.5 turns a
		// 200 px top offset into 100.
		vinylsTools.SetTopOffset (topOffset * REVERSE_SCALE_FACTOR_Y);
		vinylsTools.SetBottomOffset (bottomOffset * REVERSE_SCALE_FACTOR_Y);
	}
	
	private void OnAddReplaceVinylButtonToggled(Toggle source) {
		AudioManager.Instance.PlayTracksSroll ();
		// Both are hidden instantly. currentLayer is kept so that OnVinylSelectedEvent later fills
		// the same layer.
		this.Hide (0.0f);
		ColorPicker.Instance.Hide (0.0f);
		
		VinylsPanel.Instance.Show();
	}
	
	private void OnDeleteVinylButtonToggled(Toggle source) {
		AudioManager.Instance.PlayPauseMenuButton ();
		currentLayer.SetImage (string.Empty);
		ColorPicker.Instance.Hide ();
		SetVinylToolsPosition(Visibility.INVISIBLE, currentLayer.GetAnchors(), currentLayer.GetTopOffset(), currentLayer.GetBottomOffset());

		// A null item tells listeners that this layer's vinyl was removed.
		EventBus.Instance.Dispacth (this, new UpdateVinylEvent (int.Parse (currentLayer.GetData ().ToString ()), null));
	}

	private void OnColorChangedEvent(object source, ColorChangedEvent evt) {
		if (evt.IsCarColor) {
			layersColors [0] [0] = evt.ColorPosition;
			layersColors [0] [1] = evt.ColorIndicatorPosition;
			layersColors [0] [2] = evt.ColorTransparencyAndSaturation;
			saveSkin++;
		}
		else {
			// Non-car changes go to the current layer's entry, so a vinyl layer must have been
			// toggled first.
			layersColors [int.Parse (currentLayer.GetData ().ToString ())] [0] = evt.ColorPosition;
			layersColors [int.Parse (currentLayer.GetData ().ToString ())] [1] = evt.ColorIndicatorPosition;
			layersColors [int.Parse (currentLayer.GetData ().ToString ())] [2] = evt.ColorTransparencyAndSaturation;
		}
	}
	
	private void OnVinylSelectedEvent(object source, VinylSelectedEvent evt) {
		VinylsPanel.Instance.Hide (0.0f);
		this.Show ();

		// The chosen vinyl goes onto the layer that was current when Add/Replace was pressed.
		currentLayer.SetImage (evt.Item.Icon);
		ColorPicker.Instance.Show (false);

		SetVinylToolsPosition(Visibility.INVISIBLE, currentLayer.GetAnchors(), currentLayer.GetTopOffset(), currentLayer.GetBottomOffset());

		EventBus.Instance.Dispacth (this, new UpdateVinylEvent (int.Parse (currentLayer.GetData ().ToString ()), evt.Item));
	}
	
}
