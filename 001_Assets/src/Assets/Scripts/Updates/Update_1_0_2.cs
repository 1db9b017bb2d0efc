/*
 * After the base database script succeeds, this step rewrites the rows of five entity types, sets
 * up the encryption key, loans a vehicle and its skin to the player and queues a notification.
 */
using System;
using UnityEngine;
using RenreTo.Persistence;
using RenreTo.Encryption;



public class Update_1_0_2 : Update
{
		public Update_1_0_2()
	{
	}

		public override void Run()
		{		
				// A failed script stops every later step.
				if(!UpdateDB()) return;
				GenerateChecksum(typeof(DBVehicle));
				GenerateChecksum(typeof(DBQuest));
				GenerateChecksum(typeof(DBCategory));
				GenerateChecksum(typeof(DBPlayer));
				GenerateChecksum(typeof(DBPlayerItem));
				EncryptionManager.Instance.SetupEncryptionKey_1_0_2();
				LoanVehicle();
				Notifications.Add("@{Update_1_0_2.Text}");
	}
		
	public static void LoanVehicle()
	{
		PlayerDAO playerDAO = new PlayerDAO();
		Player player  = new SystemInfoDAO().GetPlayer();
		Vehicle vehicle = new VehicleDAO().GetVehicleByName("Cheetah SC DTM");
		// The loan ends seven days from now, and the vehicle and the skin share this deadline.
		DateTime deadline = DateTime.Now.Add(new TimeSpan(7, 0, 0, 0));
		PlayerItem vehiclePlayerItem = new PlayerItem(player, vehicle, deadline);
		playerDAO.Persist(vehiclePlayerItem);
		// Takes the first skin of the vehicle, so that list must not be empty.
		Skin skin = new VehicleDAO().GetVehicleSkins(vehicle)[0];
		PlayerItem skinPlayerItem = new PlayerItem(player, skin, deadline);
		playerDAO.Persist(skinPlayerItem);
		AppliedItem appliedSkin = new AppliedItem(player, skin, vehicle);
		playerDAO.Persist(appliedSkin, false);
	}
}
