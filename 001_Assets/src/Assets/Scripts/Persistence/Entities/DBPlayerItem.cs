/*
 * Records one item held by one player, keyed by the pair of player and item ids, with an optional
 * loan deadline kept as text.
 */
using RenreTo.Persistence;

[DBTable()]
public class DBPlayerItem
{
		[DBField(Primary = true, Foreign = true)]
		[NonEncryptable()]
		private int playerId;
		[DBField(Primary = true, Foreign = true)]
		[NonEncryptable()]
		private int itemId;
		[DBField()]
		private string loanDeadline;
		[DBField]
		[NonEncryptable]
		private string checksum;

		public DBPlayerItem()
		{
				itemId = 0;
				playerId = 0;
				loanDeadline = null;
		}
		
		public DBPlayerItem(PlayerItem playerItem)
		{
				this.itemId = playerItem.Item.ID;
				this.playerId = playerItem.Player.Id;
				// No deadline is stored as null; otherwise the DateTime's ToString output is
				// stored, which follows the current culture's format.
				this.loanDeadline = !playerItem.LoanDeadline.HasValue ? null : playerItem.LoanDeadline.ToString();
		}

		public int ItemId {
				get { return this.itemId; }
		}

		public int PlayerId {
				get { return this.playerId; }
		}

		public string LoanDeadline {
				get { return this.loanDeadline; }
		}
}
