/*
 * Renders a top-down minimap of the area around the player car into a small temporary render
 * texture and draws it as a square in the screen's upper left. The camera follows the car at a
 * fixed height, turning with its heading. On top of the map, OnGUI places icons: quest markers are
 * pinned to the map edge when out of range, and vehicles appear only inside the inscribed circle.
 * The vehicle list and the player car arrive through event bus subscriptions, and the component
 * disables itself in Awake until something enables it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RenreTo.GUI;

[RequireComponent(typeof(Camera))]
public class MinimapCamera : MonoBehaviour {

    /// <summary>
    /// Ratio of real screen height to the GUI's reference height; every pixel constant below is
    /// multiplied by it.
    /// </summary>
    private static readonly float SCALE_FACTOR = GUIManager.GetScreenHeight() / (float)GUIManager.RelativeHeight;

    private static readonly float LEFT_OFFSET = 15 * SCALE_FACTOR;
    private static readonly float TOP_OFFSET = 65 * SCALE_FACTOR;
    private static readonly float AIRPLAY_TOP_OFFSET = 150 * SCALE_FACTOR;
    private static readonly float SIZE = 120 * SCALE_FACTOR;

    private static MinimapCamera _instance;
    public static MinimapCamera Instance {
        get {
            return _instance;
        }
        private set {
            _instance = value;
        }
    }

    public GameObject playerCar;
    public float distanceFromStreet = 40;

    [SerializeField]
    private int width;
    [SerializeField]
    private int height;
    [SerializeField]
    private Material material;
    [SerializeField]
    private Shader replaceShaderForStreet;

    private Camera cam;
    public RenderTexture cameraTexture;

    [SerializeField]
    private Texture2D background;
    [SerializeField]
    private Texture2D dot;
    [SerializeField]
    private Texture2D questDot;
    [SerializeField]
    private Texture2D arrow;
    private RusherVehicle[] vehicles;

    void Awake () {
        Instance = this;
        EventBus.Instance.Subscribe<SpawnEvent>(this);
        EventBus.Instance.Subscribe<VehicleInitializedEvent>(this);

        cam = GetComponent<Camera>();

        // Rounds the serialized sizes to the nearest power of two before allocating the texture.
        width = Mathf.ClosestPowerOfTwo(width);
        height = Mathf.ClosestPowerOfTwo(height);

        // Allocated from Unity's temporary pool without a depth buffer; OnDestroy returns it with
        // ReleaseTemporary.
        cameraTexture = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB4444);

        if(cam != null) {
            cam.clearFlags = CameraClearFlags.SolidColor;
            // A transparent clear lets the background texture drawn beneath it in OnGUI show
            // through.
            cam.backgroundColor = Color.clear;
            cam.aspect = 1.0f;
            cam.targetTexture = cameraTexture;

            RenderTexture.active = cameraTexture;
        }

        // Update and OnGUI stay off until something re-enables this component.
        enabled = false;
	}

    void OnDestroy() {
        RenderTexture.ReleaseTemporary(cameraTexture);
    }

    void Update () {
        if(playerCar == null) {
            return;
        }
        if(vehicles == null) {
            FindVehicles();
        }

        transform.position = new Vector3(playerCar.transform.position.x, distanceFromStreet, playerCar.transform.position.z);
        // Only the horizontal heading is kept, so the map rotates with the car's yaw but ignores
        // pitch and roll.
        transform.forward = new Vector3(playerCar.transform.forward.x, 0, playerCar.transform.forward.z);
        // Pitches the camera 90 degrees to look straight down while keeping the yaw just set.
        transform.rotation = Quaternion.Euler(90,transform.rotation.eulerAngles.y,transform.rotation.eulerAngles.z);
    }

    void OnGUI () {
        if(cameraTexture != null) {
            float left = LEFT_OFFSET;
            float top = TOP_OFFSET;
            Rect rect = new Rect(left, top, SIZE, SIZE);

            if(background != null) {
                GUI.DrawTexture(rect, background);
            }

            GUI.DrawTexture(rect, cameraTexture);
        }

        DrawQuests();
        DrawVehicles();
    }

    public void Destroy() {
        Instance = null;
        Destroy(gameObject);
    }
    
    public void FindVehicles() {
        vehicles = FindObjectsOfType(typeof(RusherVehicle)) as RusherVehicle[];
    }

    private void DrawVehicles() {
        if(vehicles == null || dot == null || arrow == null) {
            return;
        }

        // Pixels per world unit: the orthographic size is half the view height in world units, and
        // half the map square is SIZE * 0.5 pixels.
        float ss = SIZE * 0.5f / cam.orthographicSize;
        float arrowWidth = arrow.width * 0.8f * SCALE_FACTOR;
        float arrowHeight = arrow.height * 0.8f * SCALE_FACTOR;
        float dotWidth = dot.width * SCALE_FACTOR;
        float dotHeight = dot.height * SCALE_FACTOR;

        float left = LEFT_OFFSET;
        float top = TOP_OFFSET;
        foreach(RusherVehicle vehicle in vehicles) {
            try {
                Vector3 position = Vector3.Scale(transform.InverseTransformPoint(vehicle.Transform.position), new Vector3(ss, ss, ss));
                position.z = 0.0f;

                // SIZE is 120 * SCALE_FACTOR, so the 60 * SCALE_FACTOR radius is the circle
                // inscribed in the map square; vehicles outside it are not drawn.
                if(position.x*position.x + position.y*position.y < (60*SCALE_FACTOR)*(60*SCALE_FACTOR)) {
                    if(vehicle.IsHuman) {
                        // The human vehicle gets the arrow at 80% of its scaled size; screen y is
                        // subtracted because GUI coordinates grow downward.
                        GUI.DrawTexture(new Rect(left + SIZE * 0.5f + position.x - arrowWidth * 0.4f, top + SIZE * 0.5f - position.y - arrowHeight * 0.4f, arrowWidth, arrowHeight), arrow);
                    } else {
                        GUI.DrawTexture(new Rect(left + SIZE * 0.5f + position.x - dotWidth * 0.5f, top + SIZE * 0.5f - position.y - dotHeight * 0.5f, dotWidth, dotHeight), dot);
                    }
                }

            }
            catch { }
        }
    }

    private void DrawQuests() {
        // Quest markers are hidden entirely while a quest is active.
        if(QuestPanel.all.Count == 0 || questDot == null || QuestPanel.ActiveQuest != null) {
            return;
        }

        float ss = SIZE * 0.5f / cam.orthographicSize;
        float questWidth = questDot.width * SCALE_FACTOR;
        float questHeight = questDot.height * SCALE_FACTOR;

        float left = LEFT_OFFSET;
        float top = TOP_OFFSET;
        foreach(QuestPanel quest in QuestPanel.all) {
            Vector3 position = Vector3.Scale(transform.InverseTransformPoint(quest.transform.position), new Vector3(ss, ss, ss));
            position.z = 0.0f;
            // Clamping to half the map size pins distant quests to the border in their direction
            // rather than dropping them.
            position = Vector3.ClampMagnitude(position, SIZE * 0.5f);

            GUI.DrawTexture(new Rect(left + SIZE * 0.5f + position.x - questWidth * 0.5f, top + SIZE * 0.5f - position.y - questHeight * 0.5f, questWidth, questHeight), questDot);
        }
    }

    void OnRenderImage (RenderTexture source, RenderTexture destination) {
        // Tells Unity that reusing this texture's previous contents is expected, then draws the
        // camera image through the material.
        cameraTexture.MarkRestoreExpected();
        Graphics.Blit(source, destination, material);
    }
    
    private void OnVehicleInitializedEvent(object src, VehicleInitializedEvent evt) {
        List<RusherVehicle> vehiclesList = new List<RusherVehicle>();
        if(vehicles != null) {
            vehiclesList.AddRange(vehicles);
        }
        // Copies the current array into a list, appends, and builds a new array, so each
        // initialized vehicle is added once per event.
        vehiclesList.Add(evt.RusherVehicle as RusherVehicle);
        vehicles = vehiclesList.ToArray();
    }

    private void OnSpawnEvent(object src, SpawnEvent evt) {
        // Picks the first spawned object whose name equals the player constant; with no match
        // playerCar becomes null and Update does nothing.
        playerCar = evt.SpawnedObejcts.Values.Where(v => v.name.Equals(Constants.PLAYER_GO_NAME)).FirstOrDefault();

        cam.transform.forward = -Vector3.up;
    }
}
