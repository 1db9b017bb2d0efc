/*
 * Maps a Player onto one database row through DBField-marked private fields, with name unique and
 * id marked Primary and Autoincremental. The copy constructor flattens the vehicle reference into
 * a plain id.
 */
using System;
using RenreTo.Persistence;

[DBTable()]
public class DBPlayer
{
		[DBField(Primary = true, Autoincremental = true)]
		private int id;
		[DBField(Unique = true)]
		private string name;
		[DBField(Nullable = false)]
		private string mail;
		[DBField(Nullable = false)]
		private int age;		
		[DBField(Nullable = false)]
		private float money;		
		[DBField()]
		private int xp = 0;	
		[DBField(Nullable = false)]
		private int vehicleId;		
		/// <summary>
		/// No property exposes checksum and neither constructor sets it; it is the only field in
		/// this class flagged NonEncryptable.
		/// </summary>
		[DBField]
		[NonEncryptable]
		private string checksum;

		public DBPlayer()
		{
				id = 0;
				mail = string.Empty;
				name = string.Empty;
				age = 0;
				money = 0.0F;
				xp = 0;
				vehicleId = 0;
		}

		public DBPlayer(Player player)
		{
				this.id = player.Id;
				this.mail = player.Mail;
				this.name = player.Name;
				this.age = player.Age;
				this.money = player.Money;
				this.xp = player.Xp;		
				// A player without a vehicle is stored with vehicleId 0, the same value the
				// default constructor uses.
				this.vehicleId = player.Vehicle == null ? 0 : player.Vehicle.ID;
		}

		public int Id {
				get { return this.id; }
		}

		public string Mail {
				get { return this.mail; }
		}

		public string Name {
				get { return this.name; }
		}

		public int Age {
				get { return this.age; }
				set { this.age = value; }
		}

		public float Money {
				get { return this.money; }
				set { this.money = value; }
		}

		public int Xp {
				get { return this.xp; }
				set { this.xp = value; }
		}

		public int VehicleId {
				get { return this.vehicleId; }
				set { this.vehicleId = value; }
		}					
}
