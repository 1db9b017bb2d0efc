/*
 * Runs a slowing skin roulette on the player's car and saves the skin it stops on. For the vehicle
 * with ID 1, Start loads every skin texture and starts a chain of timers. Each tick shows the next
 * texture and reschedules itself with a longer delay until the chain ends. A one-time story dialog
 * may then run before FinishSelection stores the skin as owned and applied, dispatches
 * GameStartEvent and removes the component. In every other case the default skin is loaded and the
 * game starts at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using RenreTo.GUI;
using RenreTo.Concurrency;
using RenreTo.Gestures;
using RenreTo.Persistence;

public class RandomSkins : MonoBehaviour
{
    private GameObject vehicle;
    private List<Skin> skinItems;
    private Dictionary<int, Texture> skinTextures = new Dictionary<int, Texture>();
    private Timer timer;
    private Timer finishSelection;
    private Label randomMessage;
    private int index;

    private void Start() {
        GUIBinder.BindUi(this, "GUI/Json/Random");

        VehicleDAO vehicleDao = new VehicleDAO();
		SystemInfoDAO playerDao = new SystemInfoDAO();
		Player player = playerDao.GetPlayer();

        vehicle = GameObject.FindGameObjectWithTag("Vehicles");
        if (vehicle != null && player.Vehicle.ID == 1) {
            vehicle = vehicle.transform.FindChild("Car").gameObject;

            skinItems = vehicleDao.GetVehicleSkins(player.Vehicle);
            // Keys are the list positions, so index % Count picks the same skin in skinTextures
            // and in skinItems.
            for (int i=0; i<skinItems.Count; i++) {
                skinTextures.Add(i, TextureLoader.Load(Path.Combine(Application.persistentDataPath, skinItems[i].ItemPath).Replace('\\', '/'), false));
            }

            if (skinItems.Count > 0) {
                // The int overload of Random.Range excludes the upper bound, so the roulette
                // starts at a position from 0 to Count-1.
                index = Random.Range(0, skinTextures.Count);
                timer = new Timer(OnTimerExpire, 0.1f);
                timer.Schedule();
            } else { //0 skins
                VehicleLoader.LoadVehicleSkin(player.Vehicle, null, false);
                EventBus.Instance.Dispacth(this, new GameStartEvent());
                Destroy(this);
            }
        } else {
            VehicleLoader.LoadVehicleSkin(player.Vehicle, null, false);
            EventBus.Instance.Dispacth(this, new GameStartEvent());
            Destroy(this);
        }
    }

    private void OnTimerExpire(Timer timer) {
        vehicle.renderer.material.mainTexture = skinTextures[index % skinTextures.Count];
        VehicleLoader.SetupReflection(vehicle.transform.parent.gameObject, 256);
        
        // Delays grow by 10% per tick: 0.1, 0.11, 0.121 … 0.345, 0.380. The 0.380 tick is the
        // first at or above 0.35, so 15 textures are shown and index advances 14 times before the
        // finish timer starts.
        if (timer.Delay < 0.35f) {
            this.timer = new Timer(OnTimerExpire, timer.Delay * 1.1f);
            index++;
            this.timer.Schedule();
        } else {
            finishSelection = new Timer(OnFinishSelectionExpire, 0.3f);
            finishSelection.Schedule();
        }
    }

    private void OnFinishSelectionExpire(Timer timer)
    {
        StoryDAO dao = new StoryDAO();
        if (dao.GetStory(5) == null) {
            // Only a negative page index persists Story 5, and then finishes the selection after a
            // further half-second timer.
            NewStoryDialog.Show(5, 0.5f, (pageindex) => {
                if (pageindex < 0) {
                    Story s = new Story(5);
                    dao.Persist(s);

                    new Timer((newTimer) => {
                        FinishSelection();
                    }, 0.5f).Schedule();
                }
            });
        } else {
            FinishSelection();
        }
    }

    private void FinishSelection() {
        PlayerDAO playerDao = new PlayerDAO();
		SystemInfoDAO systemInfoDao = new SystemInfoDAO();
        Player player = systemInfoDao.GetPlayer();
        
        // index is not advanced after the final tick, so this is the skin last shown on the car.
        Skin skinItem = skinItems[index % skinItems.Count];
        playerDao.Persist(new PlayerItem(player, skinItem));
        
        AppliedItem applied = new AppliedItem(player, skinItem, player.Vehicle);
        playerDao.Persist(applied, true);
        
        randomMessage.SetWidgetAnimation(new FadeInOutAnimation(1, 3, 0.5f, 1, 0), null);
        EventBus.Instance.Dispacth(this, new GameStartEvent());
        Destroy(this);
    }
}
