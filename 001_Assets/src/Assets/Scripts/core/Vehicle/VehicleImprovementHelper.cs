/*
 * Computes a vehicle's handling figures from two sets of stats. The base stats are the vehicle's
 * own values plus every item applied to it for the stored player; the improved stats are the sum
 * of a separately given item list. The derived properties scale between MIN and MAX constants by
 * base plus improved, so with nothing passed they reflect only the fitted state.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleImprovementHelper {
	
	private float speed;
	
	private float grip;
	
	private float suspension;
	
	private float acceleration;
	
	private float aerodynamic;
	
	private float nitro;
	
	private float improvedSpeed;
	
	private float improvedGrip;
	
	private float improvedSuspension;
	
	private float improvedAcceleration;
	
	private float improvedAerodynamic;
	
	private float improvedNitro;

	/// <summary>
	/// Only player.Vehicle is used; the applied items are looked up for siDAO.GetPlayer().
	/// </summary>
	public VehicleImprovementHelper (Player player) : this(player.Vehicle) {

	}
		
	/// <summary>
	/// With an empty list, every improved value stays 0.
	/// </summary>
	public VehicleImprovementHelper(Vehicle vehicle) : this(vehicle, new List<VehicleItem>()) {

	}
	
	public VehicleImprovementHelper (Vehicle vehicle, List<VehicleItem> items)
	{
		// With a null vehicle, all fields keep their default of 0, so each derived property
		// returns its MIN constant.
		if (vehicle != null) {
			this.improvedGrip = 0f;
			this.improvedSpeed = 0f;
			this.improvedSuspension = 0f;
			this.improvedAerodynamic = 0f;
			this.improvedAcceleration = 0f;
			this.improvedNitro = 0f;

			PlayerDAO pDAO = new PlayerDAO();
			SystemInfoDAO	siDAO	=	new	SystemInfoDAO();
			List<VehicleItem> appliedItems = pDAO.GetAppliedVehicleItems (siDAO.GetPlayer(), vehicle);

			this.grip = vehicle.Grip;
			this.speed = vehicle.Speed;
			this.suspension = vehicle.Suspension;
			this.aerodynamic = vehicle.Aerodynamic;
			this.acceleration = vehicle.Acceleration;
			this.nitro = vehicle.Nitro;

			foreach (VehicleItem item in appliedItems) {
				this.grip += item.Grip;
				this.speed += item.Speed;
				this.suspension += item.Suspension;
				this.aerodynamic += item.Aerodynamic;
				this.acceleration += item.Acceleration;
				this.nitro += item.Nitro;
			}
			
			// Base stats are kept within 0..1 after the applied items are added, e.g. 0.8 + 0.3
			// becomes 1; nitro is left unclamped.
			this.grip = Mathf.Clamp01 (grip);
			this.speed = Mathf.Clamp01 (speed);
			this.suspension = Mathf.Clamp01 (suspension);
			this.aerodynamic = Mathf.Clamp01 (aerodynamic);
			this.acceleration = Mathf.Clamp01 (acceleration);

			foreach (VehicleItem item in items) {
				this.improvedGrip += item.Grip;
				this.improvedSpeed += item.Speed;
				this.improvedSuspension += item.Suspension;
				this.improvedAerodynamic += item.Aerodynamic;
				this.improvedAcceleration += item.Acceleration;
				this.improvedNitro += item.Nitro;
			}
			
			// Each improved sum is clamped on its own, so base plus improved can reach 2.
			this.improvedGrip = Mathf.Clamp01 (this.improvedGrip);
			this.improvedSpeed = Mathf.Clamp01 (this.improvedSpeed);
			this.improvedSuspension = Mathf.Clamp01 (this.improvedSuspension);
			this.improvedAerodynamic = Mathf.Clamp01 (this.improvedAerodynamic);
			this.improvedAcceleration = Mathf.Clamp01 (this.improvedAcceleration);
		}
	}

	public float Acceleration {
		get {
			return acceleration;
		}
	}

	public float Grip {
		get {
			return grip;
		}
	}

	public float Suspension {
		get {
			return suspension;
		}
	}

	public float Aerodynamic {
		get {
			return aerodynamic;
		}
	}

	public float Speed {
		get {
			return speed;
		}
	}

	public float Nitro {
		get {
			return nitro;
		}
	}

	public float ImprovedAcceleration {
		get {
			return improvedAcceleration;
		}
	}

	public float ImprovedGrip {
		get {
			return improvedGrip;
		}
	}

	public float ImprovedSuspension {
		get {
			return improvedSuspension;
		}
	}

	public float ImprovedAerodynamic {
		get {
			return improvedAerodynamic;
		}
	}

	public float ImprovedSpeed {
		get {
			return improvedSpeed;
		}
	}

	public float ImprovedNitro {
		get {
			return improvedNitro;
		}
	}

	public float BreakingTime {
		get {
			// Linear in grip + improvedGrip, e.g. 0.6 + 0.2 gives MIN + 0.8 × (MAX − MIN). A sum
			// above 1 goes past MAX, and the other factors below work the same way.
			return Constants.MIN_BREAKING_TIME + (Constants.MAX_BREAKING_TIME - Constants.MIN_BREAKING_TIME) * (grip + improvedGrip);
		}
	}
	public float Maneuverability {
		get {
			return Constants.MIN_MANEUVERABILITY + (Constants.MAX_MANEUVERABILITY - Constants.MIN_MANEUVERABILITY) * (aerodynamic + improvedAerodynamic);
		}
	}

	public float MaxSteerAngle {
		get {
			return Constants.MIN_STEER_ANGLE + (Constants.MAX_STEER_ANGLE - Constants.MIN_STEER_ANGLE) * (suspension + improvedSuspension);
		} 
	}

	public float SpeedFactor {
		get {
			return Constants.MIN_SPEED_FACTOR + (Constants.MAX_SPEED_FACTOR - Constants.MIN_SPEED_FACTOR) * (speed + improvedSpeed);
		}
	}

	public float TimeFactor {
		get {
			return Constants.MIN_TIME_FACTOR + (Constants.MAX_TIME_FACTOR - Constants.MIN_TIME_FACTOR) * (acceleration + improvedAcceleration);
		}
	}

	public float TopSpeed {
		get { 
			// Scales SpeedFactor linearly, so it inherits SpeedFactor's range.
			return 55.5555557f * SpeedFactor; 
		}
	}

	public float AccTime {
		get { 
			// Equals 10.8 times TimeFactor.
			return 3.6f * TimeFactor * 3f; 
		}
	}

	public void Log(){
	}
	
}
