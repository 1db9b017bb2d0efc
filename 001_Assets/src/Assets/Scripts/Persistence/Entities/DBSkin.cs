/*
 * Stores one vehicle skin as a row: its id, its data string and the id of the vehicle it belongs
 * to.
 */
using RenreTo.Persistence;

[DBTable()]
public class DBSkin
{
		[DBField(Primary = true)]
		private int id;
		[DBField()]
		private int vehicleId;
		[DBField()]
		private string data;
		[DBField]
		[NonEncryptable]
		private string checksum;

		public DBSkin()
		{
				id = 0;
				data = string.Empty;
				vehicleId = 0;
		}

		public DBSkin(Skin skin)
		{
				id = skin.ID;
				data = skin.Data;
				// skin.Vehicle must be non-null; only the vehicle's id is kept.
				vehicleId = skin.Vehicle.ID;
		}

		public int Id {
				get { return this.id;}
				set { this.id = value;}
		}

		public string Data {
				get { return this.data;}
				set { this.data = value;}
		}

		public int VehicleID {
				get { return this.vehicleId;}
				set { this.vehicleId = value;}
		}
}
