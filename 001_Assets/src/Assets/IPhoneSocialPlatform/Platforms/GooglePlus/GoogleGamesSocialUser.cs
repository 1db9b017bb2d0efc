/*
 * A social user whose picture comes from a stored URL, which GoogleGamesPlatform sets when it
 * parses profile replies. GetProfilePicture loads the URL through TextureLoader and passes the
 * texture to the callback. With an empty URL the callback is not called.
 */
using System;
using UnityEngine;

namespace Fusion.Social {
	
	public class GoogleGamesSocialUser : SocialUser {
		
		public string profilePictureURL;
		
		private Action<Texture2D> getProfilePictureCallback;

		
		public GoogleGamesSocialUser () : base() {
		}
		
		public override void GetProfilePicture( Action<Texture2D> getProfilePictureCallback ) {
			this.getProfilePictureCallback = getProfilePictureCallback;
			if(!string.IsNullOrEmpty(profilePictureURL)) {
				TextureLoader.Load(profilePictureURL, delegate(string urlString, Texture2D urlTexture) {
					if(this.getProfilePictureCallback != null) {
						this.getProfilePictureCallback(urlTexture);
					}
				});
			}
		}
	}
}
