/*
 * Checks the save layer directly through the DAOs, with no scene loaded. Every test calls
 * NewPlayer, which starts a fresh engine and a fresh copy of the seed database in one folder per
 * process. The tests in this class run one after another, so that shared folder is safe to reuse.
 * Sql changes rows behind the DAOs, so the checksum tests can edit a row without refreshing its
 * checksum. The game then has to spot the edit, either directly through EncryptionManager.Checksum
 * or through a DAO read that deletes the save and quits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RenreTo.Encryption;
using RenreTo.Persistence;
using UnityEngine;
using Xunit;

namespace Rusher.Tests
{
    // The player's save through the game's DAOs, on a fresh copy of the seed database that the build makes.
    public class PersistenceTests
    {
        // A fresh engine and copy of the seed database (Constants.RUSHER_DB) with a player, Ana, at 15000 and the first car.
        static Player NewPlayer()
        {
            return Garage.NewPlayer(Path.Combine(Path.GetTempPath(), "rusher-persistence-" + Environment.ProcessId), 15000);
        }

        // Raw SQL, behind the back of the DAOs and of the checksums they keep.
        static void Sql(string db, string sql)
        {
            // Each statement opens its own connection and disconnects, so no handle to the
            // database is left open.
            DBManager manager = new DBManager(db, false);
            manager.ExecuteDDL(sql);
            manager.Disconnect();
        }

        [Fact]
        public void NewPlayerIsReadBackWithMoneyVehicleAndItems()
        {
            Player player = NewPlayer();
            // Only this race is given, so the race list read back must be exactly "Main Street".
            new PlayerDAO().Persist(new PlayerItem(player, new RaceDAO().GetFirstRace())); // the first race, as the first start gives it

            Player read = new SystemInfoDAO().GetPlayer();

            // The id is assigned when the player is first persisted; the same id must come back
            // from SystemInfoDAO.
            Assert.True(read.Id > 0);
            Assert.Equal(player.Id, read.Id);
            Assert.Equal("Ana", read.Name);
            Assert.Equal(15000f, new PlayerDAO().GetMoney(read.Id));
            Assert.Equal("Bulldog RT", read.Vehicle.Name);
            Assert.Equal(new[] { "Bulldog RT" }, new VehicleDAO().GetPlayerVehicles(read).Select(v => v.Name));
            Assert.Equal(new[] { "Main Street" }, new PlayerDAO().GetPlayerRaces(read).Select(r => r.Name));
        }

        [Fact]
        public void BuyingAnItemTakesTheMoneyAndGivesTheItem()
        {
            Player player = NewPlayer();
            PlayerDAO playerDAO = new PlayerDAO();
            Item nitro = new VehicleDAO().GetItemsByVehicleAndCategory(player.Vehicle, new CategoryDAO().GetNitroCategory())[0];
            Assert.False(playerDAO.IsMyOwn(player, nitro));

            // The purchase is done by hand: the money is lowered and persisted first, then the
            // item row is added, giving 15000 − price.
            player.Money -= nitro.Price;
            playerDAO.Persist(player);
            playerDAO.Persist(new PlayerItem(player, nitro));

            Assert.Equal(15000f - nitro.Price, playerDAO.GetMoney(player.Id));
            Assert.True(playerDAO.IsMyOwn(player, nitro));
            Assert.Contains(nitro, playerDAO.GetPlayerItems(player, new CategoryDAO().GetNitroCategory()));
        }

        [Fact]
        public void AppliedSkinIsFoundByCategory()
        {
            Player player = NewPlayer();
            // NewPlayer already applied skin 0, so applying the third skin shows that the lookup
            // by category returns the newly applied one.
            Skin skin = new VehicleDAO().GetVehicleSkins(player.Vehicle)[2];

            new PlayerDAO().Persist(new AppliedItem(player, skin, player.Vehicle), true);

            Item applied = new PlayerDAO().GetAppliedItemByCategory(player, player.Vehicle, new CategoryDAO().GetSkinCategory());
            Assert.Equal(skin.ID, applied.ID);
            Assert.Equal(skin.Name, new VehicleDAO().GetSkinItem(player, player.Vehicle).Name);
        }

        [Fact]
        public void LoansPastTheirDeadlineExpire()
        {
            Player player = NewPlayer();
            // LoanVehicle lends the Cheetah SC DTM, which the next assert confirms, and the test
            // then puts the player in it.
            Update_1_0_2.LoanVehicle();
            Vehicle lent = new VehicleDAO().GetVehicleByName("Cheetah SC DTM");
            ItemDAO itemDAO = new ItemDAO();
            Assert.True(itemDAO.IsLent(lent));
            player.Vehicle = lent;
            new PlayerDAO().Persist(player);

            // A deadline a day in the past makes the loan due on the next check.
            new PlayerDAO().Persist(new PlayerItem(player, lent, DateTime.Now.AddDays(-1)));
            itemDAO.CheckLoanDeadlines();

            // An expired loan takes back the lend, the ownership and the applied items, and puts
            // the player back in the starter car.
            Assert.False(itemDAO.IsLent(lent));
            Assert.False(new PlayerDAO().IsMyOwn(player, lent));
            Assert.Empty(new PlayerDAO().GetAppliedItems(player, lent));
            Assert.Equal("Bulldog RT", new SystemInfoDAO().GetPlayer().Vehicle.Name);
        }

        [Fact]
        public void AnUnchangedRowPassesItsChecksumAndAnEditedOneFails()
        {
            NewPlayer();
            string db = Constants.RUSHER_DB;
            DBManager manager = new DBManager(db, false);
            // Chuck is a seed row; its stored checksum passes before any edit.
            Assert.True(EncryptionManager.Instance.Checksum(manager.FindOne<DBPlayer>("name = 'Chuck'")));

            Sql(db, "UPDATE DBPlayer SET money = 999999 WHERE name = 'Chuck'");

            // The same manager reads the row again after the raw UPDATE, and the checksum no
            // longer matches.
            Assert.False(EncryptionManager.Instance.Checksum(manager.FindOne<DBPlayer>("name = 'Chuck'")));
            manager.Disconnect();
        }

        [Fact]
        public void AnEditedRowReadByTheGameDeletesTheSaveAndQuits()
        {
            NewPlayer();
            string db = Constants.RUSHER_DB;
            Sql(db, "UPDATE DBPlayer SET money = 999999 WHERE name = 'Chuck'");

            // The read itself still returns the edited row; the check that spots the edit finishes
            // later, while the engine steps.
            Assert.Equal("Chuck", new PlayerDAO().GetPlayerByNick("Chuck").Name);
            // Up to 3000 frames of 10 ms, about 30 s, are stepped until the game asks to quit.
            for (int frame = 0; frame < 3000 && !Engine.QuitRequested; frame++)
            {
                Thread.Sleep(10);
                Engine.Step();
            }

            Assert.True(Engine.QuitRequested);
            // Quitting on an edited row also deletes the save file.
            Assert.False(File.Exists(db));
            // the other checks of that read (a row a 100 ms) fail too: they land in this test, not in the next one's save
            for (int frame = 0; frame < 300; frame++)
            {
                Thread.Sleep(10);
                Engine.Step();
            }
        }

        [Fact]
        public void SeedListsVehiclesRacesByTownOpponentsAndPacks()
        {
            Player player = NewPlayer();

            List<Vehicle> vehicles = new VehicleDAO().GetVehicles();
            Assert.Equal("Bulldog RT", vehicles[0].Name);
            Assert.Contains(vehicles, v => v.Name == "Silverback Materia MG");

            List<Race> races = new RaceDAO().GetRaces();
            Assert.Equal("Town01Track01", races[0].Place.Scene);
            // The first race in the list is Town01Track01, with SimpleRaceModeState 1.
            Assert.Equal(1, races[0].SimpleRaceModeState);
            Assert.Equal(new[] { "Downtown", "Harbour", "Hills", "Airport" }, races.Select(r => r.Place.Town.Name).Distinct());
            // Town 1 holds six races.
            Assert.Equal(6, races.Count(r => r.Place.Town.Id == 1));

            List<Player> opponents = new PlayerDAO().GetRandomPlayers(player, new VehicleDAO().GetVehicleByName("Silverback Razor DGE"), -2, 1, 5);
            // The opponents are five different names and never include the player.
            Assert.Equal(5, opponents.Select(p => p.Name).Distinct().Count());
            Assert.DoesNotContain(opponents, p => p.Id == player.Id);

            List<Item> packs = new ItemDAO().GetItems(new CategoryDAO().GetStoreCategory());
            // A pack's Icon holds fields split by '|'; the second field of GOLD Experience is
            // "rusher.gold".
            Assert.Contains(packs, p => p.Name == "GOLD Experience" && p.Icon.Split('|')[1] == "rusher.gold");
        }

        [Fact]
        public void ALongGreekNameIsSavedAndPassesItsChecksum()
        {
            Player player = NewPlayer();
            player.Name = "Κωνσταντίνος Παπαδόπουλος Αλεξανδρόπουλος"; // more than the 85 bytes RSA signs, in UTF-8

            new PlayerDAO().Persist(player);

            DBManager manager = new DBManager(Constants.RUSHER_DB, false);
            // The raw row is read, so both the name's round trip and the checksum are checked on
            // what is actually stored.
            DBPlayer stored = manager.FindOne<DBPlayer>("id = " + player.Id);
            manager.Disconnect();
            Assert.Equal(player.Name, stored.Name);
            Assert.True(EncryptionManager.Instance.Checksum(stored));
        }

        [Fact]
        public void TheIntroRaceOnASaveWithFewPlayersTakesThoseThereAre()
        {
            NewPlayer();
            // Only three players are left in the save.
            Sql(Constants.RUSHER_DB, "DELETE FROM DBPlayer WHERE name NOT IN ('Ana', 'Chuck', 'Vicky')");
            // The intro player is never persisted, so Ana counts as an opponent like the others.
            Player intro = new Player() { Id = 2112, Name = "IntroRace", Vehicle = new VehicleDAO().GetVehicleByName("Cheetah SC DTM") };

            List<Player> opponents = new PlayerDAO().GetRandomPlayers(intro, new VehicleDAO().GetVehicleByName("Silverback Razor DGE"), -2, 1, 5);

            // The opponents come back in an order the test cannot rely on, so the names are sorted
            // before comparing.
            Assert.Equal(new[] { "Ana", "Chuck", "Vicky" }, opponents.Select(p => p.Name).OrderBy(n => n));
        }
    }
}
