/*
 * Reads and writes race rows in the RUSHER_DB database and builds Race objects from several
 * tables: the race row, an item row that shares the race's id, the place row, and in some methods
 * the town, category and vehicle. Each method that queries connects, looks rows up with condition
 * strings built by concatenation, and disconnects before every return, so no connection outlives a
 * call. The lookups differ in how much they attach and in how a missing place or town is handled:
 * some return null and others skip the race. The counter methods read a row, change one field and
 * write the whole row back.
 */
using System.Collections.Generic;
using RenreTo.Persistence;
public class RaceDAO
{
    /// <summary>
    /// Shared by every method of this instance; each method connects and disconnects it on its own.
    /// </summary>
    private DBManager db;
    public RaceDAO()
    {
        this.db = new DBManager(Singleton<Updater>.Instance, false);
    }
    /// <summary>
    /// Doubles each double quote so a name can sit inside the double-quoted literal that the
    /// name-based queries build, for example a"b becomes a""b. Null stays null.
    /// </summary>
    private static string Quote(string value)
    {
        return value == null ? null : value.Replace("\"", "\"\"");
    }
    /// <summary>
    /// Returns null when either the race row or its place row is missing. Otherwise the Race gets
    /// its item row, its vehicle and its place, but no town.
    /// </summary>
    public Race GetRace(int raceId)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("id = " + raceId);
        if (dBRace == null)
        {
            this.db.Disconnect();
            return null;
        }
        // The item row is found by the race id because Persist gives the item and the race the
        // same id.
        DBItem eDB = this.db.FindOne<DBItem>("id = " + raceId);
        DBPlace dBPlace = this.db.FindOne<DBPlace>("id = " + dBRace.PlaceId);
        if (dBPlace == null)
        {
            this.db.Disconnect();
            return null;
        }
        // The vehicle is loaded through a separate VehicleDAO while this connection is still open.
        VehicleDAO vehicleDAO = new VehicleDAO();
        Vehicle vehicle = vehicleDAO.GetVehicle(dBRace.VehicleId);
        Race result = new Race(eDB, dBRace, vehicle)
        {
            Place = new Place(dBPlace)
        };
        this.db.Disconnect();
        return result;
    }
    /// <summary>
    /// Returns only races whose route is not empty, ordered by their order column. The column name
    /// is quoted because ORDER is an SQL keyword.
    /// </summary>
    public List<Race> GetRaces()
    {
        this.db.Connect(Constants.RUSHER_DB);
        VehicleDAO vehicleDAO = new VehicleDAO();
        List<DBRace> list = this.db.Find<DBRace>("route != \"\" ORDER BY \"order\"");
        List<Race> list2 = new List<Race>();
        foreach (DBRace current in list)
        {
            DBItem eDB = this.db.FindOne<DBItem>("id = " + current.Id);
            DBPlace dBPlace = this.db.FindOne<DBPlace>("id = " + current.PlaceId);
            // A race whose place or town row is missing is left out of the list, not returned as
            // null, so the list can be shorter than the matching rows.
            if (dBPlace != null)
            {
                DBTown dBTown = this.db.FindOne<DBTown>("id = " + dBPlace.TownId);
                if (dBTown != null)
                {
                    Vehicle vehicle = vehicleDAO.GetVehicle(current.VehicleId);
                    Race item = new Race(eDB, current, vehicle);
                    item.Place = new Place(dBPlace);
                    item.Place.Town = new Town(dBTown);
                    // The category comes from the item row, not from the race row.
                    item.Category = new Category(this.db.FindOne<DBCategory>("id = " + eDB.CategoryId));
                    list2.Add(item);
                }
            }
        }
        this.db.Disconnect();
        return list2;
    }
    /// <summary>
    /// Like GetRace, but it finds the race by name and attaches no vehicle and no town.
    /// </summary>
    public Race GetRaceByName(string raceName)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("name = \"" + Quote(raceName) + "\"");
        if (dBRace == null)
        {
            this.db.Disconnect();
            return null;
        }
        DBItem eDB = this.db.FindOne<DBItem>("id = " + dBRace.Id);
        DBPlace dBPlace = this.db.FindOne<DBPlace>("id = " + dBRace.PlaceId);
        if (dBPlace == null)
        {
            this.db.Disconnect();
            return null;
        }
        Race result = new Race(eDB, dBRace)
        {
            Place = new Place(dBPlace)
        };
        this.db.Disconnect();
        return result;
    }
    public Race GetRaceByOrder(int order)
    {
        this.db.Connect(Constants.RUSHER_DB);
        // Takes the lowest order at or above the argument. With orders 1, 2 and 5 and an argument
        // of 3, the race with order 5 is returned.
        DBRace dBRace = this.db.FindOne<DBRace>("\"order\" >= " + order + " ORDER BY \"order\"");
        if (dBRace == null)
        {
            this.db.Disconnect();
            return null;
        }
        DBItem eDB = this.db.FindOne<DBItem>("id = " + dBRace.Id);
        DBPlace dBPlace = this.db.FindOne<DBPlace>("id = " + dBRace.PlaceId);
        if (dBPlace == null)
        {
            this.db.Disconnect();
            return null;
        }
        // Unlike GetRace, a missing town also makes this return null.
        DBTown dBTown = this.db.FindOne<DBTown>("id = " + dBPlace.TownId);
        if (dBTown == null)
        {
            this.db.Disconnect();
            return null;
        }
        Vehicle vehicle = new VehicleDAO().GetVehicle(dBRace.VehicleId);
        Race result = new Race(eDB, dBRace, vehicle);
        result.Place = new Place(dBPlace);
        result.Place.Town = new Town(dBTown);
        this.db.Disconnect();
        return result;
    }
    public List<Race> GetTownRaces(string townName)
    {
        this.db.Connect(Constants.RUSHER_DB);
        // The full SELECT joins races to places and keeps those whose place town column equals the
        // given name. The Races built here carry only the race and item rows, with no place or
        // vehicle.
        List<DBRace> auxRaces = this.db.Find<DBRace>("SELECT DBRace.* FROM DBRace INNER JOIN DBPlace ON DBRace.placeId = DBPlace.id WHERE DBPlace.town = \"" + Quote(townName) + "\" ORDER BY \"order\"");
        List<Race> races = new List<Race>();
        auxRaces.ForEach(delegate(DBRace r)
        {
            DBItem eDB = this.db.FindOne<DBItem>("id = " + r.Id);
            races.Add(new Race(eDB, r));
        });
        this.db.Disconnect();
        return races;
    }
    public Race GetFirstRace()
    {
        this.db.Connect(Constants.RUSHER_DB);
        // The 1=1 is an always-true condition, so the text can carry only the ordering and the
        // limit, which pick the race with the lowest order.
        DBRace dBRace = this.db.FindOne<DBRace>("1=1 order by \"order\" limit 1");
        if (dBRace == null)
        {
            this.db.Disconnect();
            return null;
        }
        DBItem eDB = this.db.FindOne<DBItem>("id = " + dBRace.Id);
        Race result = new Race(eDB, dBRace);
        this.db.Disconnect();
        return result;
    }
    public int GetDuelCountByName(string raceName)
    {
        // The connection closes before the result is read. A missing race and a zero count both
        // return 0.
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("name = \"" + Quote(raceName) + "\"");
        this.db.Disconnect();
        if (dBRace != null)
        {
            return dBRace.DuelCount;
        }
        return 0;
    }
    public int GetDuelCount(int raceId)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("id = " + raceId);
        this.db.Disconnect();
        if (dBRace != null)
        {
            return dBRace.DuelCount;
        }
        return 0;
    }
    public int GetRaceCountByName(string raceName)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("name = \"" + Quote(raceName) + "\"");
        this.db.Disconnect();
        if (dBRace != null)
        {
            return dBRace.RaceCount;
        }
        return 0;
    }
    public int GetRaceCount(int raceId)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("id = " + raceId);
        this.db.Disconnect();
        if (dBRace != null)
        {
            return dBRace.RaceCount;
        }
        return 0;
    }
    public int GetTotalDuelCount()
    {
        this.db.Connect(Constants.RUSHER_DB);
        // Adds up DuelCount over every race row. An empty table gives 0.
        List<DBRace> list = this.db.FindAll<DBRace>();
        int num = 0;
        foreach (DBRace current in list)
        {
            num += current.DuelCount;
        }
        this.db.Disconnect();
        return num;
    }
    public int GetTotalRaceCount()
    {
        this.db.Connect(Constants.RUSHER_DB);
        List<DBRace> list = this.db.FindAll<DBRace>();
        this.db.Disconnect();
        int num = 0;
        foreach (DBRace current in list)
        {
            num += current.RaceCount;
        }
        return num;
    }
    public void IncrementDuelCountByName(string raceName)
    {
        // Reads the row by name, raises DuelCount by one and writes the whole row back.
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("name = \"" + Quote(raceName) + "\"");
        dBRace.DuelCount++;
        this.db.Update(dBRace);
        this.db.Disconnect();
    }
    public void IncrementDuelCount(int raceId)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("id = " + raceId);
        dBRace.DuelCount++;
        this.db.Update(dBRace);
        this.db.Disconnect();
    }
    public void IncrementDuelCount(Race race)
    {
        // Raises the count on the caller's Race object, then writes a row built from that object,
        // so every field of it overwrites the stored row.
        this.db.Connect(Constants.RUSHER_DB);
        race.DuelCount++;
        DBRace obj = new DBRace(race);
        this.db.Update(obj);
        this.db.Disconnect();
    }
    public void IncrementRaceCountByName(string raceName)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("name = \"" + Quote(raceName) + "\"");
        dBRace.RaceCount++;
        this.db.Update(dBRace);
        this.db.Disconnect();
    }
    public bool IsLastRace(Race race)
    {
        this.db.Connect(Constants.RUSHER_DB);
        // The subquery picks the largest order value, and the race at that order is compared to
        // the given race by id.
        DBRace dBRace = this.db.FindOne<DBRace>("SELECT DBRace.* FROM DBRace WHERE DBRace.\"order\" = (SELECT max(DBRace.\"order\") FROM DBRace)");
        this.db.Disconnect();
        return dBRace.Id == race.ID;
    }
    public void IncrementRaceCount(int raceId)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBRace dBRace = this.db.FindOne<DBRace>("id = " + raceId);
        dBRace.RaceCount++;
        this.db.Update(dBRace);
        this.db.Disconnect();
    }
    public void IncrementRaceCount(Race race)
    {
        this.db.Connect(Constants.RUSHER_DB);
        race.RaceCount++;
        DBRace obj = new DBRace(race);
        this.db.Update(obj);
        this.db.Disconnect();
    }
    public List<Place> GetPlaces()
    {
        this.db.Connect(Constants.RUSHER_DB);
        List<DBPlace> list = this.db.FindAll<DBPlace>();
        List<Place> list2 = new List<Place>();
        foreach (DBPlace current in list)
        {
            list2.Add(new Place(current));
        }
        this.db.Disconnect();
        return list2;
    }
    public bool IsCompleted(int raceNum)
    {
        bool result = false;
        this.db.Connect(Constants.RUSHER_DB);
        // Looks the race up by its exact order value. The result is true only when
        // SimpleRaceModeState equals 2, and false when no race has that order.
        DBRace dBRace = this.db.FindOne<DBRace>("\"order\" = " + raceNum);
        if (dBRace == null)
        {
            this.db.Disconnect();
            return result;
        }
        DBItem eDB = this.db.FindOne<DBItem>("id = " + dBRace.Id);
        Race race = new Race(eDB, dBRace);
        result = (race.SimpleRaceModeState == 2);
        this.db.Disconnect();
        return result;
    }
    public List<Race> GetEnabledRaces()
    {
        this.db.Connect(Constants.RUSHER_DB);
        // Every race with SimpleRaceModeState above 0 counts as enabled.
        List<DBRace> list = this.db.Find<DBRace>("simpleRaceModeState > 0");
        if (list == null)
        {
            this.db.Disconnect();
            return null;
        }
        List<Race> list2 = new List<Race>();
        foreach (DBRace current in list)
        {
            DBItem eDB = this.db.FindOne<DBItem>("id = " + current.Id);
            DBPlace dBPlace = this.db.FindOne<DBPlace>("id = " + current.PlaceId);
            // One enabled race with no place row makes the whole call return null. A missing town
            // only drops that race.
            if (dBPlace == null)
            {
                this.db.Disconnect();
                return null;
            }
            DBTown dBTown = this.db.FindOne<DBTown>("id = " + dBPlace.TownId);
            if (dBTown != null)
            {
                Race item = new Race(eDB, current);
                item.Place = new Place(dBPlace);
                item.Place.Town = new Town(dBTown);
                list2.Add(item);
            }
        }
        this.db.Disconnect();
        return list2;
    }
    public Vehicle GetVehicle(Race race)
    {
        // Reloads the race through GetRace, which opens its own connection, and returns its
        // vehicle.
        return this.GetRace(race.ID).Vehicle;
    }
    public void DeleteRace(Race race)
    {
        this.db.Connect(Constants.RUSHER_DB);
        // The item row and the race row share the id, so both are removed.
        this.db.Delete<DBItem>("id = " + race.ID);
        this.db.Delete<DBRace>("id = " + race.ID);
        this.db.Disconnect();
    }
    public void Persist(Race race)
    {
        this.db.Connect(Constants.RUSHER_DB);
        // The item row is written first. Its id is then copied onto the race, so the race row is
        // stored under the same id that the lookups use.
        DBItem dBItem = new DBItem(race);
        this.db.InsertOrUpdate(dBItem);
        race.ID = dBItem.Id;
        DBRace dBRace = new DBRace(race);
        this.db.InsertOrUpdate(dBRace);
        this.db.Disconnect();
    }
}
