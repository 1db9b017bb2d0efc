/*
 * Answers IAsyncChallengeService calls immediately without network access and tracks a single
 * challenge through one marker file under Application.persistentDataPath. The file name's prefix
 * encodes the state: no prefix is Pending, a_ is Accepted, i_ is Invalid, d_ is Declined and c_ is
 * Completed, and no file at all reads as Closed. The state-change methods rename or delete that
 * file, and the list methods build a challenge from whatever state GetChallengeState reads. Both
 * users of that challenge are the current user of one social platform.
 */
using System;
using System.IO;
using UnityEngine;
using Fusion.Social;

/// <summary>
/// Has no fields; all state lives in the marker file, so it is shared across instances and survives
/// app restarts.
/// </summary>
public class AsyncChallengeDummyService : IAsyncChallengeService
{
	public AsyncChallengeDummyService()
	{
	}

	public void Login (string socialNetwork, string token, Action<AsyncPlayer> callback)
	{
		// The player has default values: Id 0 and null strings.
		if (callback != null) {
			callback (new AsyncPlayer ());
		}
	}

	public void Logout (string playerToken, Action<bool> callback = null)
	{
		if (callback != null) {
			callback (true);
		}
	}

	public void Bind (string playerToken, string socialNetwork, string token, Action<bool> callback)
	{
		if (callback != null) {
			callback (true);
		}
	}

	public void GetPlayer (string playerToken, string socialNetwork, string userId, Action<AsyncPlayer> callback)
	{
		if (callback != null) {
			callback (new AsyncPlayer ());
		}
	}

	/// <summary>
	/// Neither stores the value nor calls callback.
	/// </summary>
	public void SetPlayerMetadata (string playerToken, string name, string value, Action<bool> callback)
	{
	}

	public void GetPlayerMetadata (string playerToken, string name, Action<string> callback)
	{
		if (callback != null) {
			// Reports the fixed string "8" for any name.
			callback (8.ToString ());
		}
	}

	public void GetFriendMetadata (string playerToken, string friendUserId, string socialNetwork, string name, Action<string> callback)
	{
		if (callback != null) {
			callback (8.ToString ());
		}
	}

	public void CreateChallenge (string challengerToken, string challengedSocialNetwork, string challengedUserId, string gameCode, int prize, Action<AsyncChallenge> callback)
	{
		if (callback != null) {
			// The current user of the platform looked up by that key serves as both challenger and
			// challenged, with id 0 and an expiry of DateTime.MaxValue; without such a user
			// callback gets null.
			SocialUser challengerSocialUser = SocialManager.Instance.GetPlatform ("Facebook").GetUser ();

			callback (challengerSocialUser == null ? null : new AsyncChallenge (0, challengerSocialUser, challengerSocialUser, gameCode, prize, DateTime.MaxValue, AsyncChallengeState.Pending));
		}
	}

	public void GetPendingChallenges (string playerToken, string gameCode, Action<AsyncChallenge[]> callback)
	{
		if (callback == null) {
			return;
		}

		SocialUser challengerSocialUser = SocialManager.Instance.GetPlatform ("Facebook").GetUser ();
		// Id 0, prize 3000 and expiry DateTime.MaxValue are fixed; only the state varies, and it
		// is read from the marker file.
		AsyncChallenge challenge = challengerSocialUser == null ? null : new AsyncChallenge (0, challengerSocialUser, challengerSocialUser, gameCode,
			3000, DateTime.MaxValue, GetChallengeState ());

		// Of the states GetChallengeState can return, only Pending and Accepted are listed. For
		// example, an a_ file yields one Accepted challenge, while no file (Closed) yields an
		// empty array.
		if (challenge == null
			|| challenge.State == AsyncChallengeState.Closed
			|| challenge.State == AsyncChallengeState.Invalid
			|| challenge.State == AsyncChallengeState.Declined
			|| challenge.State == AsyncChallengeState.Completed) {

			callback (new AsyncChallenge[0]);
		} else {
			callback (new AsyncChallenge[]{ challenge });
		}

	}

	public void GetClosableChallenges (string playerToken, string gameCode, Action<AsyncChallenge[]> callback)
	{
		if (callback == null) {
			return;
		}

		SocialUser challengerSocialUser = SocialManager.Instance.GetPlatform ("Facebook").GetUser ();
		AsyncChallenge challenge = challengerSocialUser == null ? null : new AsyncChallenge (0, challengerSocialUser, challengerSocialUser, gameCode,
			3000, DateTime.MaxValue, GetChallengeState ());

		// These are the three states whose files CloseChallenge deletes.
		if (challenge != null && (challenge.State == AsyncChallengeState.Invalid
			|| challenge.State == AsyncChallengeState.Declined
			|| challenge.State == AsyncChallengeState.Completed)) {

			callback (new AsyncChallenge[]{ challenge });
		} else {
			callback (new AsyncChallenge[0]);
		}
	}

