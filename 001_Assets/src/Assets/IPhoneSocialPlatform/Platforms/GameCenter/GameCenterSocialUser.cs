/*
 * A social user that can keep the IUserProfile it was built from. GetProfilePicture answers at
 * once with that profile's image. When no profile is stored, as after the parameterless
 * constructor, the callback is not called.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Fusion.Social {
	public class GameCenterSocialUser : SocialUser {
		
		private Action<Texture2D> getProfilePictureCallback;
		private IUserProfile userProfile;
		
		public GameCenterSocialUser () : base() {
		}
		
		public GameCenterSocialUser ( IUserProfile userProfile ) : base() {
			this.userProfile = userProfile;
		}
		
		public override void GetProfilePicture( Action<Texture2D> getProfilePictureCallback ) {
			this.getProfilePictureCallback = getProfilePictureCallback;
			if(this.getProfilePictureCallback != null && this.userProfile != null) {
				this.getProfilePictureCallback(this.userProfile.image);
			}
		}
	}
}
