/*
 * Holds a quest's id, icon, type, time, speed, reward, experience, state, path and town, either
 * defaulted or copied from a DBQuest record. The class is marked serializable, and Unity
 * serializes only the fields tagged SerializeField; it skips the untagged private ones. The town
 * is never taken from the record and starts out null.
 */
using UnityEngine;

[System.Serializable]
public class Quest {
    
    #region attributes

    private int            id;
    private string         icon;
    private int            type;
    /// <summary>
    /// Only these five fields carry SerializeField, so only they appear in the inspector and
    /// survive Unity serialization.
    /// </summary>
    [SerializeField]private int time;
    [SerializeField]private int speed;
    [SerializeField]private float reward;
    [SerializeField]private int xp;
    [SerializeField]private int state;
    private string         path;
    private Town           town;

    #endregion

    #region constructors

    public Quest() {
        id     = 0;
        // Unlike the other data classes, the defaults leave icon and path null rather than empty
        // strings.
        icon   = null;
        type   = 0;
        time   = 0;
        speed  = 0;
        reward = 0;
        xp     = 0;
        state  = 0;
        path   = null; 
        town = null;
    }
    public Quest(DBQuest quest) {
        id     = quest.Id;
        icon   = quest.Icon;
        type   = quest.Type;
        time   = quest.Time;
        speed  = quest.Speed;
        reward = quest.Reward;
        xp     = quest.Xp;
        state  = quest.State;
        path   = quest.Path;
        // The record gives no town, so callers set it later through the Town property.
        town = null;
    }

    #endregion

    #region mutators

    public int Id {
        get { return id; }
        set { id = value; }
    }

    public string Icon {
        get { return icon; }
        set { icon = value; }
    }

    public int Type {
        get { return type; }
        set { type = value; }
    }

    public int Time {
        get { return time; }
        set { time = value; }
    }

    public int Speed {
        get { return speed; }
        set { speed = value; }
    }

    public float Reward {
        get { return reward; }
        set { reward = value; }
    }

    public int Xp {
        get { return xp; }
        set { xp = value; }
    }

    public int State {
        get { return state; }
        set { state = value; }
    }

    public string Path {
        get { return path; }
        set { path = value; }
    }

    public Town Town {
        get { return town; }
        set { town = value; }
    }

    #endregion
}
