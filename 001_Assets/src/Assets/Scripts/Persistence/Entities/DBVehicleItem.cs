/*
 * Stores an upgrade item for one vehicle: six stat improvements and the vehicle's id. Every column
 * except the checksum is non-nullable, and all properties are read-only.
 */
using System;
using RenreTo.Persistence;

[DBTable()]
public class DBVehicleItem
{
	[DBField(Primary = true)]
	private int id;
	[DBField(Nullable = false)]
	private float speedImprovement;
	[DBField(Nullable = false)]
	private float accelerationImprovement;
	[DBField(Nullable = false)]
	private float gripImprovement;	
	[DBField(Nullable = false)]
	private float suspensionImprovement;
	[DBField(Nullable = false)]
	private float aerodynamicImprovement;
	[DBField(Nullable = false)]
	private float nitroImprovement;
	[DBField(Nullable = false)]
	private int vehicleId;
	[DBField]
	[NonEncryptable]
	private string checksum;
	
	/// <summary>
	/// Defaults are zero for every improvement and for vehicleId.
	/// </summary>
	public DBVehicleItem()
	{
		id = 0;
		speedImprovement = 0;
		accelerationImprovement = 0;
		gripImprovement = 0;
		suspensionImprovement = 0;
		aerodynamicImprovement = 0;
		nitroImprovement = 0;
		vehicleId = 0;
	}
	
	public DBVehicleItem(VehicleItem vehicleItem)
	{
		this.id = vehicleItem.ID;
		// VehicleItem's Speed, Acceleration, Grip, Suspension, Aerodynamic and Nitro land in the
		// matching Improvement columns, so these are the values carried by the item itself.
		this.speedImprovement = vehicleItem.Speed;
		this.accelerationImprovement = vehicleItem.Acceleration;
		this.gripImprovement = vehicleItem.Grip;
		this.suspensionImprovement = vehicleItem.Suspension;
		this.aerodynamicImprovement = vehicleItem.Aerodynamic;
		this.nitroImprovement = vehicleItem.Nitro;
		// vehicleItem.Vehicle must be non-null; only its ID is stored.
		this.vehicleId = vehicleItem.Vehicle.ID;
	}
	
	public int Id
	{
		get { return this.id; }
	}
	
	public float SpeedImprovement
	{
		get { return this.speedImprovement; }
	}
	
	public float AccelerationImprovement
	{
		get { return this.accelerationImprovement; }
	}
	
	public float GripImprovement
	{
		get { return this.gripImprovement; }
	}
	
	public float SuspensionImprovement
	{
		get { return this.suspensionImprovement; }
	}
	
	public float AerodynamicImprovement
	{
		get { return this.aerodynamicImprovement; }
	}
	
	public float NitroImprovement
	{
		get { return this.nitroImprovement; }
	}
	
	public int VehicleId
	{
		get { return this.vehicleId; }
	}
}
