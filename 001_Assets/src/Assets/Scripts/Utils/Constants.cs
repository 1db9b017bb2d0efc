/*
 * Holds fixed values read elsewhere: session and object keys, network and service settings, unit
 * conversions, handling ranges and a colour. All are static readonly fields, set once when the
 * class is first used, including the platform-dependent database path.
 */
using UnityEngine;

public class Constants
{
	public static readonly string FILE_PROTOCOL = "file://";

	/// <summary>
	/// RaceStart compares root object names with this and finds the player through GameObject.Find.
	/// </summary>
	public static readonly string PLAYER_GO_NAME = "_Player";
	public static readonly string PLAYER_VEHICLE = "Player.Vehicle";
	public static readonly string RUSHER_DB      = ((Application.platform == RuntimePlatform.WindowsPlayer ||
		 Application.platform == RuntimePlatform.WindowsEditor) ? "file://" : string.Empty) + Application.persistentDataPath + "/Rusher.db";
	
	/// <summary>
	/// SessionManager keys; RaceStart reads RACE, QUICKRACE and CHALLENGE_DATA with them.
	/// </summary>
	public static readonly string RACE		  = "Race";
	public static readonly string RACE_TYPE	  = "RaceType";
	public static readonly string QUICKRACE	  = "QuickRace";
	
	public static readonly string TOWN         = "Town";
	public static readonly string CAR_SKIN     = "CarSkin";
	public static readonly string CAR_SKIN_REMOTE = "CarSkinRemote";
	public static readonly string DUEL_SERVER_NAME = "ServerName";
	public static readonly string DUEL_SERVER_DESCRIPTION = "ServerDescription";
	public static readonly string DUEL_TRACK_NAME = "DuelTrackName";
	public static readonly string LOSE_RACE_COUNT = "LoseRaceCount";
	public static readonly string SCENE_NAME   = "SceneName";
	public static readonly string CHALLENGE_DATA = "ChallengeData";

	public static readonly int CONNECTION_PORT         = 6789;
	public static readonly int CONNECTION_COUNT        = 21;
	
	public static readonly int MONEY_MULTIPLIER = 2;		

	/// <summary>
	/// Multiply a speed in metres per second by these; 10 m/s is 36 km/h or about 22.37 mph.
	/// </summary>
	public static readonly float MS_TO_KMS = 3.6f;
	public static readonly float MS_TO_MPH = 2.2369363f;
	
	/// <summary>
	/// In the time factor, braking time and maneuverability pairs, MAX is below MIN, so treat each
	/// pair as two ends of a range rather than as ordered bounds.
	/// </summary>
	public static readonly float MAX_AIR_RESISTANCE = 1.0f;
	public static readonly float MIN_AIR_RESISTANCE = 0.25f;
	
	public static readonly float MAX_SPEED_FACTOR = 2.0f;
	public static readonly float MIN_SPEED_FACTOR = 1.0f;
	
	public static readonly float MAX_TIME_FACTOR = 0.5f;
	public static readonly float MIN_TIME_FACTOR = 1.0f;
	
	public static readonly float MAX_BREAKING_TIME = 0.5f;
	public static readonly float MIN_BREAKING_TIME = 2.0f;

	public static readonly float MAX_STEER_ANGLE = 35.0f;
	public static readonly float MIN_STEER_ANGLE = 15.0f;
	
	public static readonly float MAX_MANEUVERABILITY = 0.25f;
	public static readonly float MIN_MANEUVERABILITY = 1f;
	
	/// <summary>
	/// Opaque colour with red 1, green 0 and blue about 0.235.
	/// </summary>
	public static readonly Color COLOR_PINKGUM = new Color(1.0f, 0.0f, 0.2353f, 1.0f);
	
	public static readonly float HANDICAP = 0.05f;
	
	/// <summary>
	/// A format string whose {0} is filled by string.Format with a single argument.
	/// </summary>
	public static readonly string BUNDLES_URL = "http://download.bundles.example/evvetia/rusher/bundles/{0}";
	
	public static readonly string ASYNC_CHALLENGE_SERVICE_URL = "AsyncChallengeServiceUrl"; // PlayerPrefs key of the challenge server address
	public static readonly string ASYNC_CHALLENGE_RUSHER_GAME_CODE = "YOUR_ASYNC_CHALLENGE_GAME_CODE";
	/// <summary>
	/// Names of the fields that make up an async challenge, each with a challenger and a challenged
	/// variant where one applies.
	/// </summary>
	public static readonly string ASYNC_CHALLENGE_TRACK = "Track";
	public static readonly string ASYNC_CHALLENGE_PINKSLIPS = "PinkSlips";
	public static readonly string ASYNC_CHALLENGE_CHALLENGER_VEHICLE = "ChallengerVehicle";
	public static readonly string ASYNC_CHALLENGE_CHALLENGER_TIME = "ChallengerTime";
	public static readonly string ASYNC_CHALLENGE_CHALLENGER_SKIN_ID = "ChallengerSkinId";
	public static readonly string ASYNC_CHALLENGE_CHALLENGER_SKIN = "ChallengerSkin";
	public static readonly string ASYNC_CHALLENGE_CHALLENGED_VEHICLE = "ChallengedVehicle";
	public static readonly string ASYNC_CHALLENGE_CHALLENGED_TIME = "ChallengedTime";
	public static readonly string ASYNC_CHALLENGE_CHALLENGED_SKIN_ID = "ChallengedSkinId";
	public static readonly string ASYNC_CHALLENGE_CHALLENGED_SKIN = "ChallengedSkin";
	public static readonly string ASYNC_CHALLENGE_GHOST = "Ghost";
	public static readonly string ASYNC_CHALLENGE_UNLOCKED_TRACKS = "UnlockedTracks";
	
	public static readonly string UNITY_ADS_GAME_ID = "YOUR_UNITY_ADS_GAME_ID";	
}
