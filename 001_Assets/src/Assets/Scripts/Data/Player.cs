/*
 * Holds a player's id, mail, name, age, money and experience, either defaulted or copied field by
 * field from a DBPlayer record. Both constructors leave the vehicle null, so code that reads
 * Vehicle must set it first or handle null.
 */
using UnityEngine;

public class Player {

    #region attributes

    private int id; 
    private string mail;
    private string name;
    private int age;
    private float money;
    private int xp;
    private Vehicle vehicle;

    #endregion

    #region constructors

    /// <summary>
    /// The defaults give id 0, empty strings rather than null for mail and name, and zero age,
    /// money and xp.
    /// </summary>
    public Player() {
        id = 0;
        mail = string.Empty;
        name = string.Empty;
        age = 0;
        money = 0f;
        xp = 0;
        vehicle = null;
    }

    public Player(DBPlayer dBPlayer) {
        this.id = dBPlayer.Id;
        this.mail = dBPlayer.Mail;
        this.name = dBPlayer.Name;
        this.age = dBPlayer.Age;
        this.money = dBPlayer.Money;
        this.xp = dBPlayer.Xp;
        // The record gives no vehicle, so callers assign one through the Vehicle property after
        // loading.
        this.vehicle = null;
    }

    #endregion

    #region mutators

    public int Id {
        get { return this.id; }
        set { this.id = value; }
    }

    public string Mail {
        get { return this.mail; }
        set { this.mail = value; }
    }

    public string Name {
        get { return this.name; }
        set { this.name = value; }
    }

    public int Age {
        get { return this.age; }
        set { this.age = value; }
    }

    public float Money {
        get { return this.money; }
        set { this.money = value; }
    }

    public int Xp {
        get { return this.xp; }
        set { this.xp = value; }
    }

    public Vehicle Vehicle {
        get { return this.vehicle; }
        set { this.vehicle = value; }
    }

    #endregion
}
