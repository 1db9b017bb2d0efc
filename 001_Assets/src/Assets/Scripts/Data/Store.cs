/// <summary>
/// An in-app store product (the model of DBStore).
/// </summary>
public class Store {

    #region attributes

    private int id;
    private bool isConsumable;
    private string productID;
    private float money;

    #endregion

    #region mutators

    /// <summary>
    /// Every property reads and writes its field with no validation, so a null ProductID or a
    /// negative Money is stored as given, and an unset ID stays 0.
    /// </summary>
    public int ID {
        get { return this.id; }
        set { this.id = value; }
    }

    public bool IsConsumable {
        get { return this.isConsumable; }
        set { this.isConsumable = value; }
    }

    public string ProductID {
        get { return this.productID; }
        set { this.productID = value; }
    }

    public float Money {
        get { return this.money; }
        set { this.money = value; }
    }

    #endregion
}
