// The scene table: each scene's root objects, as the scene files (not written) held them. A scene that is not here is
// not in the build, and Application.LoadLevel says so. Inspector fields are set while the object is inactive, so
// that they are in place before Awake, as a scene file's values are.
using System;
using UnityEngine;

public static class Scenes {
	// Splash.scene, the scene after the splash (--splash-scene).
	public static string SplashScene = "_IntroRace_";

	public static void Register () {
		Engine.AddScene("_Splash", SplashScreen);
		Engine.AddScene("_IntroRace_", IntroRaceScene);
		Engine.AddScene("_Garage", Garage);
		Engine.AddScene("EmptyScene", () => { });
		Engine.AddScene("Credits", CreditsScene);
		Engine.AddScene("MainSteam", MainSteamScene);
	}

	// The first scene: the updates (each with its update file), then _Splash (Startup copies the database and tells Splash when it is ready).
	static void SplashScreen () {
		GameObject updater = new GameObject("_Updater");
		updater.SetActive(false);
		Update update = updater.AddComponent<Update_1_0_2>();
		update.version = "1.0.2";
		update.dbUpdateFile = (TextAsset)Resources.Load("Updates/DBUpdate1_0_2", typeof(TextAsset));
		update = updater.AddComponent<Update_1_1>();
		update.version = "1.1";
		update.dbUpdateFile = (TextAsset)Resources.Load("Updates/DBUpdate1_1", typeof(TextAsset));
		updater.SetActive(true);

		GameObject splash = new GameObject("_Splash");
		splash.SetActive(false);
		splash.AddComponent<Splash>().scene = SplashScene;
		Startup startup = splash.AddComponent<Startup>();
		startup.relativeWidth = 1024;
		startup.relativeHeight = 768;
		splash.AddComponent<AudioListener>();
		splash.SetActive(true);

		// The music player, kept across scenes; Unity's serializer never leaves its musicList null.
		GameObject music = new GameObject("_Music");
		music.SetActive(false);
		MusicManager musicManager = music.AddComponent<MusicManager>();
		musicManager.musicListFile = (TextAsset)Resources.Load("Music/MusicList", typeof(TextAsset));
		musicManager.musicList = new MusicManager.MusicList();
		music.SetActive(true);
	}

	static void IntroRaceScene () {
		new GameObject("_IntroRace").AddComponent<IntroRace>();
	}

	// The garage: the camera orbiting the garage vehicle, and the start of the menus.
	static void Garage () {
		new GameObject("InterfaceManager").AddComponent<InterfaceManager>();
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<OrbitalCamera>();
		new GameObject("Garage");
		new GameObject("garagefloor");
		new GameObject("_StartUp").AddComponent<StartUpViewController>();
		ScreenshotCamera(camera.GetComponent<Camera>());
	}

	// The camera that takes the screenshots to post, with the player's name and car logo in front of it.
	static void ScreenshotCamera (Camera mainCamera) {
		GameObject shot = new GameObject("ScreenshotCamera");
		shot.SetActive(false);
		shot.AddComponent<Camera>().enabled = false;
		ScreenshotPublisher publisher = shot.AddComponent<ScreenshotPublisher>();
		publisher.mainCamera = mainCamera;
		publisher.screenshotCamera = shot.GetComponent<Camera>();
		publisher.text = new GameObject("PlayerName").AddComponent<TextMesh>();
		publisher.logo = new GameObject("VehicleLogo").AddComponent<MeshRenderer>();
		publisher.logo.sharedMaterial = new Material(Shader.Find("Diffuse"));
		shot.SetActive(true);
	}

	// Steam's achievements test screen (BaseProject): the achievements component and MainSteam's buttons.
	static void MainSteamScene () {
		new GameObject("Achievements").AddComponent<Achievements>();
		new GameObject("MainSteam").AddComponent<MainSteam>();
	}

	// The credits: the camera flies past the cars (shown one by one), then the credits list rolls.
	static void CreditsScene () {
		GameObject[] cars = { new GameObject("Car1"), new GameObject("Car2") };
		foreach (GameObject car in cars) car.SetActive(false);
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.SetActive(false);
		camera.AddComponent<Camera>();
		Animation flight = camera.AddComponent<Animation>();
		flight.AddClip(new AnimationClip(), "Default Take");
		flight.AddClip(new AnimationClip(), "CameraCreditsIdle");
		camera.AddComponent<Credits>().cars = cars;
		camera.AddComponent<CreditsFlight>();
		camera.SetActive(true);
	}
}
