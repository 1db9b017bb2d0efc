using System;
using UnityEngine;

namespace Fusion.Social {
	/// <summary>
	/// Represents a user from any social platform.
	/// We're using a base class instead of an interface because in the future
	/// we can store more complex data.
	/// </summary>
	public class SocialUser {
		public SocialUser() {
		}
		
		public SocialUser(string id, string platformName) {
			Id = id;
			PlatformName = platformName;
		}
		
		~SocialUser() {
			
		}
		
		public string Id { get; set; }
		
		public string UserName { get; set; }
		
		public string FirstName { get; set; }
		
		public string LastName { get; set; }
		
		public string EMail { get; set; }
		
		public string PlatformName { get; set; }
		
		private string[] Bindings;
		
		public virtual void GetProfilePicture(Action<Texture2D> getProfilePictureCallback) {
			if(getProfilePictureCallback != null) {
				getProfilePictureCallback (null);
			}
		}
		
		/// <summary>
		/// Returns first and last name joined by a space when both are set, only the first name
		/// when the last is empty, and otherwise UserName, which may be null.
		/// </summary>
		public string GetName()
		{
			if (!string.IsNullOrEmpty (this.FirstName)) {
				return this.FirstName + ((!string.IsNullOrEmpty (this.LastName)) ? " " + this.LastName : string.Empty);
			} else {
				return this.UserName;
			}
		}
		
		/// <summary>
		/// Equality compares Id only. PlatformName is ignored, and two users whose Id is null are
		/// equal.
		/// </summary>
		public override bool Equals (object obj)
		{
			SocialUser user = obj as SocialUser;
			
			if (user == null) {
				return false;	
			}
			
			return Id == user.Id;
		}
	}
}
