/*
 * Looks up item categories in the RUSHER_DB database. Each lookup opens a connection, runs one
 * query, disconnects, and wraps the row it found in a Category, or returns null when there is no
 * match. Most getters select a fixed category by its path-like name.
 */
using RenreTo.Persistence;
using System.Collections.Generic;
public class CategoryDAO
{
    private DBManager db;
    public CategoryDAO()
    {
        this.db = new DBManager(Singleton<Updater>.Instance, false);
    }
    public Category GetCategory(int categoryId)
    {
        return this.FindCategory("id = " + categoryId);
    }
    public Category GetSkinCategory()
    {
        return this.FindCategory("name = 'LookAndFeel/Skins'");
    }
    public Category GetWheelCategory()
    {
        return this.FindCategory("name = 'LookAndFeel/Wheels'");
    }
    public Category GetVehicleCategory()
    {
        return this.FindCategory("name = 'Vehicles'");
    }
    public Category GetStoreCategory()
    {
        return this.FindCategory("name = 'Store'");
    }
    public Category GetTrackCategory()
    {
        return this.FindCategory("name = 'Tracks'");
    }
    public Category GetNitroCategory()
    {
        return this.FindCategory("name = 'Improvements/Nitro'");
    }
    public Category GetGearboxCategory()
    {
        return this.FindCategory("name = 'Improvements/Gearbox'");
    }
    public Category GetSuspensionCategory()
    {
        return this.FindCategory("name = 'Improvements/Suspension'");
    }
    public Category GetEngineCategory()
    {
        return this.FindCategory("name = 'Improvements/Engine'");
    }
    /// <summary>
    /// The LIKE pattern keeps the trailing slash, so it matches 'LookAndFeel/Vinyls/Stripes' but
    /// not 'LookAndFeel/Vinyls' itself. Results come back in id order.
    /// </summary>
    public List<Category> GetVinylsCategories()
    {
        this.db.Connect(Constants.RUSHER_DB);
        List<DBCategory> list = this.db.Find<DBCategory>("name LIKE 'LookAndFeel/Vinyls/%' ORDER BY id");
        List<Category> list2 = new List<Category>();
        foreach (DBCategory current in list)
        {
            list2.Add(new Category(current));
        }
        this.db.Disconnect();
        return list2;
    }
    /// <summary>
    /// Takes a bare SQL condition; the connection is closed before the row is converted to a
    /// Category.
    /// </summary>
    private Category FindCategory(string query)
    {
        this.db.Connect(Constants.RUSHER_DB);
        DBCategory dBCategory = this.db.FindOne<DBCategory>(query);
        this.db.Disconnect();
        if (dBCategory == null)
        {
            return null;
        }
        return new Category(dBCategory);
    }
}
