/*
 * Holds a place's id and scene name, either defaulted or copied from a DBPlace record. The owning
 * Town is never loaded here and starts out null.
 */
using UnityEngine;

public class Place {

    #region attributes

    private int id;
    private string scene;
    private Town town;

    #endregion

    #region constructors

    public Place() {
        id = 0;
        scene = string.Empty;
        town = null;
    }

    public Place(DBPlace dbPlace) {
        this.id = dbPlace.Id;
        this.scene = dbPlace.Scene;
        // The record gives no town, so callers must assign one through the Town property after
        // construction.
        this.town = null;
    }

    #endregion

    #region mutators

    public int Id {
        get { return this.id; }
        set { this.id = value; }
    }

    public string Scene {
        get { return this.scene; }
        set { this.scene = value; }
    }

    public Town Town {
        get { return this.town; }
        set { this.town = value; }
    }

    #endregion
}
