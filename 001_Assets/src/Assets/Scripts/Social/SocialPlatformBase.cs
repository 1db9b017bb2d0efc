/*
 * Base class for social platforms that adds a login to an asynchronous challenge service on top of
 * each platform's own sign-in. Login sends the platform Name and Token to the service and keeps
 * the returned AsyncPlayer, and IsLoggedIn only means that player is set. Each challenge, metadata
 * and binding call except IsChallengeServerOnline checks that login first. Without it, the call
 * answers its callback at once with a default (null, false, an empty array or an empty string) and
 * never calls the service. With it, the call forwards the player's token. Social features are left
 * abstract.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fusion.Social {
	public abstract class SocialPlatformBase : ISocialPlatform {
		public string Name { get; protected set; }
		
		public string Token { get; protected set; }
		
		public void Init() {
			// Logs in automatically when the preference stored under the platform Name is 1. Name
			// must therefore be set before Init, which SocialManager.Register calls right after
			// adding the platform.
			if(PlayerPrefs.GetInt(Name, 0) == 1) {
				Login (null);
			}
		}
		
		/// <summary>
		/// Set only from service login responses and cleared by Logout. A null response leaves the
		/// platform logged out.
		/// </summary>
		AsyncPlayer asyncPlayer = null;
		// The HTTP service when its address is set, the offline double otherwise.
		IAsyncChallengeService service = String.IsNullOrEmpty(PlayerPrefs.GetString(Constants.ASYNC_CHALLENGE_SERVICE_URL)) ?
			(IAsyncChallengeService)new AsyncChallengeDummyService() : new AsyncChallengeService();
		
		public virtual void Login (Action<bool, string> callback) {
			ScreenLog.Log("USING TOKEN!");
			// The result is stored asynchronously, so IsLoggedIn stays false until the service
			// responds.
			service.Login(Name, Token, (asyncPlayer) => {
				this.asyncPlayer = asyncPlayer;
			});
		}

		public virtual void Logout () {
			// Drops the local player immediately without waiting for the service's logout reply.
			if(asyncPlayer != null) {
				service.Logout(asyncPlayer.Token, null);
				asyncPlayer = null;
			}
		}
		
		/// <summary>
		/// Reflects only the challenge-service login, not the platform's own session.
		/// </summary>
		public virtual bool IsLoggedIn() {
			return (asyncPlayer != null);
		}
		
		public abstract SocialUser GetUser();
		
		public abstract void GetUser (string id, Action<SocialUser> user);
		
		public abstract void GetFriends (Action<SocialUser[]> friends);
		
		public abstract bool IsAvailable (SocialFeatures features);
		
		public abstract void Invite (string title, string message, List<SocialUser> recipients = null);
		
		public abstract void Post (string message, Action<bool> callback);
		
		public abstract void Post (string message, Texture2D image, Action<bool> callback);
		
		public abstract void Post (string message, Uri link, Action<bool> callback);
		
		public void IsChallengeServerOnline(Action<bool> callback) {
			// Already being logged in counts as online. Otherwise a fresh service login decides,
			// and its player is kept for later calls.
			if(IsLoggedIn() && asyncPlayer != null) {
				callback (true);
			}
			else {
				service.Login(Name, Token, (asyncPlayer) => {
					this.asyncPlayer = asyncPlayer;
					callback (asyncPlayer != null);
				});
			}
		}

		public void CreateChallenge(string challengedSocialNetwork, string challengedUserId, string gameCode, int prize, Action<AsyncChallenge> callback) {
			ScreenLog.Log(challengedSocialNetwork +" "+ challengedUserId +" "+ gameCode +" "+ prize);
			// Both checks are kept because IsLoggedIn is virtual, so a subclass may report true
			// without a challenge-service player.
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(null);
				}
				return;
			}
			
			// Uses the challenge-service player's token, not the platform Token.
			service.CreateChallenge(asyncPlayer.Token, challengedSocialNetwork, challengedUserId, gameCode, prize, callback);
		}

		public void GetPendingChallenges (string gameCode, Action<AsyncChallenge[]> callback) {
			// When logged out the caller gets an empty array rather than null, so the result can
			// be iterated directly.
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(new AsyncChallenge[0]);
				}
				return;
			}
			
			service.GetPendingChallenges(asyncPlayer.Token, gameCode, callback);
		}

		public void GetClosableChallenges(string gameCode, Action<AsyncChallenge[]> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(new AsyncChallenge[0]);
				}
				return;
			}
			
			service.GetClosableChallenges(asyncPlayer.Token, gameCode, callback);
		}

		public void AcceptChallenge(int challengeId, Action<bool> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(false);
				}
				return;
			}
			
			service.AcceptChallenge(asyncPlayer.Token, challengeId, callback);
		}

		public void DeclineChallenge(int challengeId, Action<bool> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(false);
				}
				return;
			}
			
			service.DeclineChallenge(asyncPlayer.Token, challengeId, callback);
		}

		public void CompleteChallenge(int challengeId, Action<bool> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(false);
				}
				return;
			}
			
			service.CompleteChallenge(asyncPlayer.Token, challengeId, callback);
		}

		public void CloseChallenge (int challengeId, Action<bool> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(false);
				}
				return;
			}
			
			service.CloseChallenge(asyncPlayer.Token, challengeId, callback);
		}
		
		public void InvalidateChallenge(int challengeId, Action<bool> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(false);
				}
				return;
			}
			
			service.InvalidateChallenge(asyncPlayer.Token, challengeId, callback);
		}
		
		public void SetPlayerMetadata (string name, string value, Action<bool> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				// Only this setter logs an error on the logged-out path. The callback still
				// receives false.
				Debug.LogError("DEFAULT RETURN");
				if(callback != null) {
					callback(false);
				}
				return;
			}
			
			service.SetPlayerMetadata(asyncPlayer.Token, name, value, callback);
		}

		public void GetPlayerMetadata (string name, Action<string> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(string.Empty);
				}
				return;
			}
			
			service.GetPlayerMetadata(asyncPlayer.Token, name, callback);
		}

		public void GetFriendMetadata (string friendUserId, string name, Action<string> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(string.Empty);
				}
				return;
			}
			
			// Also passes this platform's Name between the friend id and the key name.
			service.GetFriendMetadata(asyncPlayer.Token, friendUserId, this.Name, name, callback);
		}
		
		public void SetChallengeMetadata (int challengeId, string name, string value, Action<bool> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(false);
				}
				return;
			}
			
			service.SetChallengeMetadata(asyncPlayer.Token, challengeId, name, value, callback);
		}


		/// <summary>
		/// Byte-array overload with the same guard. Its read counterpart returns an empty byte
		/// array when logged out.
		/// </summary>
		public void SetChallengeMetadata (int challengeId, string name, byte[] value, Action<bool> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(false);
				}
				return;
			}
			
			service.SetChallengeMetadata(asyncPlayer.Token, challengeId, name, value, callback);
		}

		public void GetChallengeMetadata (int challengeId, string name, Action<string> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(string.Empty);
				}
				return;
			}
			
			service.GetChallengeMetadata(asyncPlayer.Token, challengeId, name, callback);
		}
		
		public void GetChallengeMetadata (int challengeId, string name, Action<byte[]> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(new byte[0]);
				}
				return;
			}
			
			service.GetChallengeMetadata(asyncPlayer.Token, challengeId, name, callback);
		}

		public void BindAccount(string accountId, Action<bool> callback) {
			if(!IsLoggedIn() || asyncPlayer == null) { 
				if(callback != null) {
					callback(false);
				}
				return;
			}
			
			// Binds this platform's Name and Token to the logged-in challenge player.
			service.Bind(asyncPlayer.Token, Name, Token, callback);
		}

		/// <summary>
		/// Leaderboard and achievement features are left entirely to each concrete platform.
		/// </summary>
		public abstract int GetMaxLeaderboards ();

		public abstract bool CanRetrieveLeaderboardMetadata ();

		public abstract void ShowLeaderboardUI ();

		public abstract void GetLeaderboard (string name, Action<Score[]> callback);

		public abstract void GetLeaderboard (string name, string[] friendIds, Action<Score[]> callback);

		public abstract void IncrementLeaderboard (string leaderboard, long value, Action<bool, string> callback);
		
		public abstract void UpdateLeaderboard (string leaderboard, long value, Action<bool> callback);
		
		public abstract bool CanRetrieveAchievementMetadata ();

		public abstract void ShowAchievementsUI ();

		public abstract void GetAchievements (Action<Achievement[]> callback);

		public abstract void GetAchievementDescriptions (Action<AchievementDescription[]> callback);

		public abstract void SetAchievementProgress (string achievementId, double progress, Action<bool> callback);

		public abstract void SetAchievementProgress (Achievement achievement, double progress, Action<bool> callback);
	}
}
