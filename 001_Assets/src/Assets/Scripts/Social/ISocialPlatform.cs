/*
 * Contract for a social network the game talks to: identity and login, friends, posting and
 * invites, asynchronous challenges with metadata, leaderboards and achievements. Nearly every
 * network call hands its result to a callback rather than returning it, so callers must not rely
 * on the result being ready when the method returns. IsAvailable lets callers ask which
 * SocialFeatures a platform offers before using that part of the contract.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fusion.Social {
	/// <summary>
	/// A social network the game can sign in to, post on, keep leaderboards, achievements and async challenges with.
	/// </summary>
	public interface ISocialPlatform {
		string Name { get; }
		string Token { get; }

		void Init();
		void Login(Action<bool, string> callback);
		void Logout();
		bool IsLoggedIn();

		/// <summary>
		/// Returns the current user directly, unlike the overload below, which takes an id and
		/// delivers the user through a callback.
		/// </summary>
		SocialUser GetUser();
		void GetUser(string id, Action<SocialUser> user);
		void GetFriends(Action<SocialUser[]> friends);
		/// <summary>
		/// Takes SocialFeatures flags, which can be combined: Login | Post has the value 1 + 4 = 5.
		/// </summary>
		bool IsAvailable(SocialFeatures features);

		/// <summary>
		/// Recipients default to null, so callers may omit the list.
		/// </summary>
		void Invite(string title, string message, List<SocialUser> recipients = null);
		void Post(string message, Action<bool> callback);
		void Post(string message, Texture2D image, Action<bool> callback);
		void Post(string message, Uri link, Action<bool> callback);

		void IsChallengeServerOnline(Action<bool> callback);
		/// <summary>
		/// The challenged user is identified by network name and user id; gameCode is the same
		/// value passed to the pending and closable challenge queries.
		/// </summary>
		void CreateChallenge(string challengedSocialNetwork, string challengedUserId, string gameCode, int prize, Action<AsyncChallenge> callback);
		void GetPendingChallenges(string gameCode, Action<AsyncChallenge[]> callback);
		void GetClosableChallenges(string gameCode, Action<AsyncChallenge[]> callback);
		void AcceptChallenge(int challengeId, Action<bool> callback);
		void DeclineChallenge(int challengeId, Action<bool> callback);
		void CompleteChallenge(int challengeId, Action<bool> callback);
		void CloseChallenge(int challengeId, Action<bool> callback);
		void InvalidateChallenge(int challengeId, Action<bool> callback);
		void SetPlayerMetadata(string name, string value, Action<bool> callback);
		void GetPlayerMetadata(string name, Action<string> callback);
		void GetFriendMetadata(string friendUserId, string name, Action<string> callback);
		void SetChallengeMetadata(int challengeId, string name, string value, Action<bool> callback);
		/// <summary>
		/// Challenge metadata can be set and read either as text or as raw bytes; the overloads
		/// differ only in the value or callback type.
		/// </summary>
		void SetChallengeMetadata(int challengeId, string name, byte[] value, Action<bool> callback);
		void GetChallengeMetadata(int challengeId, string name, Action<string> callback);
		void GetChallengeMetadata(int challengeId, string name, Action<byte[]> callback);
		void BindAccount(string accountId, Action<bool> callback);

		int GetMaxLeaderboards();
		bool CanRetrieveLeaderboardMetadata();
		void ShowLeaderboardUI();
		void GetLeaderboard(string name, Action<Score[]> callback);
		void GetLeaderboard(string name, string[] friendIds, Action<Score[]> callback);
		/// <summary>
		/// Unlike UpdateLeaderboard, the callback receives a string alongside the success flag.
		/// </summary>
		void IncrementLeaderboard(string leaderboard, long value, Action<bool, string> callback);
		void UpdateLeaderboard(string leaderboard, long value, Action<bool> callback);

		bool CanRetrieveAchievementMetadata();
		void ShowAchievementsUI();
		void GetAchievements(Action<Achievement[]> callback);
		void GetAchievementDescriptions(Action<AchievementDescription[]> callback);
		void SetAchievementProgress(string achievementId, double progress, Action<bool> callback);
		/// <summary>
		/// Same as the overload above, but takes an Achievement object instead of its id.
		/// </summary>
		void SetAchievementProgress(Achievement achievement, double progress, Action<bool> callback);
	}
}
