/*
 * Row for a story that holds only its id and the checksum column.
 */
using RenreTo.Persistence;

[DBTable(false)]
public class DBStory
{
		[DBField(Primary = true)]
		private int id;
		[DBField]
		[NonEncryptable]
		private string checksum;

		public DBStory ()
		{
				id = 0;
		}
		
		public DBStory (Story place)
		{
		 		id = place.Id;
		}

		public int Id {
				get { return this.id;}
				set { this.id = value;}
		}
}
