/*
 * Serializable suspension and mass values copied onto each wheel collider.
 */
using UnityEngine;
using System;

[Serializable]
public class WheelSettings {
	public float mass = 15;
	
	public float suspensionDistance = 0.2f;
	public float suspensionSpring = 6789;
	public float suspensionDamper = 50;
}
