// Makes Rusher.db from the seed SQL: the game's DBManager creates every table from the DB* entities, the rows go in,
// then every row of a secured table is signed with the game's EncryptionManager (FindAll then Update, as Update.GenerateChecksum
// does) and checked again. Usage: SeedDb <seed.sql> <Rusher.db>
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using RenreTo.Encryption;
using RenreTo.Persistence;

static class Program {
    static int Main(string[] args) {
        string sqlPath = args[0], dbPath = Path.GetFullPath(args[1]);
        string tmpPath = dbPath + ".tmp";
        Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
        File.Delete(tmpPath);

        Type[] tables = typeof(DBPlayer).Assembly.GetTypes().Where(t => t.GetCustomAttributes(typeof(DBTable), false).Length > 0).ToArray();
        Type[] secured = tables.Where(t => ((DBTable) t.GetCustomAttributes(typeof(DBTable), false)[0]).HasSecurity).ToArray();
        MethodInfo findAll = typeof(DBManager).GetMethod("FindAll", Type.EmptyTypes);

        // The rows are unsigned until they are signed below: the game's background check of each read is not wanted here.
        EncryptionManager.Instance.SetChecksumEnabled(false);
        DBManager db = new DBManager(tmpPath, false);
        foreach (Type table in tables) {
            db.AddTable(table);
        }
        db.ExecuteDDL(File.ReadAllText(sqlPath));
        foreach (Type table in secured) {
            foreach (object row in (IList) findAll.MakeGenericMethod(table).Invoke(db, null)) {
                db.Update(row);
            }
        }

        EncryptionManager.Instance.SetChecksumEnabled(true);
        int rows = 0;
        foreach (Type table in secured) {
            foreach (object row in (IList) findAll.MakeGenericMethod(table).Invoke(db, null)) {
                if (!EncryptionManager.Instance.Checksum(row)) {
                    Console.Error.WriteLine("SeedDb: a row of " + table.Name + " fails its checksum: " + EncryptionManager.Instance.Concat(row));
                    return 1;
                }
                rows++;
            }
        }
        db.Disconnect();
        File.Move(tmpPath, dbPath, true);
        Console.WriteLine("SeedDb: " + dbPath + " (" + tables.Length + " tables, " + rows + " signed rows)");
        return 0;
    }
}