	private AsyncChallengeState GetChallengeState ()
	{
		// Files are checked in a fixed order and the first one found wins, so if both the plain
		// file and an a_ file exist the state is Pending; with none the result is Closed.
		AsyncChallengeState state = AsyncChallengeState.Closed;

		if (File.Exists (Path.Combine (Application.persistentDataPath, "GH01UNK07.bin"))) {
			state = AsyncChallengeState.Pending;
		} else if (File.Exists (Path.Combine (Application.persistentDataPath, "a_GH01UNK07.bin"))) {
			state = AsyncChallengeState.Accepted;
		} else if (File.Exists (Path.Combine (Application.persistentDataPath, "i_GH01UNK07.bin"))) {
			state = AsyncChallengeState.Invalid;
		} else if (File.Exists (Path.Combine (Application.persistentDataPath, "d_GH01UNK07.bin"))) {
			state = AsyncChallengeState.Declined;
		} else if (File.Exists (Path.Combine (Application.persistentDataPath, "c_GH01UNK07.bin"))) {
			state = AsyncChallengeState.Completed;
		}

		return state;
	}

	public void AcceptChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		// A null callback returns before any file is touched, so no transition happens without
		// one; the same holds for the other state methods.
		if (callback == null) {
			return;
		}

		string dummyFileName = Path.Combine (Application.persistentDataPath, "GH01UNK07.bin");

		if (File.Exists (dummyFileName)) {
			// Moves Pending to Accepted by renaming the marker; reports false when there is no
			// Pending file.
			File.Move (dummyFileName, Path.Combine (Application.persistentDataPath, "a_GH01UNK07.bin"));

			callback (true);
		} else {
			callback (false);
		}
	}

	public void DeclineChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		if (callback == null) {
			return;
		}

		string dummyFileName = Path.Combine (Application.persistentDataPath, "GH01UNK07.bin");

		if (File.Exists (dummyFileName)) {
			// Moves Pending to Declined by renaming the marker.
			File.Move (dummyFileName, Path.Combine (Application.persistentDataPath, "d_GH01UNK07.bin"));

			callback (true);
		} else {
			callback (false);
		}
	}

	public void CompleteChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		if (callback == null) {
			return;
		}

		string dummyFileName = Path.Combine (Application.persistentDataPath, "a_GH01UNK07.bin");

		if (File.Exists (dummyFileName)) {
			// Moves Accepted to Completed; reports false without an a_ file.
			File.Move (dummyFileName, Path.Combine (Application.persistentDataPath, "c_GH01UNK07.bin"));

			callback (true);
		} else {
			callback (false);
		}
	}

	public void CloseChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		if (callback == null) {
			return;
		}

		string dummyInvalidFileName = Path.Combine (Application.persistentDataPath,
			"i_GH01UNK07.bin");
		string dummyCompletedFileName = Path.Combine (Application.persistentDataPath,
			"c_GH01UNK07.bin");
		string dummyDeclineFileName = Path.Combine (Application.persistentDataPath,
			"d_GH01UNK07.bin");

		// Deletes the first of the invalid, completed and declined files found, which returns the
		// state to Closed; reports false if none exists.
		if (File.Exists (dummyInvalidFileName)) {
			File.Delete (dummyInvalidFileName);

			callback (true);
		} else if (File.Exists (dummyCompletedFileName)) {
			File.Delete (dummyCompletedFileName);

			callback (true);
		} else if (File.Exists (dummyDeclineFileName)) {
			File.Delete (dummyDeclineFileName);

			callback (true);
		} else {
			callback (false);
		}
	}

	public void InvalidateChallenge (string playerToken, int challengeId, Action<bool> callback)
	{
		if (callback == null) {
			return;
		}

		string dummyFileName = Path.Combine (Application.persistentDataPath, "a_GH01UNK07.bin");

		if (File.Exists (dummyFileName)) {
			// Moves Accepted to Invalid by renaming the marker.
			File.Move (dummyFileName, Path.Combine (Application.persistentDataPath, "i_GH01UNK07.bin"));

			callback (true);
		} else {
			callback (false);
		}
	}

	public void SetChallengeMetadata (string playerToken, int challengeId, string name, string value, System.Action<bool> callback)
	{
		if (callback != null) {
			callback (true);
		}
	}

	public void SetChallengeMetadata (string playerToken, int challengeId, string name, byte[] value, System.Action<bool> callback)
	{
		if (callback != null) {
			callback (true);
		}
	}

	public void GetChallengeMetadata (string playerToken, int challengeId, string name, System.Action<string> callback)
	{
		if (callback != null) {
			if (Constants.ASYNC_CHALLENGE_PINKSLIPS.Equals (name)) {
				// bool.ToString gives "True" with a capital T for the pinkslips name, the track
				// name gets "0", and any other name gets an empty string.
				callback (true.ToString ());
			} else if (Constants.ASYNC_CHALLENGE_TRACK.Equals (name)) {
				callback (0.ToString ());
			} else {
				callback (string.Empty);
			}
		}
	}

	public void GetChallengeMetadata (string playerToken, int challengeId, string name, Action<byte[]> callback)
	{
		if (callback != null) {
			AsyncChallengeState state = GetChallengeState ();

			if (state == AsyncChallengeState.Pending) {
				// Only in the Pending state are the marker file's bytes returned; otherwise
				// callback gets null, whereas the server-backed service gives an empty array on
				// error.
				callback (File.ReadAllBytes (Path.Combine (Application.persistentDataPath,
					"GH01UNK07.bin")));
			} else {
				callback (null);
			}
		}
	}
}
