using System;

namespace Fusion.Social {
	/// <summary>
	/// What a social platform offers (combined with |).
	/// </summary>
	[Flags]
	public enum SocialFeatures {
		Login = 1,
		Invite = 2,
		Post = 4,
		Leaderboards = 8,
		Achievements = 16,
		Challenges = 32
	}
}
