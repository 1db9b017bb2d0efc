/*
 * Describes a race. The Item fields come from the DBItem row and the race settings from the DBRace
 * row: laps, best times, rewards, counts, route, type, per-mode states and difficulty. A Vehicle
 * may also be given. The static All caches the whole list from RaceDAO; it is loaded on the first
 * read, or replaced by LoadAllAsync through UnityThreading. Place starts null and is filled later
 * through its setter.
 */
using System.Collections.Generic;
using Fusion.Concurrency;

public class Race : Item {

    // Order matches the mode names that Loading indexes with (int)race.Type.
    public enum RaceType {
        SimpleIntro,
        Simple,
        Elimination,
        TimeTrial,
        Challenge
    }

    #region attributes

    /// <summary>
    /// Shared cache behind All; null until the first All read or until a LoadAllAsync run finishes.
    /// </summary>
    private static List<Race> all;

    private int order;
    private int laps;
    private float bestLapTime;
    private float bestRaceTime;
    private float duelReward;
    private float historyReward;
    private float historyReward2nd;
    private float historyReward3rd;
    private int raceCount;
    private int duelCount;
    private string route;
    private Place place;
    private RaceType type;
    /// <summary>
    /// The per-mode states are copied unchanged from DBRace; nothing here limits their values.
    /// </summary>
    private int simpleRaceModeState;
    private int timeTrialModeState;
    private int eliminationModeState;
    private int challengeModeState;
    private Vehicle vehicle;
    private float difficulty;

    #endregion

    #region constructors

    /// <summary>
    /// Without a vehicle argument, Vehicle stays null.
    /// </summary>
    public Race(DBItem dbItem, DBRace dbRace) : this(dbItem, dbRace, null) { }

    public Race(DBItem dbItem, DBRace dbRace, Vehicle vehicle) : base(dbItem) {
        this.order = dbRace.Order;
        this.laps = dbRace.Laps;
        this.bestLapTime = dbRace.BestLapTime;
        this.bestRaceTime = dbRace.BestRaceTime;
        this.duelReward = dbRace.DuelReward;
        this.historyReward = dbRace.HistoryReward;
        this.historyReward2nd = dbRace.HistoryReward2ND;
        this.historyReward3rd = dbRace.HistoryReward3RD;
        this.raceCount = dbRace.RaceCount;
        this.duelCount = dbRace.DuelCount;
        this.route = dbRace.Route;
        // The constructor never fills Place; the caller sets it through Place.
        this.place = null;
        // The int is cast without a check: 0 becomes SimpleIntro and 3 becomes TimeTrial. A value
        // outside 0..4 is kept as an unnamed RaceType value.
        this.type = (RaceType) dbRace.Type;
        this.simpleRaceModeState = dbRace.SimpleRaceModeState;
        this.timeTrialModeState = dbRace.TimeTrialModeState;
        this.eliminationModeState = dbRace.EliminationModeState;
        this.challengeModeState = dbRace.ChallengeModeState;
        this.vehicle = vehicle;
        this.difficulty = dbRace.Difficulty;
    }

    #endregion

    #region static

    /// <summary>
    /// Every race with a route, ordered, with its place and town (RaceDAO.GetRaces), as last loaded (loaded now if not yet).
    /// </summary>
    public static List<Race> All {
        // The ?? loads only when the cache is null. Later reads return the same list until
        // LoadAllAsync replaces it.
        get { return all ?? (all = new RaceDAO().GetRaces()); }
    }

    /// <summary>
    /// Reloads All from the database on a worker thread.
    /// </summary>
    public static void LoadAllAsync() {
        // The field is replaced only when the load finishes, so until then All returns the old
        // list. If All is read first while the cache is still null, the getter loads the list on
        // the calling thread.
        UnityThreading.Schedule(() => all = new RaceDAO().GetRaces());
    }

    #endregion

    #region mutators

    public int Order {
        get { return this.order; }
        set { this.order = value; }
    }

    public int Laps {
        get { return this.laps; }
        set { this.laps = value; }
    }

    public float BestLapTime {
        get { return this.bestLapTime; }
        set { this.bestLapTime = value; }
    }

    public float BestRaceTime {
        get { return this.bestRaceTime; }
        set { this.bestRaceTime = value; }
    }

    public float DuelReward {
        get { return this.duelReward; }
        set { this.duelReward = value; }
    }

    public float HistoryReward {
        get { return this.historyReward; }
        set { this.historyReward = value; }
    }

    public float HistoryReward2ND {
        get { return this.historyReward2nd; }
        set { this.historyReward2nd = value; }
    }

    public float HistoryReward3RD {
        get { return this.historyReward3rd; }
        set { this.historyReward3rd = value; }
    }

    public int RaceCount {
        get { return this.raceCount; }
        set { this.raceCount = value; }
    }

    public int DuelCount {
        get { return this.duelCount; }
        set { this.duelCount = value; }
    }

    public string Route {
        get { return this.route; }
        set { this.route = value; }
    }

    public Place Place {
        get { return this.place; }
        set { this.place = value; }
    }

    public RaceType Type {
        get { return this.type; }
        set { this.type = value; }
    }

    public int SimpleRaceModeState {
        get { return this.simpleRaceModeState; }
        set { this.simpleRaceModeState = value; }
    }

    public int TimeTrialModeState {
        get { return this.timeTrialModeState; }
        set { this.timeTrialModeState = value; }
    }

    public int EliminationModeState {
        get { return this.eliminationModeState; }
        set { this.eliminationModeState = value; }
    }

    public int ChallengeModeState {
        get { return this.challengeModeState; }
        set { this.challengeModeState = value; }
    }

    public Vehicle Vehicle {
        get { return this.vehicle; }
        set { this.vehicle = value; }
    }

    public float Difficulty {
        get { return this.difficulty; }
        set { this.difficulty = value; }
    }

    #endregion
}
