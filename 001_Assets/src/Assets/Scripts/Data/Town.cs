/// <summary>
/// A town copied from a DBTown row: its id, its name, a Scene string and an Enabled flag. Each of
/// these can be changed after construction.
/// </summary>
public class Town {

    #region attributes

    private int id;
    private string name;
    private string scene;
    private bool enabled;

    #endregion

    #region constructors

    public Town(DBTown dbTown) {
        this.id = dbTown.Id;
        this.name = dbTown.Name;
        this.scene = dbTown.Scene;
        this.enabled = dbTown.Enabled;
    }

    #endregion

    #region mutators

    public int Id {
        get { return this.id; }
        set { this.id = value; }
    }

    public string Name {
        get { return this.name; }
        set { this.name = value; }
    }

    public string Scene {
        get { return this.scene; }
        set { this.scene = value; }
    }

    public bool Enabled {
        get { return this.enabled; }
        set { this.enabled = value; }
    }

    #endregion
}
