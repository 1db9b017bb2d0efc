using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Fusion.Concurrency;
using Fusion.Social;

using MiniJSON;

/// <summary>
/// The only state is SERVICE_URL, which is read once when the instance is built; nothing is cached
/// or tracked between calls.
/// </summary>
public class AsyncChallengeService : IAsyncChallengeService
{
	// Address of the challenge server, e.g. https://challenges.example/SocialChallenge/api/Services, from the setting.
	private readonly string SERVICE_URL = PlayerPrefs.GetString (Constants.ASYNC_CHALLENGE_SERVICE_URL) + "/{0}";

	public AsyncChallengeService ()
	{
	}

	/** IAsyncChallengeService implementation **/

	public void Login (string socialNetwork, string token, Action<AsyncPlayer> callback)
	{
		// Creating the iterator runs none of LoginCoroutine's body; nothing is posted until the
		// scheduled enumerator is stepped, and the outcome reaches the caller only through
		// callback.
		UnityThreading.Schedule (LoginCoroutine (socialNetwork, token, callback));
	}

	private IEnumerator LoginCoroutine (string socialNetwork, string token, Action<AsyncPlayer> callback)
	{
		// With a null or empty token no request is made and only a screen log entry is written, so
		// callback is not reached on that path.
		if (!String.IsNullOrEmpty (token)) {
			WWWForm postData = new WWWForm ();

			postData.AddField ("socialNetwork", socialNetwork);
			postData.AddField ("token", token);
			// The game code comes from a constant here, whereas CreateChallenge and the challenge
			// list methods take it from their caller.
			postData.AddField ("gameCode", Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE);

			WWW www = new WWW (String.Format (SERVICE_URL, "Login"), postData);
			yield return www;

			// A null or empty error means success; any error reported by WWW gives callback null
			// instead of a player.
			if (String.IsNullOrEmpty (www.error)) {
				Dictionary<string, object> json = Json.Deserialize (www.text) as Dictionary<string, object>;
				// CreatePlayer expects a JSON object with Id, SocialNetwork, Token and UserId; a
				// body that is not an object, or that lacks one of these keys, throws before
				// callback runs.
				callback (CreatePlayer (json));
			} else {
				callback (null);
			}
		} else {
			ScreenLog.Log ("LoginCoroutine X");
		}
	}

	public void Logout (string playerToken, Action<bool> callback = null)
	{
		UnityThreading.Schedule (LogoutCoroutine (playerToken, callback));
	}

	private IEnumerator LogoutCoroutine (string playerToken, Action<bool> callback)
	{
		WWWForm postData = new WWWForm ();
		
		postData.AddField ("playerToken", playerToken);
		
		WWW www = new WWW (String.Format (SERVICE_URL, "Logout"), postData);
		yield return www;

		// The callback is optional here; it gets true exactly when WWW reported no error, and the
		// response body is ignored.
		if (callback != null) {
			callback (String.IsNullOrEmpty (www.error));
		}
	}

	public void Bind (string playerToken, string socialNetwork, string token, Action<bool> callback)
	{
		UnityThreading.Schedule (BindCoroutine (playerToken, socialNetwork, token, callback));
	}

	private IEnumerator BindCoroutine (string playerToken, string socialNetwork, string token, Action<bool> callback)
	{
		WWWForm postData = new WWWForm ();
		
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("socialNetwork", socialNetwork);
		postData.AddField ("token", token);

		WWW www = new WWW (String.Format (SERVICE_URL, "Bind"), postData);
		yield return www;

		// Bind invokes callback without a null check, so a callback must be supplied; only the
		// absence of an error counts, not the body.
		callback (String.IsNullOrEmpty (www.error));
	}

	public void GetPlayer (string playerToken, string socialNetwork, string userId, Action<AsyncPlayer> callback)
	{
		UnityThreading.Schedule (GetPlayerCoroutine (playerToken, socialNetwork, userId, callback));
	}

