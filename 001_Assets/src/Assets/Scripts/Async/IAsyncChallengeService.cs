/*
 * Declares the challenge server's calls, each answering through a callback instead of a return
 * value. Login trades a social network token for an AsyncPlayer, and most other calls take a
 * player token. Challenges are created against a user on a social network and then accepted,
 * declined, completed, closed or invalidated by their int id. Players and challenges carry named
 * metadata; challenge metadata can also be written and read as byte arrays.
 */
using System;

// Contract of the challenge server client; implemented by AsyncChallengeService (HTTP) and AsyncChallengeDummyService (offline).
public interface IAsyncChallengeService
{
	void Login (string socialNetwork, string token, Action<AsyncPlayer> callback);

	/// <summary>
	/// The callback is optional and defaults to null.
	/// </summary>
	void Logout (string playerToken, Action<bool> callback = null);

	void Bind (string playerToken, string socialNetwork, string token, Action<bool> callback);

	void GetPlayer (string playerToken, string socialNetwork, string userId, Action<AsyncPlayer> callback);

	void SetPlayerMetadata (string playerToken, string name, string value, Action<bool> callback);

	void GetPlayerMetadata (string playerToken, string name, Action<string> callback);

	void GetFriendMetadata (string playerToken, string friendUserId, string socialNetwork, string name, Action<string> callback);

	/// <summary>
	/// The challenged player is named by social network and user id, not by a player token; the
	/// prize is a plain int.
	/// </summary>
	void CreateChallenge (string challengerToken, string challengedSocialNetwork, string challengedUserId, string gameCode, int prize, Action<AsyncChallenge> callback);

	void GetPendingChallenges (string playerToken, string gameCode, Action<AsyncChallenge[]> callback);

	void GetClosableChallenges (string playerToken, string gameCode, Action<AsyncChallenge[]> callback);

	void AcceptChallenge (string playerToken, int challengeId, Action<bool> callback);

	void DeclineChallenge (string playerToken, int challengeId, Action<bool> callback);

	void CompleteChallenge (string playerToken, int challengeId, Action<bool> callback);

	void CloseChallenge (string playerToken, int challengeId, Action<bool> callback);

	void InvalidateChallenge (string playerToken, int challengeId, Action<bool> callback);

	void SetChallengeMetadata (string playerToken, int challengeId, string name, string value, Action<bool> callback);

	/// <summary>
	/// Differs from the string overload only in the value type, so the argument type selects the
	/// overload.
	/// </summary>
	void SetChallengeMetadata (string playerToken, int challengeId, string name, byte[] value, Action<bool> callback);

	void GetChallengeMetadata (string playerToken, int challengeId, string name, Action<string> callback);

	/// <summary>
	/// Differs from the string overload only in the callback type, so an untyped lambda argument is
	/// ambiguous; pass a typed delegate or cast it.
	/// </summary>
	void GetChallengeMetadata (string playerToken, int challengeId, string name, Action<byte[]> callback);
}
