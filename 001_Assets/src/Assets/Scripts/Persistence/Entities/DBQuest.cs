/*
 * Holds one quest as a database row: the quest's icon, path, numeric settings, reward and state,
 * plus the id of its town in place of the Town object.
 */
using System;
using RenreTo.Persistence;

[DBTable()]
public class DBQuest
{
		[DBField(Primary = true)]
		private int id;
		[DBField()]
		private string icon;
		/// <summary>
		/// Type and state are kept as bare integers copied straight from Quest, with no conversion
		/// here.
		/// </summary>
		[DBField]
		private int type;
		[DBField]
		private int time;	
		[DBField]
		private int speed;
		[DBField]
		private float reward;
		[DBField()]
		private int xp;		
		[DBField]
		private int state;
		[DBField]
		private string path;
		[DBField]
		private int townId;		
		[DBField]
		[NonEncryptable]
		private string checksum;

		/// <summary>
		/// Defaults leave icon and path null and every number, townId included, at zero.
		/// </summary>
		public DBQuest()
		{
				id = 0;
				icon = null;
				type = 0;
				time = 0;
				speed = 0;
				reward = 0.0F;
				xp = 0;
				state = 0;
				path = null;
				townId = 0;
		}

		public DBQuest(Quest quest)
		{
				this.id = quest.Id;
				this.icon = quest.Icon;
				this.type = quest.Type;
				this.time = quest.Time;
				this.speed = quest.Speed;
				this.reward = quest.Reward;
				this.xp = quest.Xp;
				this.state = quest.State;
				this.path = quest.Path;
				// quest.Town must be non-null here or this line throws a NullReferenceException.
				this.townId = quest.Town.Id;
		}

		public int Id {
				get { return this.id;}
				set { this.id = value;}
		}

		public string Icon {
				get { return this.icon;}
				set { this.icon = value;}
		}

		public int Type {
				get { return this.type;}
				set { this.type = value;}
		}

		public int Time {
				get { return this.time;}
				set { this.time = value;}
		}

		public int Speed {
				get { return this.speed;}
				set { this.speed = value;}
		}

		public float Reward {
				get { return this.reward;}
				set { this.reward = value;}
		}

		public int Xp {
				get { return this.xp;}
				set { this.xp = value;}
		}
		public int State {
				get { return this.state;}
				set { this.state = value;}
		}

		public string Path {
				get { return this.path;}
				set { this.path = value;}
		}

		public int TownId {
				get { return this.townId;}
				set { this.townId = value;}
		}
}
