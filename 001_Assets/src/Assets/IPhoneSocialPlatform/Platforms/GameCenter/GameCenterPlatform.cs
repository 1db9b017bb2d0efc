/*
 * Adapts the Fusion.Social platform interface to Unity's UnityEngine.Social API. Login
 * authenticates the local user and caches a GameCenterSocialUser. Whether that user is cached
 * alone decides IsLoggedIn, until Logout clears it. Leaderboard and achievement calls go to
 * UnityEngine.Social, and the IScore, IAchievement and IAchievementDescription arrays that come
 * back are converted into this library's own types before the caller's callback runs. The
 * friend-filtered leaderboard and IncrementLeaderboard are both built on the plain leaderboard
 * load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Linq;
using JsonFx.Json;
using MiniJSON;

namespace Fusion.Social {
	
	public class GameCenterPlatform : SocialPlatformBase {
		
		/// <summary>
		/// This is the bit set IsAvailable tests against. It has no Invite or Post flag.
		/// </summary>
		private const SocialFeatures FEATURES = SocialFeatures.Login | SocialFeatures.Leaderboards | SocialFeatures.Achievements;
		
		/// <summary>
		/// Set only by a successful Login and cleared by Logout. Null means logged out.
		/// </summary>
		private GameCenterSocialUser gameCenterSocialUser;
		
		public GameCenterPlatform() {
			this.Name = "GameCenter";
		}
		
		~GameCenterPlatform() {
		}
		
		public override void Login( Action<bool, string> loginCallback ) {
			base.Login(loginCallback);
			UnityEngine.Social.localUser.Authenticate(delegate(bool success) {
				if(success) {
					// Stores a flag under the key "GameCenter", the Name set in the constructor: 1
					// after a successful login, 0 after Logout.
					PlayerPrefs.SetInt(this.Name, 1);
					ILocalUser me = UnityEngine.Social.localUser;
					this.gameCenterSocialUser = new GameCenterSocialUser();
					this.gameCenterSocialUser.Id = me.id;
					this.gameCenterSocialUser.UserName = me.userName;
					// The local profile gives only an ID and a user name here, so the other fields
					// are set to empty strings rather than left null.
					this.gameCenterSocialUser.FirstName = string.Empty;
					this.gameCenterSocialUser.LastName = string.Empty;
					this.gameCenterSocialUser.EMail = string.Empty;
					this.gameCenterSocialUser.PlatformName = this.Name;
					if(loginCallback != null) {
						loginCallback(true, "GAMECENTER_LOGIN_SUCCESSFUL");
					}
				} else {
					if(loginCallback != null) {
						loginCallback(false, "GAMECENTER_LOGIN_ERROR");
					}
				}
			});
		}
		
		public override void Logout() {
			base.Logout();
			PlayerPrefs.SetInt(this.Name, 0);
			this.gameCenterSocialUser = null;
		}
		
		public override bool IsLoggedIn() {
			return this.gameCenterSocialUser != null;
		}
		
		public override SocialUser GetUser() {
			return this.gameCenterSocialUser;
		}
		
		public override void GetUser(string id, Action<SocialUser> getUserByIDCallback) {
			getUserByIDCallback(null);
		}
		
		public override void GetFriends( Action<SocialUser[]> getFriendsCallback ) {
			UnityEngine.Social.localUser.LoadFriends(delegate(bool success) {
				if(success) {
					if(getFriendsCallback != null) {
						// Each friend is wrapped together with its IUserProfile, so
						// GetProfilePicture can later hand back that profile's image.
						getFriendsCallback (UnityEngine.Social.localUser.friends.Select<IUserProfile, GameCenterSocialUser>(friend => {
							return new GameCenterSocialUser(friend) { Id = friend.id, UserName = friend.userName, FirstName = string.Empty, LastName = string.Empty, EMail = string.Empty, PlatformName = Name };
						}).ToArray());
					}
				} else {
					// When the load fails, the callback gets an empty array, not null.
					getFriendsCallback(new List<SocialUser>().ToArray());
				}
			});
		}
		
		public override bool IsAvailable(SocialFeatures features) {
			// True if any requested flag is supported. Asking for Login | Invite leaves Login
			// after the AND, which is nonzero, so the result is true. Asking for Post alone leaves
			// 0, so the result is false.
			return ((int)(FEATURES & features)) > 0;
		}
		
		public override void Invite(string title, string message, List<SocialUser> recipients = null) {
		}
		
		public override void Post(string message, Action<bool> callback) {
		}
		
		public override void Post(string message, Texture2D image, Action<bool> callback) {
		}
		
		public override void Post(string message, Uri link, Action<bool> callback) {
		}
		
		public override int GetMaxLeaderboards() {
			return int.MaxValue;
		}
		
		public override bool CanRetrieveLeaderboardMetadata() {
			return true;
		}
		
		public override void ShowLeaderboardUI() {
			UnityEngine.Social.ShowLeaderboardUI();
		}

		
		public override void GetLeaderboard( string name, Action<Score[]> callback ) {
			// Each returned score is copied into a Score tagged with this leaderboard name and a
			// SocialUser made from the score's user ID and this platform's Name. The original
			// order is kept.
			UnityEngine.Social.LoadScores(name, delegate(IScore[] facebookScores) {
				Score[] scores = new Score[facebookScores.Length];
				for(int i = 0; i < facebookScores.Length; i++) {
					IScore score = facebookScores[i];
					Score s = new Score();
					s.Leaderboard = name;
					s.Date = score.date;
					s.Rank = score.rank;
					scores[i] = s;
					s.Value = score.value;
					s.User = new SocialUser(score.userID, Name);
				}
				if(callback != null) {
					callback(scores);
				}
			});
		}
		
		public override void GetLeaderboard( string name, string[] friendIds, Action<Score[]> callback ) {
			GetLeaderboard(name, delegate(Score[] scores) {
				if(callback != null) {
					// The full board is loaded first, then filtered here to the scores whose user
					// ID appears in friendIds.
					callback(scores.Where(s => Array.IndexOf(friendIds, s.User.Id) >= 0).ToArray());
				}
			});
		}
		
		public override void IncrementLeaderboard( string leaderboard, long value, Action<bool, string> callback ) {
			// Loads the board filtered to the local user, then reports the sum as a new score.
			// Example: a stored 40 and a value of 5 report 45; with no score found, 5 is reported
			// as is. The callback's message is always empty.
			GetLeaderboard(leaderboard, new string[] { UnityEngine.Social.localUser.id }, delegate(Score[] scores) {
				var newValue = scores == null || scores.Length == 0 ? value : scores[0].Value + value;
				this.UpdateLeaderboard(leaderboard, newValue, delegate(bool updateSuccess) {
					callback(updateSuccess, string.Empty);
				});
			});
		}
		
		public override void UpdateLeaderboard( string leaderboard, long score, Action<bool> callback ) {
			// The caller's callback goes straight to ReportScore and receives its success flag.
			UnityEngine.Social.ReportScore(score, leaderboard, callback);
		}
		
		public override bool CanRetrieveAchievementMetadata() {
			return true;
		}
		
		public override void ShowAchievementsUI() {
			UnityEngine.Social.ShowAchievementsUI();
		}
		

		
		public override void GetAchievements( Action<Achievement[]> callback ) {
			UnityEngine.Social.LoadAchievements(delegate(IAchievement[] achievements) {
				if(callback != null) {
					// Progress is the platform's percentCompleted, copied without scaling.
					var arrayAchievements = achievements.Select<IAchievement, Achievement>(a => { return new Achievement() { Id = a.id, Progress = a.percentCompleted, IsCompleted = a.completed, IsHidden = a.hidden }; }).ToArray();
					callback(arrayAchievements);
				}
			});
		}
		
		public override void GetAchievementDescriptions( Action<AchievementDescription[]> callback ) {
			UnityEngine.Social.LoadAchievementDescriptions(delegate(IAchievementDescription[] achievementDescriptions) {
				if(callback != null) {
					var arrayAchievements = achievementDescriptions.Select<IAchievementDescription, AchievementDescription>(a => {
						return new AchievementDescription() { Id = a.id, Image = a.image, IsHidden = a.hidden, Points = a.points, Title = a.title, UnachievedDescription = a.unachievedDescription, AchievedDescription = a.achievedDescription };
					}).ToArray();
					callback(arrayAchievements);
				}
			});
		}
		
		public override void SetAchievementProgress( string achievementId, double progress, Action<bool> callback ) {
			// The progress value is passed through unchanged. The overload below does the same
			// using achievement.Id.
			UnityEngine.Social.ReportProgress(achievementId, progress, callback);
		}
		
		public override void SetAchievementProgress( Achievement achievement, double progress, Action<bool> callback ) {
			UnityEngine.Social.ReportProgress(achievement.Id, progress, callback);
		}
	}
}
