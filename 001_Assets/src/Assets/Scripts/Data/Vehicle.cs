/// <summary>
/// A vehicle. The Item fields come from its DBItem row, and the model, display order, CanBeBuyed
/// flag and six stats come from its DBVehicle row. The six stats are speed, acceleration, grip,
/// suspension, aerodynamic and nitro. The constructor takes the DBVehicle row first and the DBItem
/// row second, the reverse of Race and Skin. Every value has a setter, and the class keeps no link
/// back to either row.
/// </summary>
public class Vehicle : Item {

    #region attributes

    private bool canBeBuyed;
    private string model;
    private int order;
    private float speed;
    private float acceleration;
    private float grip;
    private float suspension;
    private float aerodynamic;
    private float nitro;

    #endregion

    #region constructors

    public Vehicle(DBVehicle dbVehicle, DBItem dbItem) : base(dbItem) {
        this.canBeBuyed = dbVehicle.CanBeBuyed;
        this.model = dbVehicle.Model;
        this.order = dbVehicle.Order;
        this.speed = dbVehicle.Speed;
        this.acceleration = dbVehicle.Acceleration;
        this.grip = dbVehicle.Grip;
        this.suspension = dbVehicle.Suspension;
        this.aerodynamic = dbVehicle.Aerodynamic;
        this.nitro = dbVehicle.Nitro;
    }

    #endregion

    #region mutators

    public bool CanBeBuyed {
        get { return this.canBeBuyed; }
        set { this.canBeBuyed = value; }
    }

    public string Model {
        get { return this.model; }
        set { this.model = value; }
    }

    public int Order {
        get { return this.order; }
        set { this.order = value; }
    }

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

    #endregion
}
