using UnityEngine;

/// <summary>
/// Same restore rules as the base; the restore hook does nothing here.
/// </summary>
public class RusherVehicleRestorePositionAI : RusherVehicleRestorePosition
{
    public RusherVehicleRestorePositionAI()
        : base()
    {
    }


    /**
     * Invoked when the RusherAI's position has been restored
     **/
    protected override void OnPositionRestored()
    {
        
    }
}
