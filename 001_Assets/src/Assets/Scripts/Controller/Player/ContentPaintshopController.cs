/*
 * Runs the paint shop screen, where the player recolours the current vehicle, places vinyl
 * textures on six layers, saves or deletes custom skins and shares screenshots. Bind hides the
 * garage, takes over touch input from the orbital camera, subscribes to the paint shop events and
 * builds the customizer once the vehicle's default skin has loaded. Touches are routed either to
 * the customizer or to the camera, and panel events edit the customizer's layers. A list of
 * colours, parallel to the layers by index, remembers each layer's colour across vinyl changes.
 * Unbind undoes every step of Bind and destroys the customizer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fusion.Social;
using RenreTo.Gestures;
using UnityEngine;
using RenreTo.GUI;

public class ContentPaintshopController : IStateController {

    private OrbitalCamera cameraController;

    private Customizer customizer;

    /// <summary>
    /// Palette from which a random colour is drawn when a vinyl is first placed on a layer that has
    /// no colour yet.
    /// </summary>
    private List<DBColor> paletteColors = new List<DBColor>();

    private CustomizerController customizerController;

    private ContentContext context;

    private PlayerDAO playerDAO;
    private Player player;

    private RenreTo.GUI.Group content;

    /// <summary>
    /// Chosen on touch began so that the drag and touch-ended events of the same gesture go to the
    /// same target, the customizer or the camera.
    /// </summary>
    private bool isCameraCustomizer;

    private GameObject garage;
    private GameObject garagefloor;

    /// <summary>
    /// One entry per customizer layer, at the same index. Color.clear means no colour has been
    /// chosen for that layer yet; otherwise it holds the colour to restore when a vinyl is put back
    /// on an emptied layer.
    /// </summary>
    private List<Color> colors = new List<Color>();

    public void Bind(StateContext context) {
        // Frees unreferenced assets and forces a collection before this state allocates its own
        // layers and textures.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        this.context = context as ContentContext;

        cameraController = (OrbitalCamera)GameObject.FindObjectOfType(typeof(OrbitalCamera));
        content = this.context.GetContents();
        if (content != null) {
            content.OnTap += OnPaintshopContainerTap;
            content.OnDrag += OnPaintshopContainerDrag;
            content.OnTouchBegan += OnPaintshopContainerTouchBegan;
            content.OnTouchEnded += OnPaintshopContainerTouchEnded;
        }
        // The camera's own input handlers are removed so touches reach it only through the content
        // handlers below; Unbind installs them again.
        cameraController.UninstallEvents();
        cameraController.AutoRotation = false;

        // Each subscription here has a matching Unsubscribe in Unbind, and each event type is
        // handled by the private On<EventType> method of the same name below.
        EventBus.Instance.Subscribe<ScreenshotEvent>(this);
        EventBus.Instance.Subscribe<LayerPanelEvent>(this);
        EventBus.Instance.Subscribe<LayerSelectedEvent>(this);
        EventBus.Instance.Subscribe<UpdateVinylEvent>(this);
        EventBus.Instance.Subscribe<ColorChangedEvent>(this);
        EventBus.Instance.Subscribe<SkinSelectedEvent>(this);
        EventBus.Instance.Subscribe<SkinSavedEvent>(this);
        EventBus.Instance.Subscribe<SkinItemDeleteEvent>(this);
        EventBus.Instance.Subscribe<LayerFlipEvent>(this);
        EventBus.Instance.Subscribe<LayerToggleChangeEvent>(this);

        // Setup a new customizer
        GameObject target = GameObject.FindGameObjectWithTag("Vehicles");

        // Setup colors
        paletteColors = new ColorDAO().GetPalleteColors();

        // Setup player
        player = new SystemInfoDAO().GetPlayer();
        playerDAO = new PlayerDAO();

        // The customizer is created only inside this callback, so until it runs the touch handlers
        // see a null customizer and return early.
        VehicleLoader.LoadVehicleDefaultSkin(player.Vehicle, null, false, (Texture2D skin) => {
            customizer = new Customizer(target.transform.FindChild("Car").gameObject, "Customizer");
            // Creates six empty, clear layers and adds one clear entry to colors for each, so
            // layer index and colors index line up.
            for (int i = 0; i < 6; i++) {
                customizer.CreateLayer(i.ToString(), Color.clear, null);
                colors.Add(Color.clear);
            }
            // The controller is attached to the camera's GameObject and limited to the Vehicles
            // layer; Unbind destroys it.
            customizerController = (CustomizerController)cameraController.gameObject.AddComponent(typeof(CustomizerController));
            customizerController.Customizer = customizer;
            customizerController.layer = LayerMask.NameToLayer("Vehicles");
        });

        garage = GameObject.Find("Garage");
        garagefloor = GameObject.Find("garagefloor");
        // The garage is hidden while painting and shown again in Unbind.
        garage.SetActive(false);
        garagefloor.SetActive(false);

        // Starts a timed analytics event that Unbind ends.
        RusherFlurry.SharedInstance.LogEvent("PAINTSHOP_USAGE_TIME", true);
    }

    public void Unbind(StateContext context) {
        EventBus.Instance.Unsubscribe<ScreenshotEvent>(this);
        EventBus.Instance.Unsubscribe<LayerPanelEvent>(this);
        EventBus.Instance.Unsubscribe<LayerSelectedEvent>(this);
        EventBus.Instance.Unsubscribe<UpdateVinylEvent>(this);
        EventBus.Instance.Unsubscribe<ColorChangedEvent>(this);
        EventBus.Instance.Unsubscribe<SkinSelectedEvent>(this);
        EventBus.Instance.Unsubscribe<SkinSavedEvent>(this);
        EventBus.Instance.Unsubscribe<SkinItemDeleteEvent>(this);
        EventBus.Instance.Unsubscribe<LayerFlipEvent>(this);
        EventBus.Instance.Unsubscribe<LayerToggleChangeEvent>(this);
        // Detaches the handler that OnScreenshotEvent may have attached; removing a delegate that
        // was never added has no effect in C#.
        this.context.GetSocialPanel().OnPlatformSelected -= HandleScreenshotPublisherOnClick;

        content = this.context.GetContents();
        if (content != null) {
            content.OnTap -= OnPaintshopContainerTap;
            content.OnDrag -= OnPaintshopContainerDrag;
            content.OnTouchBegan -= OnPaintshopContainerTouchBegan;
            content.OnTouchEnded -= OnPaintshopContainerTouchEnded;
        }
        // Restores the camera input and auto rotation that Bind turned off.
        cameraController.InstallEvents();
        cameraController.AutoRotation = true;

        customizer.Destroy();

        GameObject.Destroy(customizerController);
        customizerController.Customizer = null;
        customizer = null;

        garage.SetActive(true);
        garagefloor.SetActive(true);

        RusherFlurry.SharedInstance.EndTimedEvent("PAINTSHOP_USAGE_TIME");
    }

    public void OnChangeStateCancelled() {
    }

    public bool CanChangeToState() {
        return true;
    }

    /// <summary>
    /// Rebuilds the platform list on every screenshot. With more than one posting platform the
    /// social panel is toggled and the player picks one; with exactly one it publishes at once,
    /// skipping the achievement updates in HandleScreenshotPublisherOnClick; with none it only sets
    /// up the panel.
    /// </summary>
    private void OnScreenshotEvent(object source, ScreenshotEvent e) {
        if (!MobileUtils.IsTablet()) {
            this.context.GetSocialPanel().SetTopOffset(88f);
            this.context.GetSocialPanel().SetRightOffset(87f);
        } else {
            this.context.GetSocialPanel().SetRightOffset(275);
        }
        this.context.GetSocialPanel().ClearPlatforms();
        this.context.GetSocialPanel().SetBackgroundVisible(true);
        this.context.GetSocialPanel().SetShankVisible(true);

        ISocialPlatform[] postSocialPlatforms = SocialManager.Instance.GetPlatforms(SocialFeatures.Post, false);
        foreach (ISocialPlatform socialPlatform in postSocialPlatforms) {
            this.context.GetSocialPanel().AddPlatform(socialPlatform);
        }
        if (postSocialPlatforms.Length > 1) {
            // Removing before adding keeps a single subscription even after repeated screenshots.
            this.context.GetSocialPanel().OnPlatformSelected -= HandleScreenshotPublisherOnClick;
            this.context.GetSocialPanel().OnPlatformSelected += HandleScreenshotPublisherOnClick;

            // Acts as a toggle: a hidden social panel fades in while the player panel fades out,
            // and a visible one does the reverse.
            if (this.context.GetSocialPanel().GetVisibility().Equals(RenreTo.GUI.Visibility.Invisible)) {
                this.context.GetPlayerPanel().SetWidgetAnimation(new FadeOutAnimation(.5f), null);
                this.context.GetSocialPanel().SetWidgetAnimation(new FadeInAnimation(0.5f), null);
            } else {
                this.context.GetPlayerPanel().SetWidgetAnimation(new FadeInAnimation(.5f), null);
                this.context.GetSocialPanel().SetWidgetAnimation(new FadeOutAnimation(0.5f), null);
            }
        } else if (postSocialPlatforms.Length == 1) {
            ScreenshotPublisher.Instance.Publish(
                    Localize.Instance.LocalizeKey("@{Facebook.Message}"),
                    postSocialPlatforms[0]);
        }
    }

    private void HandleScreenshotPublisherOnClick(ISocialPlatform socialPlatform) {
        // PaintIt is completed only on the first share, and that same call is the only one that
        // raises JustPosing through this branch.
        if (!AchievementManager.Instance.IsAchieved(Achievement.AchievementID.PaintIt)) {
            AchievementManager.Instance.SetProgress(Achievement.AchievementID.PaintIt, 100d);
            AchievementManager.Instance.SetProgress(Achievement.AchievementID.JustPosing, AchievementManager.Instance.GetProgress(Achievement.AchievementID.JustPosing) + 3.45);
        }
        bool oldVal = AchievementManager.Instance.IsAchieved(Achievement.AchievementID.WannaSellIt);
        // WannaSellIt grows by a fixed step per share until it is achieved. JustPosing gets its
        // extra step only on the share that moves WannaSellIt from not achieved to achieved.
        if (!oldVal) {
            AchievementManager.Instance.SetProgress(Achievement.AchievementID.WannaSellIt, AchievementManager.Instance.GetProgress(Achievement.AchievementID.WannaSellIt) + 6.7);
            if (!oldVal && AchievementManager.Instance.IsAchieved(Achievement.AchievementID.WannaSellIt)) {
                AchievementManager.Instance.SetProgress(Achievement.AchievementID.JustPosing, AchievementManager.Instance.GetProgress(Achievement.AchievementID.JustPosing) + 3.45);
            }
        }

        LeaderboardManager.Instance.Increment(1, 20);
        ScreenshotPublisher.Instance.Publish(
            Localize.Instance.LocalizeKey("@{Facebook.Message}"),
            socialPlatform);
    }

    private void OnPaintshopContainerTap(TapEvent e) {
        if (customizer == null) {
            return;
        }

        // Converts the touch y into the bottom-origin screen coordinates that ScreenPointToRay
        // expects; with a screen height of 768, a touch at y 100 becomes 668.
        Vector2 position = new Vector2(e.Touch.Position.x, GUIManager.GetScreenHeight() - e.Touch.Position.y);
        RaycastHit hit;
        // The mask limits the ray to the Vehicles layer. Unity fills RaycastHit.textureCoord only
        // for MeshCollider hits, and that UV selects the layer.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Vehicles"))) {
            int layerIndex = customizer.GetLayerIndex(hit.textureCoord);
            // A negative index means no layer covers that UV, so the active layer is left
            // unchanged.
            if (layerIndex < 0) {
                return;
            }
            customizer.ActiveLayer = layerIndex;
        }
    }

    private void OnPaintshopContainerDrag(DragEvent e) {
        if (customizer == null) {
            return;
        }

        if (isCameraCustomizer) {
            customizerController.OnDrag(e);
        } else {
            cameraController.OnDrag(e);
        }
    }

    private void OnPaintshopContainerTouchBegan(TouchBeganEvent e) {
        if (customizer == null) {
            return;
        }

        // A single finger that lands on the car edits the active layer, and pinch is turned off so
        // the camera cannot zoom during the edit. Any other touch moves the camera. TouchEnded
        // turns pinch back on in both cases.
        if (GestureSystem.SharedInstance.TouchCount == 1 && DidHitTheCar(e.Touch)) {
            isCameraCustomizer = true;
            cameraController.UninstallPinch();
            customizerController.OnTouchBegan(e);
        } else {
            isCameraCustomizer = false;
            cameraController.OnTouchBegan(e);
        }
    }

    private void OnPaintshopContainerTouchEnded(TouchEndedEvent e) {
        if (customizer == null) {
            return;
        }

        if (isCameraCustomizer) {
            customizerController.OnTouchEnded(e);
        } else {
            cameraController.OnTouchEnded(e);
        }
        cameraController.InstallPinch();
    }

    private bool DidHitTheCar(TouchInfo touch) {
        Vector2 position = new Vector2(touch.Position.x, GUIManager.GetScreenHeight() - touch.Position.y);
        // Uses the same y conversion as the tap handler and only reports whether anything on the
        // Vehicles layer was hit.
        return Physics.Raycast(cameraController.camera.ScreenPointToRay(position), Mathf.Infinity, 1 << LayerMask.NameToLayer("Vehicles"));
    }

    private void OnLayerSelectedEvent(object sender, LayerSelectedEvent evt) {
        // Panel layer numbers start at 1, so panel layer 1 selects customizer layer 0.
        customizer.ActiveLayer = evt.LayerIndex - 1;
    }

    private void OnColorChangedEvent(object sender, ColorChangedEvent evt) {
        if (evt.IsCarColor) {
            // The car colour changes the base colour; any other colour goes to the active layer
            // and is stored in colors, so a later vinyl change can restore it. A negative
            // ActiveLayer means no layer is selected.
            customizer.BaseColor = evt.Color;
        } else {
            if (customizer.ActiveLayer < 0) {
                return;
            }
            customizer.GetActiveLayer().Color = evt.Color;
            colors[customizer.Layers.IndexOf(customizer.GetActiveLayer())] = evt.Color;
            customizer.Render();
        }
    }

    private void OnLayerFlipEvent(object sender, LayerFlipEvent e) {
        if (customizer.ActiveLayer < 0) {
            return;
        }
        // A vertical flip mirrors along Y; every other direction mirrors along X.
        if (e.Direction.Equals(LayerFlipEvent.FlipDirection.Vertical)) {
            FlipY(customizer.GetActiveLayer());
        } else {
            FlipX(customizer.GetActiveLayer());
        }
    }

    /// <summary>
    /// Negating one scale axis mirrors the layer, and a second flip undoes it; a scale of (1.5, 1)
    /// becomes (-1.5, 1).
    /// </summary>
    private void FlipX(Layer layer) {
        if (layer == null) {
            return;
        }
        Vector2 scale = layer.Scale;
        scale.x *= -1;
        layer.Scale = scale;
        customizer.Render();
    }

    private void FlipY(Layer layer) {
        if (layer == null) {
            return;
        }
        Vector2 scale = layer.Scale;
        scale.y *= -1;
        layer.Scale = scale;
        customizer.Render();
    }

    private void OnLayerToggleChangeEvent(object sender, LayerToggleChangeEvent evt) {
        // Maps each toolbar action to a customizer mode; any unlisted action sets None.
        switch (evt.Action) {
            case LayerToggleChangeEvent.LayerActionType.Move:
                customizerController.Mode = CustomizerController.CustomizationMode.Move;
                break;
            case LayerToggleChangeEvent.LayerActionType.Rotate:
                customizerController.Mode = CustomizerController.CustomizationMode.Rotate;
                break;
            case LayerToggleChangeEvent.LayerActionType.Scale:
                customizerController.Mode = CustomizerController.CustomizationMode.ScaleXY;
                break;
            case LayerToggleChangeEvent.LayerActionType.ScaleX:
                customizerController.Mode = CustomizerController.CustomizationMode.ScaleX;
                break;
            case LayerToggleChangeEvent.LayerActionType.ScaleY:
                customizerController.Mode = CustomizerController.CustomizationMode.ScaleY;
                break;
            default:
                customizerController.Mode = CustomizerController.CustomizationMode.None;
                break;
        }
    }

    private void OnUpdateVinylEvent(object sender, UpdateVinylEvent evt) {
        // Panel layer numbers start at 1, so the customizer and colors are indexed one lower.
        int layerIndex = evt.LayerIndex - 1;

        Layer layer = customizer.GetLayer(layerIndex);

        if (layer == null) {
            return;
        }

        // A null item means the vinyl is being removed. Resources.Load returns null for a missing
        // path, which is then handled the same way.
        Texture2D texture = evt.Item == null ? null : Resources.Load(evt.Item.ItemPath, typeof(Texture2D)) as Texture2D;

        // A new vinyl on a never-coloured, empty layer gets a random palette colour, or red if the
        // palette is empty, which is also stored. A new vinyl on an emptied layer regains its
        // stored colour. Removing a vinyl clears the layer colour but keeps the stored one.
        // Replacing one vinyl with another keeps the current colour.
        if (colors[layerIndex] == Color.clear && texture != null && layer.Texture == null) {
            // Random.Range with ints excludes the maximum, so the index runs from 0 to Count - 1.
            layer.Color = paletteColors.Count > 0 ? paletteColors[UnityEngine.Random.Range(0, paletteColors.Count)].Color : Color.red;
            colors[layerIndex] = layer.Color;
        } else if (colors[layerIndex] != Color.clear && layer.Texture == null && texture != null) {
            layer.Color = colors[layerIndex];
        } else if (layer.Texture != null && texture == null) {
            layer.Color = Color.clear;
        }

        layer.Texture = texture;

        customizer.Render();
    }

    private void OnLayerPanelEvent(object sender, LayerPanelEvent evt) {
        customizer.SwitchBackToRenderTexture();
    }

    private void OnSkinSelectedEvent(object sender, SkinSelectedEvent evt) {
        // The choice is saved as applied only for skins the player owns, but the texture is shown
        // either way.
        if (playerDAO.IsMyOwn(player, evt.Skin))
            playerDAO.Persist(new AppliedItem(player, (Item)evt.Skin, player.Vehicle), true);

        // The path is built under persistentDataPath and backslashes are turned into forward
        // slashes before loading.
        customizer.SwitchToTexture(TextureLoader.Load(Path.Combine(Application.persistentDataPath, evt.Skin.ItemPath).Replace('\\', '/'), false));
    }

    private void OnSkinSavedEvent(object sender, SkinSavedEvent evt) {
        try {
            CategoryDAO categoryDAO = new CategoryDAO();
            VehicleDAO vehicleDAO = new VehicleDAO();
            ItemDAO itemDAO = new ItemDAO();

            // The skin is persisted first so it receives an ID, then the ID is appended to its
            // path and the skin is saved again. For a vehicle named "Rally", a category named
            // "Skins", two existing skins and ID 15, the path becomes
            // Vehicles/Skins/RallyCustom215.png after spaces are removed.
            Skin skin = new Skin();
            skin.Name = player.Vehicle.Name + "Custom";
            skin.Icon = categoryDAO.GetSkinCategory().Name + "/" + skin.Name + vehicleDAO.GetVehicleSkins(player.Vehicle).Count.ToString();
            skin.ItemPath = "Vehicles/" + skin.Icon;
            skin.PublishingDate = DateTime.Now;
            skin.Price = 0;
            skin.Category = categoryDAO.GetSkinCategory();
            skin.Vehicle = player.Vehicle;
            vehicleDAO.Persist(skin);

            playerDAO.Persist(new PlayerItem(player, skin));
            playerDAO.Persist(new AppliedItem(player, skin, player.Vehicle), true);
            skin.ItemPath = (skin.ItemPath + skin.ID + ".png").Replace(" ", string.Empty);
            itemDAO.Persist(skin);

            // The image is written to the final path, and the screen goes back only when the save
            // callback runs.
            customizer.Save(Path.Combine(Application.persistentDataPath, skin.ItemPath), () => {
                TopbarContext context = GameObject.FindObjectOfType<InterfaceManager>().TopbarContext as TopbarContext;
                if (context != null) {
                    context.GoBack();
                }
            });
        } catch (Exception e) {
            Debug.LogError(e.Message);
        }
    }

    private void OnSkinItemDeleteEvent(object sender, SkinItemDeleteEvent evt) {
        VehicleDAO vehicleDAO = new VehicleDAO();

        // The vehicle's first skin is treated as its default. It is applied and displayed before
        // the deleted skin's file and records are removed.
        Skin defaultSkin = vehicleDAO.GetVehicleSkins(player.Vehicle)[0];
        playerDAO.Persist(new AppliedItem(player, defaultSkin, player.Vehicle), true);
        customizer.SwitchToTexture(TextureLoader.Load(Path.Combine(Application.persistentDataPath, defaultSkin.ItemPath).Replace('\\', '/'), false));

        string path = Path.Combine(Application.persistentDataPath, evt.Skin.ItemPath).Replace('\\', '/');
        // The file is deleted only if it exists, so the database records are removed even when the
        // image is already gone.
        if (File.Exists(path)) {
            File.Delete(path);
        }

        vehicleDAO.Delete(evt.Skin);
        playerDAO.DeleteAppliedItem(new AppliedItem(player, evt.Skin, player.Vehicle));

        SkinsPanel.Instance.Hide();
    }
}
