using UnityEngine;

/// <summary>
/// Reflection of the surroundings shown by the vehicles' reflective materials (materialList).
/// </summary>
public class DynamicReflection2 : MonoBehaviour
{
	public Material[] materialList = new Material[0];
}
