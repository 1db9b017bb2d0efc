/*
 * Shows each splash texture in turn for duration seconds, then plays the intro movie and loads the
 * next scene once persistent data is ready. Start runs as a coroutine and sets readyToGo at its
 * end. The import flag arrives separately through SetStreamingAssetsImportSuccessful, which first
 * makes sure a player record exists and runs pending updates. Update loads the scene only when
 * both flags are true. Meanwhile OnGUI draws a black backdrop, the current splash and a localized
 * status line.
 */
using System;
using System.Collections;
using RenreTo.GUI;
using UnityEngine;

public class Splash : MonoBehaviour {

	public Texture2D[] splashes = new Texture2D[0];
	public string scene = "_IntroRace_";
	public float duration = 1.0f;
	
	private Rect splashRect;
	
	private GUIStyle labelStyle;
	private bool updateNeeded;
	private bool streamingAssetsImportSuccessful;
	private Texture current;
	private bool readyToGo;
	private Texture2D blackPixel;
	
	void Awake() {
		// Survives scene loads until OnLevelWasLoaded destroys _Splash on reaching _Garage.
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Start() {
		// Get label style
		labelStyle = GUIBinder.ParseStyle("GuiFinal/Skin:HudTimeLabel");
		// Check if update is needed before proceeding.
		updateNeeded = Updater.Instance.UpdateNeeded;
		
		// async preloading of vehicles
        Race.LoadAllAsync();
        
        // only one time
        blackPixel = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        blackPixel.SetPixel(0, 0, Color.black);
        blackPixel.Apply();
		
		for(int i = 0; i < splashes.Length; i++) {
			current = splashes[i];
			
			// Centers the texture at half size: an 800-wide splash on a 1024 screen is 400 wide at
			// x = (1024 - 400) * 0.5 = 312.
			splashRect = new Rect((GUIManager.GetScreenWidth() - current.width * 0.5f) * 0.5f, (GUIManager.GetScreenHeight() - current.height * 0.5f) * 0.5f, current.width * 0.5f, current.height * 0.5f);
			
			yield return new WaitForSeconds(duration);
		}

        //  Play the intro video
        Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        readyToGo = true;
	}
	
	void Update() {
		if(readyToGo && streamingAssetsImportSuccessful) {
			// Cleared first so the level load happens only once.
			readyToGo = false;
			// Remove listener because we've moved on to the game itself.
			Destroy(GetComponent<AudioListener>());
            Application.LoadLevel(scene);
		}
	}
	
	
	void OnGUI() {
		GUI.DrawTexture(new Rect(0, 0, GUIManager.GetScreenWidth(), GUIManager.GetScreenHeight()), blackPixel);
		if(current != null) {
			GUI.DrawTexture(splashRect, current, ScaleMode.ScaleToFit);	
		}
		
		string loadingMessage = "@{Splash.Loading}";
		// A pending import takes priority over the update message.
		if(!streamingAssetsImportSuccessful) {
			loadingMessage = "@{Splash.FirstLoading}";
		} else if(updateNeeded) {
			loadingMessage = "@{Splash.Updating}";
		}
		
		GUI.Label(new Rect(100, Screen.height - 80, Screen.width - 200, 32), Localize.Instance.LocalizeKey(loadingMessage), labelStyle);
	}
	
	void OnDestroy() {
		splashes = null;
		current = null;
		Resources.UnloadUnusedAssets();
	}
	
	private void SetStreamingAssetsImportSuccessful(bool streamingAssetsImportSuccessful) {	
		SystemInfoDAO systemDAO = new SystemInfoDAO();
		if(systemDAO.GetPlayer() == null) {
			PlayerDAO playerDAO = new PlayerDAO();
			Player player = new Player();
			playerDAO.Persist(player);
			
			SystemInfo systemInfo = new SystemInfo();
			systemInfo.Player = player;
			systemDAO.Persist(systemInfo);
		}
		
		Updater.Instance.ExecuteUpdates();
		
		// Set last, so Update cannot move on before the player record exists and the updates have
		// run.
		this.streamingAssetsImportSuccessful = streamingAssetsImportSuccessful;
	}
	
	void OnLevelWasLoaded(int level) {
		if(Application.loadedLevelName.Equals("_Garage")) {
			Destroy(GameObject.Find("_Splash"));
		}
	}
}
