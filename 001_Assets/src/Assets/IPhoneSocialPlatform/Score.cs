/*
 * A plain data record for one leaderboard entry, which GameCenterPlatform.GetLeaderboard fills
 * from the loaded scores.
 */
using System;

namespace Fusion.Social {
	
	public class Score {
		
		public Score () {
		}

		public SocialUser User {
			get;
			set;
		}

		public DateTime Date {
			get;
			set;
		}

		public string Leaderboard {
			get;
			set;
		}

		public long Value {
			get;
			set;
		}

		public int Rank {
			get;
			set;
		}

		~Score () {
		}
	}
}
