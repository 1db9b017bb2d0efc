/*
 * Stores a town as a row: its id, name, scene string and whether it is enabled. Every field except
 * the key and the checksum is non-nullable.
 */
using System;
using RenreTo.Persistence;

[DBTable(false)]
public class DBTown
{
		[DBField(Primary=true, Autoincremental=true)]		
		private int id;
		[DBField(Nullable=false)]
		private string name;
		[DBField(Nullable=false)]
		private string scene;
		[DBField(Nullable=false)]
		private bool enabled;
		[DBField]
		[NonEncryptable]
		private string checksum;

		/// <summary>
		/// Defaults are id 0, an empty name and scene, and disabled.
		/// </summary>
		public DBTown ()
		{
				id = 0;
				name = string.Empty;
				scene = string.Empty;
				enabled = false;
		}

		public DBTown (Town town)
		{
				this.id = town.Id;
				this.name = town.Name;
				this.scene = town.Scene;
				this.enabled = town.Enabled;
		}

		public int Id {

				get {return this.id;}
				set {this.id = value;}
		}

		public string Name {

				get {return this.name;}
				set {this.name = value;}
		}

		public string Scene {

				get{return this.scene;}
				set{this.scene = value;}
		}

		public bool Enabled {
				get { return this.enabled; }
				set { this.enabled = value; }
		}
}