	private IEnumerator GetPlayerCoroutine (string playerToken, string socialNetwork, string userId, Action<AsyncPlayer> callback)
	{
		WWWForm postData = new WWWForm ();
		
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("socialNetwork", socialNetwork);
		postData.AddField ("userId", userId);

		WWW www = new WWW (String.Format (SERVICE_URL, "GetPlayer"), postData);
		yield return www;

		if (String.IsNullOrEmpty (www.error)) {
			Dictionary<string, object> json = Json.Deserialize (www.text) as Dictionary<string, object>;

			callback (CreatePlayer (json));
		} else {
			callback (null);
		}
	}

	public void SetPlayerMetadata (string playerToken, string name, string value, Action<bool> callback)
	{
		Debug.Log ("SetPlayerMetadata");
		UnityThreading.Schedule (SetPlayerMetadataCoroutine (playerToken, name, value, callback));
	}

	private IEnumerator SetPlayerMetadataCoroutine (string playerToken, string name, string value, Action<bool> callback)
	{
		WWWForm postData = new WWWForm ();
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("name", name);
		postData.AddField ("value", value);

		WWW www = new WWW (String.Format (SERVICE_URL, "SetPlayerMetadata"), postData);
		yield return www;
		
		// The callback is optional; success means only that no WWW error was reported.
		if (callback != null) {
			callback (String.IsNullOrEmpty (www.error));
		}
	}

	public void GetPlayerMetadata (string playerToken, string name, Action<string> callback)
	{
		UnityThreading.Schedule (GetPlayerMetadataCoroutine (playerToken, name, callback));
	}

	private IEnumerator GetPlayerMetadataCoroutine (string playerToken, string name, Action<string> callback)
	{
		WWWForm postData = new WWWForm ();
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("name", name);
		
		WWW www = new WWW (String.Format (SERVICE_URL, "GetPlayerMetadata"), postData);
		yield return www;
		
		if (callback != null) {
			// On success every double-quote character is removed from the body, so a JSON string
			// response "level" (quotes included) is passed on as level; on error callback gets
			// null.
			callback (String.IsNullOrEmpty (www.error) ? www.text.Replace ("\"", String.Empty) : null);
		}
	}

	public void GetFriendMetadata (string playerToken, string friendUserId, string socialNetwork, string name, Action<string> callback)
	{
		UnityThreading.Schedule (GetFriendMetadataCoroutine (playerToken, friendUserId,
		                                                     socialNetwork, name, callback));
	}

	private IEnumerator GetFriendMetadataCoroutine (string playerToken, string friendUserId, string socialNetwork,
	                                                string name, Action<string> callback)
	{
		WWWForm postData = new WWWForm ();
		
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("friendUserId", friendUserId);
		postData.AddField ("socialNetwork", socialNetwork);
		postData.AddField ("name", name);
		
		WWW www = new WWW (String.Format (SERVICE_URL, "GetFriendMetadata"), postData);
		yield return www;
		
		if (callback != null) {
			// Uses the same quote stripping and null-on-error convention as
			// GetPlayerMetadataCoroutine.
			callback (String.IsNullOrEmpty (www.error) ? www.text.Replace ("\"", String.Empty) : null);
		}
	}

	public void CreateChallenge (string challengerToken, string challengedSocialNetwork, string challengedUserId,
	                             string gameCode, int prize, Action<AsyncChallenge> callback)
	{
		UnityThreading.Schedule (CreateChallengeCoroutine (challengerToken, challengedSocialNetwork,
		                                                   challengedUserId, gameCode, prize, callback));
	}

