/// <summary>
/// An upgrade item for a vehicle. The Item fields come from DBItem, and six amounts come from
/// DBVehicleItem's Improvement columns. These are exposed under the stat names Speed, Acceleration,
/// Grip, Suspension, Aerodynamic and Nitro, so VehicleItem.Speed is a speed improvement, not a
/// speed. Vehicle is null after construction and is assigned later.
/// </summary>
public class VehicleItem : Item {

    #region attributes

    private float speed;
    private float acceleration;
    private float grip;
    private float suspension;
    private float aerodynamic;
    private float nitro;
    private Vehicle vehicle;

    #endregion

    #region constructors

    public VehicleItem(DBVehicleItem dbVehicleItem, DBItem dbItem) : base(dbItem) {
        this.speed = dbVehicleItem.SpeedImprovement;
        this.acceleration = dbVehicleItem.AccelerationImprovement;
        this.grip = dbVehicleItem.GripImprovement;
        this.suspension = dbVehicleItem.SuspensionImprovement;
        this.aerodynamic = dbVehicleItem.AerodynamicImprovement;
        this.nitro = dbVehicleItem.NitroImprovement;
        this.vehicle = null;
    }

    #endregion

    #region mutators

    public float Speed {
        get { return this.speed; }
        set { this.speed = value; }
    }

    public float Acceleration {
        get { return this.acceleration; }
        set { this.acceleration = value; }
    }

    public float Grip {
        get { return this.grip; }
        set { this.grip = value; }
    }

    public float Suspension {
        get { return this.suspension; }
        set { this.suspension = value; }
    }

    public float Aerodynamic {
        get { return this.aerodynamic; }
        set { this.aerodynamic = value; }
    }

    public float Nitro {
        get { return this.nitro; }
        set { this.nitro = value; }
    }

    public Vehicle Vehicle {
        get { return this.vehicle; }
        set { this.vehicle = value; }
    }

    #endregion
}
