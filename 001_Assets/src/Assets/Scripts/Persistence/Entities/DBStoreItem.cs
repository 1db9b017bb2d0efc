/*
 * Links a store entry to an item, with the two ids together forming the primary key; both default
 * to -1 when empty.
 */
using RenreTo.Persistence;

[DBTable()]
public class DBStoreItem
{
		[DBField(Primary = true)]
		private int storeID;
		[DBField(Primary = true)]		
		private int itemID;
		[DBField]
		[NonEncryptable]
		private string checksum;

		public DBStoreItem()
		{
				itemID = -1;
				storeID = -1;
		}

		public DBStoreItem(Store store, Item item)
		{
				this.itemID = item.ID;
				this.storeID = store.ID;
		}

		public int StoreID {
				get { return this.storeID;}
				set { this.storeID = value;}
		}

		public int ItemID {
				get { return this.itemID;}
				set { this.itemID = value;}
		}
}
