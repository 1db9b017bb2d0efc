using System;
using System.Collections.Generic;
using System.Linq;

namespace Fusion.Social {
	/// <summary>
	/// Class responsible for providing easy access to the different SocialPlatform instances.
	/// </summary>
	public class SocialManager : Singleton<SocialManager> {
		/// <summary>
		/// Platforms in registration order; lookups and GetPlatforms return them in this order.
		/// </summary>
		private List<ISocialPlatform> platforms = new List<ISocialPlatform>();

		~SocialManager() {
			platforms.Clear();
		}

		/// <summary>
		/// Register the specified platform.
		/// </summary>
		/// <param name='platform'>
		/// Platform.
		/// </param>
		public void Register(ISocialPlatform platform) {
			// Registering a platform that is already present is ignored, so Init runs once per
			// instance.
			if(!platforms.Contains(platform)) {
				platforms.Add(platform);
				platform.Init();
			}
		}
		
		/// <summary>
		/// Gets the platform.
		/// </summary>
		/// <returns>
		/// The platform.
		/// </returns>
		/// <param name='name'>
		/// Name.
		/// </param>
		public ISocialPlatform GetPlatform(string name) {
			// Name match ignores case, and the first registered match wins. Returns null when
			// nothing matches, and throws if name is null.
			return (from s in platforms where s.Name.ToLower().Equals(name.ToLower()) select s).FirstOrDefault();
		}

		/// <summary>
		/// Gets the platforms.
		/// </summary>
		/// <returns>
		/// The platforms.
		/// </returns>
		/// <param name='loggedInOnly'>
		/// Whether only logged in platforms are returned.
		/// </param>
		public ISocialPlatform[] GetPlatforms(bool loggedInOnly = false) {
			// With loggedInOnly false, every platform is returned.
			return (from s in platforms where !loggedInOnly || s.IsLoggedIn() select s).ToArray();
		}
		
		/// <summary>
		/// Gets the platforms.
		/// </summary>
		/// <returns>
		/// The platforms.
		/// </returns>
		/// <param name='features'>
		/// Features that are supported.
		/// </param>
		public ISocialPlatform[] GetPlatforms(SocialFeatures features, bool loggedInOnly = false) {
			// Both the feature filter and the optional login filter must pass.
			return (from s in platforms where s.IsAvailable(features) && (!loggedInOnly || s.IsLoggedIn()) select s).ToArray();
		}
	}
}
