/*
 * Debug panel of IMGUI buttons that sets or clears four fixed achievement IDs through
 * Zennetro.Achievements. OnGUI draws the set group above the clear group inside one area. Each
 * group picks at most one ID per pass and calls Unlock or Reset with it.
 */
using UnityEngine;

public class MainSteam : MonoBehaviour
{
	void Awake ()
	{
		
	}
	
	void OnGUI ()
	{
		// The area starts 100 pixels down and is shortened by the same amount, so it ends at the
		// bottom edge of the screen.
		GUILayout.BeginArea(new Rect (0, 100, Screen.width, Screen.height - 100));
		OnSetAchievementOnGUI ();
		OnClearAchievementOnGUI ();
		GUILayout.EndArea ();
	}
	
	void OnSetAchievementOnGUI ()
	{
		GUILayout.Label ("Set Achievements");
		string theAchievement = string.Empty;
		if (GUILayout.Button ("SetAchievement ONE_GAME"))
			theAchievement = "ACH_WIN_ONE_GAME";

		if (GUILayout.Button ("SetAchievement 100_GAMES"))
			theAchievement = "ACH_WIN_100_GAMES";

		if (GUILayout.Button ("SetAchievement TRAVEL_ACCUM"))
			theAchievement = "ACH_TRAVEL_FAR_ACCUM";

		if (GUILayout.Button ("SetAchievement TRAVEL_SINGLE"))
			theAchievement = "ACH_TRAVEL_FAR_SINGLE";

		// An empty string means no button returned true on this OnGUI event. If two were true, the
		// later button's ID wins.
		if (theAchievement != string.Empty) {
			Zennetro.Achievements.Unlock (theAchievement, 0f);
		}
	}
	
	void OnClearAchievementOnGUI ()
	{
		GUILayout.Label ("Clear Achievements");
		string theAchievement = string.Empty;
		
		if (GUILayout.Button ("ClearAchievement ONE_GAME"))
			theAchievement = "ACH_WIN_ONE_GAME";
		if (GUILayout.Button ("ClearAchievement 100_GAMES"))
			theAchievement = "ACH_WIN_100_GAMES";

		if (GUILayout.Button ("ClearAchievement TRAVEL_ACCUM"))
			theAchievement = "ACH_TRAVEL_FAR_ACCUM";

		if (GUILayout.Button ("ClearAchievement TRAVEL_SINGLE"))
			theAchievement = "ACH_TRAVEL_FAR_SINGLE";

		if (theAchievement != string.Empty) {
			Zennetro.Achievements.Reset (theAchievement);
		}
	}
}
