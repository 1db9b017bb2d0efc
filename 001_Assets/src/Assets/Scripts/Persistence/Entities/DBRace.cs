/*
 * Flattens a Race into a database row: lap and race records, duel and history rewards with
 * separate 2nd and 3rd place amounts, play counters, the route text, per-mode state integers and
 * difficulty. Related objects are reduced to ids, the place as PlaceId and the vehicle as
 * VehicleId, and the race type enum to its integer value.
 */
using System;
using RenreTo.Persistence;

[DBTable()]
public class DBRace
{
		[DBField(Primary = true)]
		private int id;
		/// <summary>
		/// Order is the only field here marked non-nullable.
		/// </summary>
		[DBField(Nullable = false)]
		private int order;
		[DBField()]
		private int laps;
		[DBField()]
		private float bestLapTime;
		[DBField]
		private float bestRaceTime;		
		[DBField()]
		private float duelReward;
		[DBField()]
		private float historyReward;
		/// <summary>
		/// History rewards come in three tiers: the base amount followed by separate 2nd and 3rd
		/// place amounts.
		/// </summary>
		[DBField()]
		private float historyReward2nd;
		[DBField()]
		private float historyReward3rd;
		[DBField()]
		private int raceCount;
		[DBField()]
		private int duelCount;
		[DBField()]
		private string route;
		[DBField]
		private int placeId;
		[DBField]
		private int type;
		/// <summary>
		/// Each game mode keeps its own state integer, copied one to one from the matching Race
		/// property.
		/// </summary>
		[DBField]
		private int simpleRaceModeState;
		[DBField]
		private int timeTrialModeState;
		[DBField]
		private int eliminationModeState;
		[DBField]
		private int challengeModeState;
		[DBField]
		private int vehicleId;
		[DBField]
		private float difficulty;
		/// <summary>
		/// No property exposes checksum and neither constructor assigns it.
		/// </summary>
		[DBField]
		[NonEncryptable]
		private string checksum;

		public DBRace()
		{
				// An empty row uses -1 for both id and placeId, unlike the zero defaults of the
				// counters, and starts difficulty at 1.0 rather than 0.
				id = -1;
				order = 0;
				laps = 0;
				bestLapTime = 0.0F;
				bestRaceTime = 0.0F;
				duelReward = 0F;
				historyReward = 0F;
				historyReward2nd = 0F;
				historyReward3rd = 0F;
				raceCount = 0;
				duelCount = 0;
				// Route starts as an empty string, not null.
				route = string.Empty;
				placeId = -1;
				type = 0;
				simpleRaceModeState = 0;
				timeTrialModeState = 0;
				eliminationModeState = 0;
				challengeModeState = 0;
				vehicleId = 0;
				difficulty = 1.0F;
		}

		public DBRace(Race race)
		{
				this.id = race.ID;
				this.order = race.Order;
				this.laps = race.Laps;
				this.bestLapTime = race.BestLapTime;
				this.bestRaceTime = race.BestRaceTime;
				this.duelReward = race.DuelReward;
				this.historyReward = race.HistoryReward;
				this.historyReward2nd = race.HistoryReward2ND;
				this.historyReward3rd = race.HistoryReward3RD;
				this.raceCount = race.RaceCount;
				this.duelCount = race.DuelCount;
				this.route = race.Route;
				
		// A race without a place stores -1, the same marker the default constructor uses, so -1
		// means no place on both paths.
		if (race.Place != null) {
			this.placeId = race.Place.Id;
		} else {
			this.placeId = -1;
		}
			
				// The enum is stored as its underlying integer; reading it back needs a cast to
				// the same enum type.
				this.type = (int)race.Type;
				this.simpleRaceModeState = race.SimpleRaceModeState;
				this.timeTrialModeState = race.TimeTrialModeState;
				this.eliminationModeState = race.EliminationModeState;
				this.challengeModeState = race.ChallengeModeState;
				// Unlike Place, Vehicle is read without a null check, so race.Vehicle must be set
				// before this constructor is called.
				this.vehicleId = race.Vehicle.ID;
				this.difficulty = race.Difficulty;
		}

		public int Id {
				get { return this.id;}
				set { this.id = value;}
		}

		public int Order {
				get { return this.order;}
				set { this.order = value;}
		}

		public int Laps {
				get { return this.laps;}
				set { this.laps = value;}
		}

		public float BestLapTime {
				get { return this.bestLapTime;}
				set { this.bestLapTime = value;}
		}

		public float BestRaceTime {
				get { return this.bestRaceTime;}
				set { this.bestRaceTime = value;}
		}

		public float DuelReward {
				get { return this.duelReward;}
				set { this.duelReward = value;}
		}

		public float HistoryReward {
				get { return this.historyReward;}
				set { this.historyReward = value;}
		}

		public float HistoryReward2ND {
				get { return this.historyReward2nd;}
				set { this.historyReward2nd = value;}
		}

		public float HistoryReward3RD {
				get { return this.historyReward3rd;}
				set { this.historyReward3rd = value;}
		}

		public int RaceCount {
				get { return this.raceCount;}
				set { this.raceCount = value;}
		}

		public int DuelCount {
				get { return this.duelCount;}
				set { this.duelCount = value;}
		}

		public string Route {
				get { return this.route;}
				set { this.route = value;}
		}

		public int PlaceId {
				get { return this.placeId;}
				set { this.placeId = value;}
		}

		public int Type {
				get { return this.type;}
				set { this.type = value;}
		}

		public int SimpleRaceModeState {
				get { return this.simpleRaceModeState;}
				set { this.simpleRaceModeState = value;}
		}

		public int TimeTrialModeState {
				get { return this.timeTrialModeState;}
				set { this.timeTrialModeState = value;}
		}

		public int EliminationModeState {
				get { return this.eliminationModeState;}
				set { this.eliminationModeState = value;}
		}

		public int ChallengeModeState {
				get { return this.challengeModeState;}
				set { this.challengeModeState = value;}
		}

		public int VehicleId {
				get { return this.vehicleId;}
				set { this.vehicleId = value;}
		}

		public float Difficulty {
				get { return this.difficulty;}
				set { this.difficulty = value;}
		}
}
