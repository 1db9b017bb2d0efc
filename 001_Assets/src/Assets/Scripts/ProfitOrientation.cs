/*
 * On Awake, sets the local scale to (1, 1, -1) when reverse is set or the path is inverted.
 */
using UnityEngine;

public class ProfitOrientation : MonoBehaviour
{
    public bool reverse;
	private void Awake ()
	{
        if (reverse || PathFinder.Instance.IsInverted)
            transform.localScale = new Vector3(1, 1, -1);
    }
}
