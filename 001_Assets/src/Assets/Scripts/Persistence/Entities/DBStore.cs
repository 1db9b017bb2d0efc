/*
 * Keeps one store entry as a row with its product id, price and a consumable flag held as an
 * integer.
 */
using System;
using RenreTo.Persistence;

[DBTable()]
public class DBStore
{
		[DBField(Primary = true)]
		private int id;
		[DBField(Nullable = false)]
		private int consumable;
		[DBField(Nullable = false)]		
		private string productID;		
		[DBField(Nullable = false)]		
		private float money;
		[DBField]
		[NonEncryptable]
		private string checksum;

		public DBStore()
		{
				// An empty row starts with id -1 and an empty product id.
				id = -1;
				consumable = 0;
				productID = string.Empty;
				money = 0f;
		}

		public DBStore(Store store)
		{
				this.id = store.ID;
				// The bool becomes 1 for consumable and 0 otherwise; the Consumable property
				// returns that integer, not a bool.
				this.consumable = store.IsConsumable ? 1 : 0;
				this.productID = store.ProductID;
				this.money = store.Money;
		}

		public int ID {
				get { return this.id;}
				set { this.id = value;}
		}

		public int Consumable {
				get { return this.consumable;}
				set { this.consumable = value;}
		}

		public string ProductID {
				get { return this.productID;}
				set { this.productID = value;}
		}

		public float Money {
				get { return this.money;}
				set { this.money = value;}
		}
}
