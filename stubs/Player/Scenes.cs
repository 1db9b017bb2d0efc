// The scene table: each scene's root objects, as the scene files (not written) held them. A scene that is not here is
// not in the build, and Application.LoadLevel says so.
using System;
using UnityEngine;

public static class Scenes {
	public static string SplashScene = "_IntroRace_";

	public static void Register () {
		Engine.AddScene("_Splash", Splash);
	}

	static void Splash () {
	}
}
