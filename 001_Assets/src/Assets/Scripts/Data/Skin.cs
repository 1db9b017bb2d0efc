/// <summary>
/// A purchasable Item that also stores a data string and an optional Vehicle link; the database
/// constructor copies the data from its DBSkin and leaves the vehicle unset.
/// </summary>
public class Skin : Item {

    #region attributes

    private Vehicle vehicle;
    private string data;

    #endregion

    #region constructors

    public Skin() {
        vehicle = null;
        data = string.Empty;
    }

    public Skin(DBItem dbItem, DBSkin dbSkin) : base(dbItem) {
        this.data = dbSkin.Data;
        this.vehicle = null;
    }

    #endregion

    #region mutators

    public Vehicle Vehicle {
        get { return this.vehicle; }
        set { this.vehicle = value; }
    }

    public string Data {
        get { return this.data; }
        set { this.data = value; }
    }

    #endregion
}