	private IEnumerator CreateChallengeCoroutine (string challengerToken, string challengedSocialNetwork, string challengedUserId,
	                                              string gameCode, int prize, Action<AsyncChallenge> callback)
	{
		WWWForm postData = new WWWForm ();
		
		postData.AddField ("challengerToken", challengerToken);
		postData.AddField ("challengedSocialNetwork", challengedSocialNetwork);
		postData.AddField ("challengedUserId", challengedUserId);
		postData.AddField ("gameCode", gameCode);
		// The int overload of AddField sends the prize as its decimal text.
		postData.AddField ("prize", prize);
		
		WWW www = new WWW (String.Format (SERVICE_URL, "CreateChallenge"), postData);
		yield return www;
		
		if (String.IsNullOrEmpty (www.error)) {
			Dictionary<string, object> json = Json.Deserialize (www.text) as Dictionary<string, object>;
			// Success is not reported here: CreateChallenge first resolves both social users and
			// then invokes callback from inside their lookups.
			CreateChallenge (json, callback);
 		} else {
			callback (null);
		}
	}

	public void GetPendingChallenges (string playerToken, string gameCode, Action<AsyncChallenge[]> callback)
	{
		UnityThreading.Schedule (GetPendingChallengesCoroutine (playerToken, gameCode, callback));
	}

	private IEnumerator GetPendingChallengesCoroutine (string playerToken, string gameCode, Action<AsyncChallenge[]> callback)
	{
		WWWForm postData = new WWWForm ();
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("gameCode", gameCode);
		
		WWW www = new WWW (String.Format (SERVICE_URL, "GetPendingChallenges"), postData);
		yield return www;
		
		if (String.IsNullOrEmpty (www.error)) {
			// The body is expected to be a JSON array of challenge objects, which ParseChallenges
			// converts in order.
			List<object> jsonList = Json.Deserialize (www.text) as List<object>;

			ParseChallenges (jsonList, callback);
		} else {
			// An error yields an empty array, not null, so callers see the same result for a
			// failed request as for no pending challenges.
			callback (new AsyncChallenge[0]);
		}
	}

	public void GetClosableChallenges (string playerToken, string gameCode, Action<AsyncChallenge[]> callback)
	{
		UnityThreading.Schedule (GetClosableChallengesCoroutine (playerToken, gameCode, callback));
	}

	private IEnumerator GetClosableChallengesCoroutine (string playerToken, string gameCode, Action<AsyncChallenge[]> callback)
	{
		WWWForm postData = new WWWForm ();
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("gameCode", gameCode);
		
		WWW www = new WWW (String.Format (SERVICE_URL, "GetClosableChallenges"), postData);
		yield return www;
		
		if (String.IsNullOrEmpty (www.error)) {
			List<object> jsonList = Json.Deserialize (www.text) as List<object>;

			ParseChallenges (jsonList, callback);
		} else {
			// As with pending challenges, an error yields an empty array.
			callback (new AsyncChallenge[0]);
		}
	}

