using System.Collections.Generic;
using UnityEngine;
using RenreTo.GUI;
using RenreTo.Concurrency;
using GUIImage = RenreTo.GUI.Image;

/// <summary>
/// Browses a list of vehicles one at a time. The logo and lock badge update at once, but the 3D
/// model is loaded only after a 0.5 s timer, so quickly stepping through vehicles loads just the
/// last one.
/// </summary>
public class VehicleIterator
{
    protected List<Vehicle> vehicles;
    protected Player player;
    protected GameObject vehiclePrefab;
    protected GameObject vehicleGO;
    protected Renderer vehicleRenderer;

    protected GUIImage logo;
    protected GUIImage lockVehicle;

    protected Timer loadTimer;

    protected int index;
    /// <summary>
    /// int.MaxValue means no vehicle is ever blocked by its Order.
    /// </summary>
    protected int maxOrder = int.MaxValue;

    public void Initialize(bool playerVehicles, int maxOrder = int.MaxValue)
    {
        this.maxOrder = maxOrder;

        // Initialize vehicle logo image
        logo = new GUIImage("CarLogo");
        logo.SetAllAnchors(true);
        logo.SetSize(256, 256);
        
        // Initialize lock image and hide it
        lockVehicle = new GUIImage("LockVehicle", "GuiFinal/Garage/LockVehicle");
        lockVehicle.SetVisibility(Visibility.GONE);
        lockVehicle.SetAllAnchors(true);
        lockVehicle.SetSize(128, 128);

        // Initialize timer
        loadTimer = new Timer(OnVehicleLoadTimeout, 0.5f);

        // Get vehicle object
        vehicleGO = GameObject.FindGameObjectWithTag("Vehicles");
        vehicleRenderer = vehicleGO.transform.Find("Car").renderer;

        // Get player
        SystemInfoDAO systemInfoDAO = new SystemInfoDAO();
        player = systemInfoDAO.GetPlayer();

        // Get vehicles
        VehicleDAO vehicleDAO = new VehicleDAO();
        // The list must hold at least one vehicle, because vehicles[index] is read unconditionally
        // once index is chosen.
        if (playerVehicles)
        {
            // Get owned vehicles
            vehicles = vehicleDAO.GetPlayerVehicles(player);
        }
        else
        {
            // Get all vehicles
            vehicles = vehicleDAO.GetVehicles();
        }
        
        // Init index
        index = 0;

        // Previous selected vehicle
        var prevSelectedVehicle = SessionManager.Instance.Get<Vehicle>(Constants.PLAYER_VEHICLE);
        if (prevSelectedVehicle != null)
        {
            // The previous selection is matched by ID, not by reference. If no vehicle matches,
            // index falls back to 0.
            while (index < vehicles.Count && vehicles[index].ID != prevSelectedVehicle.ID)
            {
                ++index;
            }

            // Not in the list, start from the first one
            if (index >= vehicles.Count)
            {
                index = 0;
            }
        }

        // Set the selected vehicle
        SessionManager.Instance.Set(Constants.PLAYER_VEHICLE, vehicles[index]);
    }

    public void Deinitialize()
    {
        // player doubles as the initialized flag and is cleared last, so a second call does
        // nothing.
        if (!IsInitialized) return;

        // Logo
        if (logo != null)
        {
            logo.Detach();
            logo.Destroy();
            logo = null;
        }

        // Lock image
        if (lockVehicle != null)
        {
            lockVehicle.Detach();
            lockVehicle.Destroy();
            lockVehicle = null;
        }

        // Timer
        loadTimer.Stop();
        // Unhooking the handler stops a timer that is still pending from reaching this instance
        // after teardown.
        loadTimer.handler -= OnVehicleLoadTimeout;
        loadTimer = null;

        // Set original vehicle
        Player currentPlayer = new SystemInfoDAO().GetPlayer();

        // If the selected vehicle is different from the player's vehicle, set the player's
        // vehicle again (so everything changed in garage is reflected in-game)
        if (vehicles != null && vehicles[index].ID != currentPlayer.Vehicle.ID)
        {
            // Browsing leaves the last viewed vehicle in the scene, so the player's own vehicle,
            // wheels and skin are rebuilt here.
            vehicleGO = VehicleLoader.LoadVehicle(currentPlayer.Vehicle, out vehiclePrefab);
            // Returning here skips clearing player, so IsInitialized stays true.
            if (vehiclePrefab == null) return;

            // Load wheels
            VehicleLoader.LoadWheels(currentPlayer, currentPlayer.Vehicle, vehicleGO);

            // Load skins
            var vehicleDAO = new VehicleDAO();
            Item item = vehicleDAO.GetSkinItem(currentPlayer, currentPlayer.Vehicle);
            VehicleLoader.LoadVehicleSkin(currentPlayer.Vehicle, item, vehicleGO);
        }

        // Nullify player
        player = null;
    }

    public bool IsInitialized
    {
        get
        {
            // Set by Initialize and cleared at the end of Deinitialize.
            return player != null;
        }
    }

    public int VehicleCount
    {
        get
        {
            return vehicles == null ? 0 : vehicles.Count;
        }
    }

