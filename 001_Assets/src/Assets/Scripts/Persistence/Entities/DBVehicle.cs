/*
 * Mirrors a Vehicle as a database row: whether it can be bought, its model, its sort order and six
 * performance stats. Only CanBeBuyed has a setter; every other value is fixed once the object is
 * constructed.
 */
using System;
using RenreTo.Persistence;

[DBTable()]
public class DBVehicle
{
		[DBField(Primary = true)]
		private int id;
		[DBField]
		private bool canBeBuyed;
		[DBField]
		private string model;
		/// <summary>
		/// Order and the six stats are marked non-nullable, while canBeBuyed and model are not.
		/// </summary>
		[DBField(Nullable = false)]
		private int order;
		[DBField(Nullable = false)]
		private float speed;
		[DBField(Nullable = false)]
		private float acceleration;
		[DBField(Nullable = false)]
		private float grip;	
		[DBField(Nullable = false)]
		private float suspension;
		[DBField(Nullable = false)]
		private float aerodynamic;
		[DBField(Nullable = false)]
		private float nitro;	
		[DBField]
		[NonEncryptable]
		private string checksum;

		/// <summary>
		/// An empty vehicle has a null model, canBeBuyed false and zero for every number.
		/// </summary>
		public DBVehicle()
		{
				id = 0;
				canBeBuyed = false;
				model = null;
				order = 0;
				speed = 0;
				acceleration = 0;
				grip = 0;
				suspension = 0;
				aerodynamic = 0;
				nitro = 0;
		}

		public DBVehicle(Vehicle vehicle)
		{
				// Copies field for field with nothing derived or checked, so the vehicle argument
				// must not be null.
				this.id = vehicle.ID;
				this.canBeBuyed = vehicle.CanBeBuyed;
				this.model = vehicle.Model;
				this.order = vehicle.Order;
				this.speed = vehicle.Speed;
				this.acceleration = vehicle.Acceleration;
				this.grip = vehicle.Grip;
				this.suspension = vehicle.Suspension;
				this.aerodynamic = vehicle.Aerodynamic;
				this.nitro = vehicle.Nitro;
		}

		public int Id {
				get{ return this.id;}
		}

		public bool CanBeBuyed {
				get { return this.canBeBuyed; }
				set { this.canBeBuyed = value; }
		}

		public string Model {
				get { return this.model; }
		}

		public int Order {
				get { return this.order; }
		}

		public float Speed {
				get { return this.speed; }
		}

		public float Acceleration {
				get { return this.acceleration; }
		}

		public float Grip {
				get { return this.grip; }
		}

		public float Suspension {
				get { return this.suspension; }
		}

		public float Aerodynamic {
				get { return this.aerodynamic; }
		}

		public float Nitro {
				get { return this.nitro; }
		}
}
