/*
 * Adapts the Fusion.Social platform interface to the Google Play Games plugin, plus a
 * GooglePlusPlugin bridge. Login activates PlayGamesPlatform, authenticates, and then asks the
 * bridge for the player's profile. Profile, friend and increment results come back as JSON or
 * result strings through static GooglePlusPluginManager events. Each such request stores its
 * callback in one field and subscribes a handler set; every handler removes the whole set before
 * answering, so a request gets a single reply. Score and achievement calls go through
 * PlayGamesPlatform.Instance, and nothing happens when IsLoggedIn is false.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using MiniJSON;
using GooglePlayGames;

namespace Fusion.Social {
	
	public class GoogleGamesPlatform : SocialPlatformBase {
		
		/// <summary>
		/// IsAvailable treats any overlap between these flags and the requested flags as available.
		/// </summary>
		private const SocialFeatures FEATURES = SocialFeatures.Login | SocialFeatures.Invite | SocialFeatures.Post | SocialFeatures.Leaderboards | SocialFeatures.Achievements;
		
		/// <summary>
		/// These callback fields carry a caller between a request and its plugin event. Each holds
		/// only one pending caller, so a second request made before the reply replaces the first
		/// callback.
		/// </summary>
		private Action<bool, string> loginCallback;
		private Action<SocialUser> getUserByIDCallback;
		private Action<SocialUser[]> getGameFriendsCallback;
		
		/// <summary>
		/// Filled from the profile reply after login and cleared by Logout. IsLoggedIn does not
		/// consult it, so GetUser can return null while the platform reports being authenticated.
		/// </summary>
		private GoogleGamesSocialUser googleGamesSocialUser;
		
		private Action<bool, string> incrementLeaderboardCallback;
		
		public GoogleGamesPlatform() {
			this.Name = "GooglePlus";
		}
		
		~GoogleGamesPlatform() {
		}
		
		public override void Login( Action<bool, string> loginCallback ) {
			base.Login(loginCallback);
			this.loginCallback = loginCallback;

			// Activate has to run before Authenticate so that PlayGamesPlatform becomes the active
			// social platform. Logout later casts UnityEngine.Social.Active to this type.
			GooglePlayGames.PlayGamesPlatform.Activate();

			PlayGamesPlatform.Instance.Authenticate(delegate(bool success) {
				// Authentication success is not passed to the caller yet; the login callback fires
				// only after the profile request answers.
				if(success) {
					PlayerPrefs.SetInt(this.Name, 1);

					// The handlers are attached before GetMe is issued. Whichever of the pair
					// fires removes both, so repeated logins do not stack duplicate handlers.
					GooglePlusPluginManager.getMeResultSucessfulEvent += GetMeResultSucessfulEvent;
					GooglePlusPluginManager.getMeResultFailedEvent += GetMeResultFailedEvent;

					GooglePlusPlugin.GetMe();
				} else {
					if(loginCallback != null) {
						loginCallback(false, "GOOGLEPLUS_LOGIN_ERROR");
					}
				}
			});
		}
		
		/// <summary>
		/// Parses the profile reply as a JSON array of objects with the keys Id, UserName,
		/// FirstName, LastName, ProfilePicture and Email. A missing or null key becomes an empty
		/// string.
		/// </summary>
		private void GetMeResultSucessfulEvent(string result) {
			GooglePlusPluginManager.getMeResultSucessfulEvent -= GetMeResultSucessfulEvent;
			GooglePlusPluginManager.getMeResultFailedEvent -= GetMeResultFailedEvent;
			
			if(!string.IsNullOrEmpty(result)) {
				List<object> resultFromServer = Json.Deserialize(result) as List<object>;
				if(resultFromServer != null) {
					foreach ( var item in resultFromServer ) {
						Dictionary<string, object> dict = item as Dictionary<string, object>;
						// A new user is created for each array element, so when the array has
						// several entries the last one is the one kept.
						this.googleGamesSocialUser = new GoogleGamesSocialUser();
						object objId;
						dict.TryGetValue("Id", out objId);
						this.googleGamesSocialUser.Id = objId == null ? string.Empty : objId.ToString();
						object objUserName;
						dict.TryGetValue("UserName", out objUserName);
						this.googleGamesSocialUser.UserName = objUserName == null ? string.Empty : objUserName.ToString();
						object objFirstName;
						dict.TryGetValue("FirstName", out objFirstName);
						this.googleGamesSocialUser.FirstName = objFirstName == null ? string.Empty : objFirstName.ToString();
						object objLastName;
						dict.TryGetValue("LastName", out objLastName);
						this.googleGamesSocialUser.LastName = objLastName == null ? string.Empty : objLastName.ToString();
						object objProfilePicture;
						dict.TryGetValue("ProfilePicture", out objProfilePicture);
						this.googleGamesSocialUser.profilePictureURL = objProfilePicture == null ? string.Empty : objProfilePicture.ToString();
						object objEmail;
						dict.TryGetValue("Email", out objEmail);
						this.googleGamesSocialUser.EMail = objEmail == null ? string.Empty : objEmail.ToString();
						this.googleGamesSocialUser.PlatformName = this.Name;
					}
				}
			}
			
			// Login is reported as successful even when the reply is empty or does not parse as a
			// list; in that case googleGamesSocialUser is not set here.
			if(this.loginCallback != null) {
				this.loginCallback(true, "GOOGLEPLUS_LOGIN_SUCCESSFUL");
			}
		}
		
		private void GetMeResultFailedEvent(string error) {
			GooglePlusPluginManager.getMeResultSucessfulEvent -= GetMeResultSucessfulEvent;
			GooglePlusPluginManager.getMeResultFailedEvent -= GetMeResultFailedEvent;
			
			if(this.loginCallback != null) {
				this.loginCallback(false, "GOOGLEPLUS_LOGIN_ERROR");
			}
			
			// A failed profile request undoes the authentication. After the failure callback,
			// Logout clears the user, resets the stored flag and signs out.
			this.Logout();
		}
		
		/// <summary>
		/// Clears the cached user and writes 0 under the "GooglePlus" key. It then signs out
		/// through UnityEngine.Social.Active, which has to be the activated PlayGamesPlatform for
		/// the cast to succeed.
		/// </summary>
		public override void Logout() {
			base.Logout();
			this.googleGamesSocialUser = null;
			PlayerPrefs.SetInt(this.Name, 0);
			((PlayGamesPlatform)UnityEngine.Social.Active).SignOut();
		}
		
		public override bool IsLoggedIn() {
			// The authentication state comes from PlayGamesPlatform, not from the cached profile.
			return (PlayGamesPlatform.Instance.IsAuthenticated());
		}
		
		public override SocialUser GetUser() {
			return this.googleGamesSocialUser;
		}
		
		public override void GetUser( string id, Action<SocialUser> getUserByIDCallback ) {
			// When not logged in, the request is not sent and the callback is not called.
			if(IsLoggedIn()) {
				this.getUserByIDCallback = getUserByIDCallback;

				GooglePlusPluginManager.getFriendResultSucessfulEvent += GetFriendResultSucessfulEvent;
				GooglePlusPluginManager.getFriendResultFailedEvent += GetFriendResultFailedEvent;
				
				GooglePlusPlugin.GetFriend(id);
			}
		}
		
		/// <summary>
		/// Uses the same parsing as the profile reply, but into a fresh local user that goes to the
		/// pending callback. An empty reply still yields a user whose fields are unset.
		/// </summary>
		private void GetFriendResultSucessfulEvent(string result) {
			GooglePlusPluginManager.getFriendResultSucessfulEvent -= GetFriendResultSucessfulEvent;
			GooglePlusPluginManager.getFriendResultFailedEvent -= GetFriendResultFailedEvent;
			
			GoogleGamesSocialUser googleGamesSocialUser = new GoogleGamesSocialUser();
			
			if(!string.IsNullOrEmpty(result)) {
				List<object> resultFromServer = Json.Deserialize(result) as List<object>;
				if(resultFromServer != null) {
					foreach ( var item in resultFromServer ) {
						Dictionary<string, object> dict = item as Dictionary<string, object>;
						object objId;
						dict.TryGetValue("Id", out objId);
						googleGamesSocialUser.Id = objId == null ? string.Empty : objId.ToString();
						object objUserName;
						dict.TryGetValue("UserName", out objUserName);
						googleGamesSocialUser.UserName = objUserName == null ? string.Empty : objUserName.ToString();
						object objFirstName;
						dict.TryGetValue("FirstName", out objFirstName);
						googleGamesSocialUser.FirstName = objFirstName == null ? string.Empty : objFirstName.ToString();
						object objLastName;
						dict.TryGetValue("LastName", out objLastName);
						googleGamesSocialUser.LastName = objLastName == null ? string.Empty : objLastName.ToString();
						object objProfilePicture;
						dict.TryGetValue("ProfilePicture", out objProfilePicture);
						googleGamesSocialUser.profilePictureURL = objProfilePicture == null ? string.Empty : objProfilePicture.ToString();
						object objEmail;
						dict.TryGetValue("Email", out objEmail);
						googleGamesSocialUser.EMail = objEmail == null ? string.Empty : objEmail.ToString();
						googleGamesSocialUser.PlatformName = this.Name;
					}
				}
			}
			
			if(this.getUserByIDCallback != null) {
				this.getUserByIDCallback(googleGamesSocialUser);
			}
		}
		
		/// <summary>
		/// A failure is reported as an empty GoogleGamesSocialUser rather than null.
		/// </summary>
		private void GetFriendResultFailedEvent(string error) {
			GooglePlusPluginManager.getFriendResultSucessfulEvent -= GetFriendResultSucessfulEvent;
			GooglePlusPluginManager.getFriendResultFailedEvent -= GetFriendResultFailedEvent;
			
			if(this.getUserByIDCallback != null) {
				this.getUserByIDCallback(new GoogleGamesSocialUser());
			}
		}
		
		public override void GetFriends( Action<SocialUser[]> getGameFriendsCallback ) {
			// When not logged in, nothing is requested and the callback is not invoked.
			if(IsLoggedIn()) {
				this.getGameFriendsCallback = getGameFriendsCallback;

				GooglePlusPluginManager.getGameFriendsResultSucessfulEvent += GetGameFriendsResultSucessfulEvent;
				GooglePlusPluginManager.getGameFriendsResultFailedEvent += GetGameFriendsResultFailedEvent;
				
				GooglePlusPlugin.GetGameFriends();
			}
		}
		
		private void GetGameFriendsResultSucessfulEvent(string result) {
			GooglePlusPluginManager.getGameFriendsResultSucessfulEvent -= GetGameFriendsResultSucessfulEvent;
			GooglePlusPluginManager.getGameFriendsResultFailedEvent -= GetGameFriendsResultFailedEvent;
			
			// Unlike the single-user handlers, this one adds every parsed entry, so the callback
			// gets one user per array element, in reply order.
			List<GoogleGamesSocialUser> googleGamesSocialUsers = new List<GoogleGamesSocialUser>();
			
			if(!string.IsNullOrEmpty(result)) {
				List<object> resultFromServer = Json.Deserialize(result) as List<object>;
				if(resultFromServer != null) {
					foreach ( var item in resultFromServer ) {
						Dictionary<string, object> dict = item as Dictionary<string, object>;
						GoogleGamesSocialUser googleGamesSocialUser = new GoogleGamesSocialUser();
						object objId;
						dict.TryGetValue("Id", out objId);
						googleGamesSocialUser.Id = objId == null ? string.Empty : objId.ToString();
						object objUserName;
						dict.TryGetValue("UserName", out objUserName);
						googleGamesSocialUser.UserName = objUserName == null ? string.Empty : objUserName.ToString();
						object objFirstName;
						dict.TryGetValue("FirstName", out objFirstName);
						googleGamesSocialUser.FirstName = objFirstName == null ? string.Empty : objFirstName.ToString();
						object objLastName;
						dict.TryGetValue("LastName", out objLastName);
						googleGamesSocialUser.LastName = objLastName == null ? string.Empty : objLastName.ToString();
						object objProfilePicture;
						dict.TryGetValue("ProfilePicture", out objProfilePicture);
						googleGamesSocialUser.profilePictureURL = objProfilePicture == null ? string.Empty : objProfilePicture.ToString();
						object objEmail;
						dict.TryGetValue("Email", out objEmail);
						googleGamesSocialUser.EMail = objEmail == null ? string.Empty : objEmail.ToString();
						googleGamesSocialUser.PlatformName = this.Name;
						googleGamesSocialUsers.Add(googleGamesSocialUser);
					}
				}
			}
			
			if(this.getGameFriendsCallback != null) {
				this.getGameFriendsCallback(googleGamesSocialUsers.ToArray());
			}
		}
		
		private void GetGameFriendsResultFailedEvent(string error) {
			GooglePlusPluginManager.getGameFriendsResultSucessfulEvent -= GetGameFriendsResultSucessfulEvent;
			GooglePlusPluginManager.getGameFriendsResultFailedEvent -= GetGameFriendsResultFailedEvent;
			
			// On failure the callback gets an empty array rather than null.
			if(this.getGameFriendsCallback != null) {
				this.getGameFriendsCallback(new List<GoogleGamesSocialUser>().ToArray());
			}
		}
		
		public override bool IsAvailable(SocialFeatures features) {
			return ((int)(FEATURES & features)) > 0;
		}
		
		public override void Invite( string title, string message, List<SocialUser> recipients = null ) {
			// Only the message is sent, posted through the bridge together with a fixed store
			// link.
			if(IsLoggedIn()) {
				GooglePlusPlugin.PostLink(message, "https://play.google.com/store");
			}
		}
		
		public override void Post( string message, Action<bool> postCallback ) {
			if(IsLoggedIn()) {
				GooglePlusPlugin.PostText(message);
			}
		}
		
		public override void Post( string message, Texture2D image, Action<bool> callback ) {
			if(IsLoggedIn()) {
				// The screenshot folder is deleted and recreated on each post, so only the latest
				// image stays on disk.
				if(Directory.Exists(Application.persistentDataPath + "/SocialPlatformScreenShots")) {
					Directory.Delete(Application.persistentDataPath + "/SocialPlatformScreenShots", true);
				}
				Directory.CreateDirectory(Application.persistentDataPath + "/SocialPlatformScreenShots");
				// The tick count is read once and used in both the written file name and the file:
				// URL given to PostImage, so both refer to the same file.
				long ticks = DateTime.Now.Ticks;
				File.WriteAllBytes(Application.persistentDataPath + "/SocialPlatformScreenShots/SocialPlatformScreenShot" + ticks + ".png", image.EncodeToPNG());
				string urlToFile = "file:" + Application.persistentDataPath + "/SocialPlatformScreenShots/SocialPlatformScreenShot" + ticks + ".png";
				GooglePlusPlugin.PostImage(message, urlToFile);
			}
		}
		
		public override void Post( string message, Uri link, Action<bool> callback ) {
			if(IsLoggedIn()) {
				GooglePlusPlugin.PostLink(message, link.ToString());
			}
		}
		
		public override int GetMaxLeaderboards() {
			return int.MaxValue;
		}
		
		public override bool CanRetrieveLeaderboardMetadata() {
			return false;
		}
		
		public override void ShowLeaderboardUI() {
			if(IsLoggedIn()) {
				PlayGamesPlatform.Instance.ShowLeaderboardUI();
			}
		}
		
		public override void GetLeaderboard( string name, Action<Score[]> callback ) {
		}
		
		public override void GetLeaderboard( string name, string[] friendIds, Action<Score[]> callback ) {
		}
		
		/// <summary>
		/// The bridge does the increment itself; the score is not read and re-reported here. Three
		/// result events are subscribed, and any one of them removes all three.
		/// </summary>
		public override void IncrementLeaderboard( string leaderboard, long value, Action<bool, string> incrementLeaderboardCallback ) {
			if(IsLoggedIn()) {
				this.incrementLeaderboardCallback = incrementLeaderboardCallback;

				GooglePlusPluginManager.incrementLeaderboardResultSucessfulEvent += IncrementLeaderboardResultSucessfulEvent;
				GooglePlusPluginManager.incrementLeaderboardResultFailedEvent += IncrementLeaderboardResultFailedEvent;
				GooglePlusPluginManager.incrementLeaderboardResultCastingErrorEvent += IncrementLeaderboardResultCastingErrorEvent;

				GooglePlusPlugin.IncrementLeaderboard(leaderboard, value);
			}
		}
		
		/// <summary>
		/// The bridge's result string is passed on as the message. The failed and casting-error
		/// handlers below both report false with their own string.
		/// </summary>
		private void IncrementLeaderboardResultSucessfulEvent(string result) {
			GooglePlusPluginManager.incrementLeaderboardResultSucessfulEvent -= IncrementLeaderboardResultSucessfulEvent;
			GooglePlusPluginManager.incrementLeaderboardResultFailedEvent -= IncrementLeaderboardResultFailedEvent;
			GooglePlusPluginManager.incrementLeaderboardResultCastingErrorEvent -= IncrementLeaderboardResultCastingErrorEvent;
			if(this.incrementLeaderboardCallback != null) {
				incrementLeaderboardCallback(true, result);
			}
		}
		
		private void IncrementLeaderboardResultFailedEvent(string result) {
			GooglePlusPluginManager.incrementLeaderboardResultSucessfulEvent -= IncrementLeaderboardResultSucessfulEvent;
			GooglePlusPluginManager.incrementLeaderboardResultFailedEvent -= IncrementLeaderboardResultFailedEvent;
			GooglePlusPluginManager.incrementLeaderboardResultCastingErrorEvent -= IncrementLeaderboardResultCastingErrorEvent;
			if(this.incrementLeaderboardCallback != null) {
				incrementLeaderboardCallback(false, result);
			}
		}
		
		private void IncrementLeaderboardResultCastingErrorEvent(string result) {
			GooglePlusPluginManager.incrementLeaderboardResultSucessfulEvent -= IncrementLeaderboardResultSucessfulEvent;
			GooglePlusPluginManager.incrementLeaderboardResultFailedEvent -= IncrementLeaderboardResultFailedEvent;
			GooglePlusPluginManager.incrementLeaderboardResultCastingErrorEvent -= IncrementLeaderboardResultCastingErrorEvent;
			if(this.incrementLeaderboardCallback != null) {
				incrementLeaderboardCallback(false, result);
			}
		}
		
		/// <summary>
		/// Wraps ReportScore so the caller's callback may be null. When not logged in, nothing is
		/// reported and no callback fires.
		/// </summary>
		public override void UpdateLeaderboard( string leaderboard, long value, Action<bool> updateLeaderboardCallback ) {
			if(IsLoggedIn()) {
				PlayGamesPlatform.Instance.ReportScore(value, leaderboard, delegate(bool success) {
					if(updateLeaderboardCallback != null) {
						updateLeaderboardCallback(success);
					}
				});
			}
		}
		
		public override bool CanRetrieveAchievementMetadata() {
			return false;
		}
		
		public override void ShowAchievementsUI() {
			if(IsLoggedIn()) {
				PlayGamesPlatform.Instance.ShowAchievementsUI();
			}
		}
		
		/// <summary>
		/// Same mapping as the UnityEngine.Social version, but loaded through
		/// PlayGamesPlatform.Instance and only when logged in.
		/// </summary>
		public override void GetAchievements( Action<Achievement[]> getAchievementsCallback ) {
			if(IsLoggedIn()) {
				PlayGamesPlatform.Instance.LoadAchievements(delegate(IAchievement[] achievements) {
					if(getAchievementsCallback != null) {
						var arrayAchievements = achievements.Select<IAchievement, Achievement>(a => { return new Achievement() { Id = a.id, Progress = a.percentCompleted, IsCompleted = a.completed, IsHidden = a.hidden }; }).ToArray();
						getAchievementsCallback(arrayAchievements);
					}
				});
			}
		}
		
		public override void GetAchievementDescriptions( Action<AchievementDescription[]> getAchievementDescriptionsCallback ) {
			if(IsLoggedIn()) {
				// The descriptions are loaded through UnityEngine.Social, which reaches whichever
				// platform is active.
				UnityEngine.Social.LoadAchievementDescriptions(delegate(IAchievementDescription[] achievementDescriptions) {
					if(getAchievementDescriptionsCallback != null) {
						var arrayAchievements = achievementDescriptions.Select<IAchievementDescription, AchievementDescription>(a => {
						return new AchievementDescription() { Id = a.id, Image = a.image, IsHidden = a.hidden, Points = a.points, Title = a.title, UnachievedDescription = a.unachievedDescription, AchievedDescription = a.achievedDescription }; }).ToArray();
						getAchievementDescriptionsCallback(arrayAchievements);
					}
				});
			}
		}
		
		/// <summary>
		/// Reports the progress value to PlayGamesPlatform.Instance as given and forwards its
		/// success flag. Nothing is sent when logged out.
		/// </summary>
		public override void SetAchievementProgress( string achievementId, double progress, Action<bool> setAchievementProgressCallback ) {
			if(IsLoggedIn()) {
				if(progress == 100) {
					PlayGamesPlatform.Instance.ReportProgress(achievementId, progress, delegate(bool success) {
						if(setAchievementProgressCallback != null) {
							setAchievementProgressCallback(success);
						}
					});
				} else {
					PlayGamesPlatform.Instance.ReportProgress(achievementId, progress, delegate(bool success) {
						if(setAchievementProgressCallback != null) {
							setAchievementProgressCallback(success);
						}
					});
				}
			}
		}
		
		/// <summary>
		/// Same as the ID overload, using achievement.Id.
		/// </summary>
		public override void SetAchievementProgress( Achievement achievement, double progress, Action<bool> setAchievementProgressCallback ) {
			if(IsLoggedIn()) {
				if(progress == 100) {
					PlayGamesPlatform.Instance.ReportProgress(achievement.Id, progress, delegate(bool success) {
						if(setAchievementProgressCallback != null) {
							setAchievementProgressCallback(success);
						}
					});
				} else {
					PlayGamesPlatform.Instance.ReportProgress(achievement.Id, progress, delegate(bool success) {
						if(setAchievementProgressCallback != null) {
							setAchievementProgressCallback(success);
						}
					});
				}
			}
		}
	}
}
