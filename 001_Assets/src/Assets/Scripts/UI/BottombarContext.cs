/*
 * Looks up the bottom bar widgets in a Group once, by name or by a slash-separated path, and keeps
 * them in protected fields that subclasses can use and that getters return. The mode buttons are
 * Groups, the paint shop modes are Toggles and the one-shot actions are Buttons, so each getter
 * returns the type it was looked up with.
 */
using UnityEngine;
using RenreTo.GUI;

public class BottombarContext : StateContext {
	/// <summary>
	/// The mode entries are "ButtonGroup" widgets, so they are kept as Groups and not as Buttons.
	/// </summary>
	protected Label panelBg;
	protected Group multiplayerButton;
	protected Group storyButton;
	protected Group raceButton;
	protected Group freeRoamingButton;
	protected Group garageButton;

	/// <summary>
	/// Buttons that act on the vehicle shown in the garage or store.
	/// </summary>
	protected Button nextButton;
	protected Button buyButton;
	protected Button paintshopButton;
	protected Button improvementsButton;

	protected Button nextVehicleButton;
	protected Button prevVehicleButton;

	/// <summary>
	/// The paint shop tools, held in a group, and their mode switches, kept as Toggles so each
	/// keeps an on or off state.
	/// </summary>
	protected Group paintShopTools;
	protected Toggle layersButton;
	protected Toggle skinsButton;
	protected Toggle moveLayerButton;
	protected Toggle rotateLayerButton;
	protected Toggle scaleLayerButton;
	protected Toggle scaleVerticalLayerButton;
	protected Toggle scaleHorizontalLayerButton;
	protected Button flipHorizontalLayerButton;
	protected Button flipVerticalLayerButton;

	protected Button removeAdsButton;
	protected Button restoreButton;
	protected Label itemPanelDescription;

	/// <summary>
	/// Every lookup happens here, one time, after the base StateContext has been built with the
	/// same group and listener.
	/// </summary>
	public BottombarContext (Group group, IStateListener listener) : base(group, listener) {
		panelBg = group.Get<Label> ("PanelBg");
		multiplayerButton = group.Get<Group> ("MultiplayerButtonGroup");
		storyButton = group.Get<Group> ("StoryButtonGroup");
		raceButton = group.Get<Group> ("RaceButtonGroup");
		freeRoamingButton = group.Get<Group> ("FreeRoamingButtonGroup");
		garageButton = group.Get<Group> ("GarageButtonGroup");

		nextButton = group.Get<Button> ("NextButton");
		buyButton = group.Get<Button> ("BuyButton");
		paintshopButton = group.Get<Button> ("PaintshopButton");
		improvementsButton = group.Get<Button> ("ImprovementsButton");

		nextVehicleButton = group.Get<Button> ("NextVehicle");
		prevVehicleButton = group.Get<Button> ("PrevVehicle");
		paintShopTools = group.Get<Group> ("PaintShopTools");
		// Slash-separated paths reach widgets nested below PaintShopTools without keeping each
		// group in between.
		layersButton = group.Get<Toggle> ("PaintShopTools/LayersButton");
		skinsButton = group.Get<Toggle> ("PaintShopTools/SkinsButton");
		moveLayerButton = group.Get<Toggle> ("PaintShopTools/LayerTools/PositionAndScaleTools/MoveLayerButton");
		rotateLayerButton = group.Get<Toggle> ("PaintShopTools/LayerTools/PositionAndScaleTools/RotateLayerButton");
		scaleLayerButton = group.Get<Toggle> ("PaintShopTools/LayerTools/PositionAndScaleTools/ScaleLayerButton");
		scaleVerticalLayerButton = group.Get<Toggle> ("PaintShopTools/LayerTools/PositionAndScaleTools/ScaleVerticalLayerButton");
		scaleHorizontalLayerButton = group.Get<Toggle> ("PaintShopTools/LayerTools/PositionAndScaleTools/ScaleHorizontalLayerButton");
		// The flip actions are under LayerTools but outside PositionAndScaleTools, and they are
		// Buttons because a flip is done once and not kept as a state.
		flipHorizontalLayerButton = group.Get<Button> ("PaintShopTools/LayerTools/FlipHorizontalLayerButton");
		flipVerticalLayerButton = group.Get<Button> ("PaintShopTools/LayerTools/FlipVerticalLayerButton");

		// The store extras: removing ads, restoring purchases, and a description label for the
		// item panel.
		removeAdsButton = group.Get<Button> ("RemoveAdsButton");
		restoreButton = group.Get<Button> ("RestoreButton");
		itemPanelDescription = group.Get<Label> ("ItemPanelDescription");
	}

	/// <summary>
	/// Each getter returns the widget stored by the constructor; the group is not searched again.
	/// </summary>
	public Label GetPanelBg(){
		return panelBg;
	}

	public Group GetMultiplayerButton () {
		return multiplayerButton;
	}

	public Group GetStoryButton () {
		return storyButton;
	}

	public Group GetRaceButton () {
		return raceButton;
	}

	public Group GetFreeRoamingButton () {
		return freeRoamingButton;
	}

	public Group GetGarageButton () {
		return garageButton;
	}

	public Button GetNextButton () {
		return nextButton;
	}

	public Button GetBuyButton () {
		return buyButton;
	}

	public Button GetPaintshopButton () {
		return paintshopButton;
	}

	public Button GetImprovementsButton () {
		return improvementsButton;
	}

	public Button GetNextVehicleButton () {
		return nextVehicleButton;
	}

	public Button GetPrevVehicleButton () {
		return prevVehicleButton;
	}

	public Group GetPaintShopTools () {
		return paintShopTools;
	}

	public Toggle GetLayersButton () {
		return layersButton;
	}

	public Toggle GetSkinsButton () {
		return skinsButton;
	}

	public Toggle GetMoveLayerButton () {
		return moveLayerButton;
	}

	public Toggle GetRotateLayerButton () {
		return rotateLayerButton;
	}

	public Toggle GetScaleLayerButton () {
		return scaleLayerButton;
	}

	public Toggle GetScaleVerticalLayerButton () {
		return scaleVerticalLayerButton;
	}

	public Toggle GetScaleHorizontalLayerButton () {
		return scaleHorizontalLayerButton;
	}

	public Button GetFlipHorizontalLayerButton () {
		return flipHorizontalLayerButton;
	}

	public Button GetFlipVerticalLayerButton () {
		return flipVerticalLayerButton;
	}

	public Button GetRemoveAdsButton () {
		return removeAdsButton;
	}

	public Button GetRestoreButton () {
		return restoreButton;
	}

	public Label GetItemPanelDescription () {
		return itemPanelDescription;
	}
}