	public void AcceptChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		// The five state-change methods differ only in the server method name passed to
		// SetChallengeStateCoroutine, which also becomes the URL suffix.
		UnityThreading.Schedule (SetChallengeStateCoroutine ("AcceptChallenge", playerToken, challengeId, callback));
	}

	public void DeclineChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		UnityThreading.Schedule (SetChallengeStateCoroutine ("DeclineChallenge", playerToken, challengeId, callback));
	}

	public void CompleteChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		UnityThreading.Schedule (SetChallengeStateCoroutine ("CompleteChallenge", playerToken, challengeId, callback));
	}

	public void CloseChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		UnityThreading.Schedule (SetChallengeStateCoroutine ("CloseChallenge", playerToken, challengeId, callback));
	}

	public void InvalidateChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		UnityThreading.Schedule (SetChallengeStateCoroutine ("InvalidateChallenge", playerToken, challengeId, callback));
	}

	private IEnumerator SetChallengeStateCoroutine (string stateMethod, string playerToken, int challengeId, Action<bool> callback)
	{
		ScreenLog.Log ("SetChallengeState: " + stateMethod);
		WWWForm postData = new WWWForm ();
		
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("challengeId", challengeId);

		WWW www = new WWW (String.Format (SERVICE_URL, stateMethod), postData);
		
		yield return www;

		if (callback != null) {
			// Success needs no WWW error and a body equal to "true" ignoring case, and a null body
			// counts as true. For example "True" gives true, while "false" or "1" gives false.
			callback (String.IsNullOrEmpty (www.error) && "true".Equals ((www.text ?? "true").ToLower ()));
		}
	}

	public void SetChallengeMetadata (string playerToken, int challengeId, string name, string value, Action<bool> callback)
	{
		UnityThreading.Schedule (SetChallengeMetadataCoroutine (playerToken, challengeId, name, value, callback));
	}
	
	private IEnumerator SetChallengeMetadataCoroutine (string playerToken, int challengeId, string name, string value, Action<bool> callback)
	{
		WWWForm postData = new WWWForm ();
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("challengeId", challengeId);
		postData.AddField ("name", name);
		postData.AddField ("value", value);

		// String values go to the SetChallengeStringMetadata endpoint and byte values (the
		// overload below) to SetChallengeStreamMetadata; both count success only when the body
		// reads true.
		WWW www = new WWW (String.Format (SERVICE_URL, "SetChallengeStringMetadata"), postData);
		yield return www;
		
		callback (String.IsNullOrEmpty (www.error) && "true".Equals (www.text.ToLower ()));
	}

	public void SetChallengeMetadata (string playerToken, int challengeId, string name, byte[] value, Action<bool> callback)
	{
		UnityThreading.Schedule (SetChallengeMetadataCoroutine (playerToken, challengeId, name, value, callback));
	}
	
	private IEnumerator SetChallengeMetadataCoroutine (string playerToken, int challengeId, string name, byte[] value, Action<bool> callback)
	{
		WWWForm postData = new WWWForm ();
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("challengeId", challengeId);
		postData.AddField ("name", name);
		// The bytes go as a binary form part named value, with a null file name argument and
		// multipart/form-data as its MIME type.
		postData.AddBinaryData ("value", value, null, "multipart/form-data");

		WWW www = new WWW (String.Format (SERVICE_URL, "SetChallengeStreamMetadata"), postData);
		yield return www;
		
		callback (String.IsNullOrEmpty (www.error) && "true".Equals (www.text.ToLower ()));
	}

	public void GetChallengeMetadata (string playerToken, int challengeId, string name, Action<string> callback)
	{
		// The callback's type picks this string overload or the byte[] overload below, and each
		// one calls a different endpoint.
		UnityThreading.Schedule (GetChallengeStringMetadataCoroutine (playerToken, challengeId, name, callback));
	}
	
	private IEnumerator GetChallengeStringMetadataCoroutine (string playerToken, int challengeId, string name, Action<string> callback)
	{		
		WWWForm postData = new WWWForm ();
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("challengeId", challengeId);
		postData.AddField ("name", name);
		
		WWW www = new WWW (String.Format (SERVICE_URL, "GetChallengeStringMetadata"), postData);
		yield return www;
		
		// An error gives String.Empty rather than the null that GetPlayerMetadata uses, and on
		// success the body is passed on with any quotes kept.
		callback (String.IsNullOrEmpty (www.error) ? www.text : String.Empty);
	}

	public void GetChallengeMetadata (string playerToken, int challengeId, string name, Action<byte[]> callback)
	{
		UnityThreading.Schedule (GetChallengeStreamMetadataCoroutine (playerToken, challengeId, name, callback));
	}
	
	private IEnumerator GetChallengeStreamMetadataCoroutine (string playerToken, int challengeId, string name, Action<byte[]> callback)
	{		
		WWWForm postData = new WWWForm ();
		postData.AddField ("playerToken", playerToken);
		postData.AddField ("challengeId", challengeId);
		postData.AddField ("name", name);
		
		WWW www = new WWW (String.Format (SERVICE_URL, "GetChallengeStreamMetadata"), postData);
		yield return www;
		
		// On success callback gets the raw response bytes; on error it gets an empty array.
		callback (String.IsNullOrEmpty (www.error) ? www.bytes : new byte[0]);
	}

	/** Private methods **/

	private AsyncPlayer CreatePlayer (Dictionary<string, object> json)
	{
		// Each value goes through ToString first, so Id parses whether the JSON held a number or a
		// numeric string; a non-integer Id makes Int32.Parse throw.
		AsyncPlayer player = new AsyncPlayer {
			Id = Int32.Parse (json ["Id"].ToString ()),
			SocialNetwork = json ["SocialNetwork"].ToString (),
			Token = json ["Token"].ToString (),
			UserId = json ["UserId"].ToString ()
		};

		return player;
	}

	private void CreateChallenge (Dictionary<string, object> json, Action<AsyncChallenge> callback)
	{
		// Int32.Parse throws on a missing or non-integer Id or Prize, so one malformed entry
		// raises an exception out of ParseChallenges rather than being skipped.
		int id = Int32.Parse (json ["Id"].ToString ());
		int prize = Int32.Parse (json ["Prize"].ToString ());
		// Enum.Parse accepts a member name, matched case-sensitively, or a numeric string, so
		// "Pending" maps to AsyncChallengeState.Pending.
		AsyncChallengeState state = (AsyncChallengeState)Enum.Parse (typeof (AsyncChallengeState), json ["State"].ToString ());
		// DateTime.Parse uses the current culture, so the server's date text must be parseable
		// under the device's culture settings.
		DateTime expirationDate = DateTime.Parse (json ["ExpirationDate"].ToString ());

		string challengerNetwork = json ["ChallengerNetwork"].ToString ();
		string challengerUserId = json ["ChallengerUserId"].ToString ();
		string challengedNetwork = json ["ChallengedNetwork"].ToString ();
		string challengedUserId = json ["ChallengedUserId"].ToString ();	

		// The challenged user is requested only inside the challenger's callback, so both
		// SocialUser values exist when the challenge is built and callback fires after the second
		// lookup returns.
		SocialManager.Instance.GetPlatform (challengerNetwork).GetUser (challengerUserId, delegate(SocialUser challengerSocialUser) {
			SocialManager.Instance.GetPlatform (challengedNetwork).GetUser (challengedUserId, delegate(SocialUser challengedSocialUser) {
				// The game code is taken from the constant, not from the response.
				AsyncChallenge challenge = new AsyncChallenge (id, challengerSocialUser, challengedSocialUser, Constants.ASYNC_CHALLENGE_RUSHER_GAME_CODE,
				                                               prize, expirationDate, state);

				callback (challenge);
			});

		});
	}

	private void ParseChallenges (List<object> jsonList, Action<AsyncChallenge[]> callback)
	{
		// Starts the sequential walk at index 0 with an empty accumulator list.
		ParseChallenges (0, jsonList, new List<AsyncChallenge> (), callback);
	}

	/// <summary>
	/// Each element is converted only after the previous one's user lookups have finished, which
	/// keeps the server's order. For two entries, index 0 runs, then 1, and at index 2 the count
	/// check passes both challenges to callback; an empty list calls callback at once with an empty
	/// array.
	/// </summary>
	private void ParseChallenges (int index, List<object> jsonList, List<AsyncChallenge> list, Action<AsyncChallenge[]> callback)
	{
		if (index >= jsonList.Count) {
			callback (list.ToArray ());
			return;
		}

		CreateChallenge (jsonList [index] as Dictionary<string, object>, delegate(AsyncChallenge challenge) {
			// A null challenge is left out of the list, but the walk still moves on to the next
			// index.
			if (challenge != null) {
				ScreenLog.Log (challenge.ToString ());
				list.Add (challenge);
			}
			
			ParseChallenges (index + 1, jsonList, list, callback);
		});
	}
}
