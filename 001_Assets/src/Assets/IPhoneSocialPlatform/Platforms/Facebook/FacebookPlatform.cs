/*
 * Connects the game's social layer to Facebook through the FB SDK. Login initialises the SDK when
 * needed, asks for the listed permissions, hands the access token to the base class, then fetches
 * the player's own profile and keeps it for GetUser(). Profile and friend lookups are Graph API
 * GET calls, and ToUser turns their JSON replies into SocialUser objects. Posts, photo uploads and
 * invites are POST calls. GetFriends and the Post overloads return without invoking their callback
 * when no one is logged in, and the leaderboard and achievement members do nothing or report no
 * support.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using MiniJSON;

namespace Fusion.Social {
	
	/// <summary>
	/// Facebook through the Facebook SDK (FB). Its access token signs the player in to the challenge server.
	/// </summary>
	public class FacebookPlatform : SocialPlatformBase {
		
		/// <summary>
		/// Bit mask of the supported features, tested by IsAvailable.
		/// </summary>
		private const SocialFeatures FEATURES = SocialFeatures.Login | SocialFeatures.Invite | SocialFeatures.Post | SocialFeatures.Challenges;
		
		/// <summary>
		/// Comma-separated permission list passed as is to FB.Login.
		/// </summary>
		private const string PERMISSIONS = "email,publish_actions";
		
		/// <summary>
		/// Profile fetched at the end of Login; it is null until that reply arrives and again after
		/// Logout.
		/// </summary>
		private SocialUser facebookSocialUser;
		
		public FacebookPlatform() {
			this.Name = "Facebook";
		}
		
		/// <summary>
		/// On an uninitialised SDK, Login calls FB.Init and runs again from its callback. Failure
		/// reports "FACEBOOK_LOGIN_ERROR". Success is reported only after the "me" profile request
		/// has answered.
		/// </summary>
		public override void Login(Action<bool, string> loginCallback) {
			if(!FB.IsInitialized) {
				FB.Init(delegate() {
					Login(loginCallback);
				});
				return;
			}
			
			FB.Login(PERMISSIONS, delegate(FBResult result) {
				if(!FB.IsLoggedIn) {
					if(loginCallback != null) {
						loginCallback(false, "FACEBOOK_LOGIN_ERROR");
					}
					return;
				}
				
				// The flag is stored under the platform name; Logout sets it back to 0.
				PlayerPrefs.SetInt(this.Name, 1);
				this.Token = FB.AccessToken;
				base.Login(loginCallback);
				
				// The success callback waits for this reply, so GetUser() returns the new profile
				// by the time the callback runs.
				GetUser("me", delegate(SocialUser user) {
					this.facebookSocialUser = user;
					if(loginCallback != null) {
						loginCallback(true, "FACEBOOK_LOGIN_SUCCESSFUL");
					}
				});
			});
		}
		
		public override void Logout() {
			base.Logout();
			this.facebookSocialUser = null;
			PlayerPrefs.SetInt(this.Name, 0);
			// FB.Logout is called only when the SDK still reports a session; the local state is
			// cleared either way.
			if(FB.IsLoggedIn) {
				FB.Logout();
			}
		}
		
		public override bool IsLoggedIn() {
			// IsInitialized is tested first, so an SDK that is not yet initialised reads as logged
			// out.
			return FB.IsInitialized && FB.IsLoggedIn;
		}
		
		public override SocialUser GetUser() {
			return this.facebookSocialUser;
		}
		
		public override void GetUser(string id, Action<SocialUser> getUserCallback) {
			// The id "me" names the signed-in user. A reply that does not parse to a JSON object
			// still yields a user, with only PlatformName set (see ToUser).
			FB.API("/" + id, HttpMethod.GET, delegate(FBResult result) {
				if(getUserCallback != null) {
					getUserCallback(ToUser(Json.Deserialize(result.Text) as Dictionary<string, object>));
				}
			});
		}
		
		public override void GetFriends(Action<SocialUser[]> getFriendsCallback) {
			if(!IsLoggedIn()) {
				return;
			}
			FB.API("/me/friends", HttpMethod.GET, delegate(FBResult result) {
				List<SocialUser> friends = new List<SocialUser>();
				Dictionary<string, object> response = Json.Deserialize(result.Text) as Dictionary<string, object>;
				object data;
				// A reply with no "data" list gives the callback an empty array, not null.
				if(response != null && response.TryGetValue("data", out data) && data is List<object>) {
					foreach(object friend in (List<object>)data) {
						friends.Add(ToUser(friend as Dictionary<string, object>));
					}
				}
				if(getFriendsCallback != null) {
					getFriendsCallback(friends.ToArray());
				}
			});
		}
		
		/// <summary>
		/// A null dictionary gives a user with only PlatformName set; keys that are absent become
		/// empty strings through Field.
		/// </summary>
		private SocialUser ToUser(Dictionary<string, object> dict) {
			SocialUser user = new SocialUser();
			user.PlatformName = this.Name;
			if(dict == null) {
				return user;
			}
			user.Id = Field(dict, "id");
			user.UserName = Field(dict, "name");
			user.FirstName = Field(dict, "first_name");
			user.LastName = Field(dict, "last_name");
			user.EMail = Field(dict, "email");
			return user;
		}
		
		private static string Field(Dictionary<string, object> dict, string name) {
			object value;
			dict.TryGetValue(name, out value);
			// Absent keys and null values both give string.Empty, so the copied fields are never
			// null.
			return value == null ? string.Empty : value.ToString();
		}
		
		public override bool IsAvailable(SocialFeatures features) {
			// Any overlap counts: a request for Login together with a flag outside FEATURES still
			// returns true, because the AND keeps the Login bit.
			return ((int)(FEATURES & features)) > 0;
		}
		
		public override void Invite(string title, string message, List<SocialUser> recipients = null) {
			if(IsLoggedIn()) {
				// With no recipients the SDK's own request dialog lets the player pick the friends.
				if(recipients == null || recipients.Count == 0) {
					FB.AppRequest(message, title: title);
					return;
				}
				foreach(SocialUser recipient in recipients) {
					// One POST for each recipient, with no callback, so the results of these
					// requests are not reported.
					FB.API("/" + recipient.Id + "/apprequests", HttpMethod.POST, null, new Dictionary<string, string> { { "title", title }, { "message", message } });
				}
			}
		}
		
		public override void Post(string message, Action<bool> callback) {
			Publish("/me/feed", new Dictionary<string, string> { { "message", message } }, callback);
		}
		
		public override void Post(string message, Texture2D image, Action<bool> callback) {
			if(!IsLoggedIn()) {
				return;
			}
			WWWForm form = new WWWForm();
			form.AddField("message", message);
			// The texture is encoded as PNG and sent as the multipart field "image".
			form.AddBinaryData("image", image.EncodeToPNG(), "Rusher.png");
			FB.API("/me/photos", HttpMethod.POST, delegate(FBResult result) {
				if(callback != null) {
					// Success means the result carries an empty Error.
					callback(string.IsNullOrEmpty(result.Error));
				}
			}, form);
		}
		
		public override void Post(string message, Uri link, Action<bool> callback) {
			Publish("/me/feed", new Dictionary<string, string> { { "message", message }, { "link", link.ToString() } }, callback);
		}
		
		/// <summary>
		/// Shared by the two text Post overloads; only the Graph path and the form fields differ.
		/// </summary>
		private void Publish(string query, Dictionary<string, string> fields, Action<bool> callback) {
			if(!IsLoggedIn()) {
				return;
			}
			FB.API(query, HttpMethod.POST, delegate(FBResult result) {
				if(callback != null) {
					callback(string.IsNullOrEmpty(result.Error));
				}
			}, fields);
		}
		
		/// <summary>
		/// Leaderboards and achievements are not served by this platform: the count is 0, both
		/// metadata checks return false, and the other calls return without invoking their
		/// callbacks.
		/// </summary>
		public override int GetMaxLeaderboards() {
			return 0;
		}
		
		public override bool CanRetrieveLeaderboardMetadata() {
			return false;
		}
		
		public override void ShowLeaderboardUI() {
		}
		
		public override void GetLeaderboard(string name, Action<Score[]> callback) {
		}
		
		public override void GetLeaderboard(string name, string[] friendIds, Action<Score[]> callback) {
		}
		
		public override void IncrementLeaderboard(string leaderboard, long value, Action<bool, string> callback) {
		}
		
		public override void UpdateLeaderboard(string leaderboard, long value, Action<bool> callback) {
		}
		
		public override bool CanRetrieveAchievementMetadata() {
			return false;
		}
		
		public override void ShowAchievementsUI() {
		}
		
		public override void GetAchievements(Action<Achievement[]> callback) {
		}
		
		public override void GetAchievementDescriptions(Action<AchievementDescription[]> callback) {
		}
		
		public override void SetAchievementProgress(string achievementId, double progress, Action<bool> callback) {
		}
		
		public override void SetAchievementProgress(Achievement achievement, double progress, Action<bool> callback) {
		}
	}
}