    public bool IsFirst
    {
        get
        {
            return index == 0;
        }
    }

    public bool IsLast
    {
        get
        {
            return index == vehicles.Count - 1;
        }
    }

    /// <summary>
    /// Stops at the last vehicle. It also stops at the first vehicle whose Order exceeds maxOrder,
    /// so nothing past it can be reached. ShowVehicle runs only on a real move, so there is no
    /// sound or reload at the ends.
    /// </summary>
    public void Next()
    {
        ++index;
        if (index >= vehicles.Count)
        {
            index = vehicles.Count - 1;
        }
        else if (vehicles[index].Order > maxOrder)
        {
            // Dont allow
            --index;
        }
        else
        {
            ShowVehicle(index);
        }
    }

    public void Previous()
    {
        --index;
        if (index < 0)
        {
            index = 0;
        }
        else
        {
            ShowVehicle(index);
        }
    }
    
    public Vehicle Current()
    {
        // Returns null when there is no list or the index is out of range.
        return (vehicles != null && index < vehicles.Count) ? vehicles[index] : null;
    }

    /// <summary>
    /// Removes the current model, shows the logo straight away and restarts the load timer. Calling
    /// Stop before Schedule resets the countdown on every step.
    /// </summary>
    private void ShowVehicle(int index)
    {
        if (vehicles == null || index < 0 || index >= vehicles.Count) return;

        // Play sound
        AudioManager.Instance.PlaySecondaryButton();

        // Clamp vehicle data
        if (vehiclePrefab != null)
        {
            vehiclePrefab = null; // Prefab is not deleted because it belongs to Assets, not the Scene
        }

        // Destroy previous prefab and texture
        if (vehicleGO != null)
        {
            // Destroy previous texture
            var skin = vehicleRenderer.material.mainTexture;
            if (skin != null)
            {
                GameObject.Destroy(skin);
            }

            // Destroy result
            GameObject.Destroy(vehicleGO);
            vehicleGO = null;
        }

        // Display vehicle logo
        ShowVehicleLogo(index);

        // Stop timer
        loadTimer.Stop();

        // Begin timer
        loadTimer.Schedule();
    }

    private void ShowVehicleLogo(int index)
    {
        // Get vehicle
        Vehicle vehicle = vehicles[index];

        if (logo != null)
        {
            // Destroy previous logo
            logo.Destroy();
        }
        
        // The logo and lock are updated only when both images exist and the vehicle has an icon.
        if (logo != null && vehicle.Icon != null && lockVehicle != null)
        {
            // Show new logo
            logo.SetImage(vehicle.Icon);
            logo.SetWidth(logo.GetImage().width);
            logo.SetHeight(logo.GetImage().height);
            // Clearing the animation first lets the fade restart from full alpha each time.
            logo.SetWidgetAnimation(null, null);
            logo.SetVisibility(Visibility.VISIBLE);
            logo.SetAlpha(1);
            logo.SetWidgetAnimation(new FadeOutAnimation(1, 1, 0.5f), null);

            // Hide previous lock
            lockVehicle.SetWidgetAnimation(null, null);
            lockVehicle.SetVisibility(Visibility.GONE);

            // Show new lock (if needed)
            if (!vehicle.CanBeBuyed && !IsLent(vehicle))
            {
                // The lock shows only for vehicles that can neither be bought nor are lent.
                lockVehicle.SetWidgetAnimation(
                    new FadeInAnimation(1, 1, 1),
                    null);
            }
        }
    }

    /// <summary>
    /// Loads the vehicle at the current index once the timer fires. Only an owned vehicle becomes
    /// the player's vehicle and is saved to the session; others are just previewed.
    /// VehicleSelectedEvent is dispatched in both cases.
    /// </summary>
    private void OnVehicleLoadTimeout(Timer t)
    {
        Vehicle vehicle = vehicles[index];
        PlayerDAO PlayerDAO = new PlayerDAO();

        if (PlayerDAO.IsMyOwn(player, vehicle))
        {
            player.Vehicle = vehicle;
            PlayerDAO.Persist(player);
        }

        // Load vehicle
        vehicleGO = VehicleLoader.LoadVehicle(vehicle, out vehiclePrefab);
        // Refreshed so the next ShowVehicle destroys the texture of this model, not the one found
        // in Initialize.
        vehicleRenderer = vehicleGO.transform.Find("Car").renderer;

        // Load wheels
        VehicleLoader.LoadWheels(player, vehicle, vehicleGO);
        
        // Load skins
        var vehicleDAO = new VehicleDAO();
        Item item = vehicleDAO.GetSkinItem(player, vehicle);
        VehicleLoader.LoadVehicleSkin(item, false);

        // Update vehicle selected
        EventBus.Instance.Dispacth(this, new VehicleSelectedEvent(vehicle));

        // Save to session so it can be used on other scenes (only when changing the vehicle)
        if (PlayerDAO.IsMyOwn(player, vehicle))
        {
            SessionManager.Instance.Set(Constants.PLAYER_VEHICLE, vehicle);
        }
    }

    private bool IsLent(Vehicle vehicle)
    {
        ItemDAO itemDAO = new ItemDAO();
        return itemDAO.IsLent(vehicle);
    }
}
